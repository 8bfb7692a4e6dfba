/*
 * Stores a snapshot of a SceneItemsManager's config list and Sequence flag in serializable form,
 * and writes it back. Serialize and DeSerialize both work on copies made by
 * SceneItemsConfig.GetCopy, so the snapshot and the manager share no config objects, though the
 * copied entries still share their coin point lists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SceneItemsConfigSerialize
{
    [SerializeField]
    private bool sequence;
    [SerializeField]
    private List<SceneItemsConfig> configs = new List<SceneItemsConfig>();
    public int Length
    {
        get
        {
            if (configs == null)
            {
                return 0;
            }
            return configs.Count;
        }
    }
    public SceneItemsConfigSerialize()
    {

    }
    /// <summary>
    /// An index equal to Length appends an empty config and returns it; larger or negative indexes
    /// give null.
    /// </summary>
    public SceneItemsConfig this[int index]
    {
        get
        {
            if (index < 0)
            {
                return null;
            }
            if (index > Length)
            {
                return null;
            }
            if (index == Length)
            {
                configs.Add(new SceneItemsConfig());
            }
            return configs[index];
        }
    }
    public void Serialize(SceneItemsManager manager)
    {
        if (manager == null)
        {
            return;
        }
        // Replaces any lists held before, so serializing twice stores the lists once.
        sequence = manager.Sequence;
        Clear();
        for (int i = 0,max = manager.Length; i < max; i++)
        {
            configs.Add(manager[i].GetCopy());
        }
    }
    public void DeSerialize(SceneItemsManager manager)
    {
        if (manager == null)
        {
            return;
        }
        // manager.Clear only empties the list; it does not call Destory on the configs it held.
        manager.Clear();
        manager.Sequence = sequence;
        for (int i = 0, max = Length; i < max; i++)
        {
            
            manager.Add(this[i].GetCopy());
        }
    }

    public SceneItemsConfigSerialize GetCopy()
    {
        SceneItemsConfigSerialize info = new SceneItemsConfigSerialize();
         CopyTo(info);
         return info;
    }
    /// <summary>
    /// Fills dest with copies of every config under the same sequence flag, dropping whatever dest
    /// held.
    /// </summary>
    public void CopyTo(SceneItemsConfigSerialize dest)
    {
        if (dest == null)
        {
            return;
        }
        dest.Clear();
        dest.sequence = sequence;
        for (int i = 0, max = Length; i < max; i++)
        {
            dest.Add(this[i].GetCopy());
        }

    }
    public void Add(SceneItemsConfig info)
    {
        if (info == null)
        {
            return;
        }
        if (configs == null)
        {
            return;
        }
        configs.Add(info);
    }
    public void Clear()
    {
        if (configs == null)
        {
            return;
        }
        configs.Clear();
    }
}
