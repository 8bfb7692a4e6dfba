/*
 * Asset holding several config snapshots; IsNull is true when the array or any of its elements is
 * null.
 */
using UnityEngine;

public class SceneItemsConfigSerializes : ScriptableObject
{

    public SceneItemsConfigSerialize[] Serializes;

    public bool IsNull{
        get{
            if(Serializes == null)
            {
                return true;
            }
            for (int i = 0, max = Serializes.Length; i < max; i++)
            {
                if (Serializes[i] == null)
                {
                    return true;
                }
            }
            return false;
        }
    }
    
}
