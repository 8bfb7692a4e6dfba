/*
 * At Start, divides Size by the world scale for the collider, so its world extent equals Size: x 4
 * at scale 2 gives 2.
 */
using UnityEngine;

public class WorldSize : MonoBehaviour 
{
    public Vector3 Size;

    public BoxCollider box;

	// Use this for initialization
	void Start () 
    {
        if (box != null)
        {
            box.size = new Vector3(Size.x / transform.lossyScale.x, Size.y / transform.lossyScale.y, Size.z / transform.lossyScale.z);
        }
	}

    void Update()
    {
       
    }
}
