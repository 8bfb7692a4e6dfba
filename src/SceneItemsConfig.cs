/*
 * Describes sets of level items and spawns them in a scene. A SceneItemsConfig holds a list of
 * ConfigInfo entries plus a cap on how many Walk items may appear. Each ConfigInfo stores a prefab
 * path, type, position, spawn chance, parent name and type data such as a coin curve or a symbol
 * or NPC id, and it owns the GameObject it spawns. Spawning goes through the private
 * InstantiateResouce, reached from the ResourcePath setter, the lazy Resource getter and
 * Instantiate. A list can be spawned all at once, or one entry per call of InstantiateAsyn once
 * that is registered with CustomerUpdate; Destory removes both the spawned objects and that
 * registration.
 */
using UnityEngine;
using System.Collections.Generic;
using XUtility;

[System.Serializable]
public class SceneItemsConfig
{
    [System.Serializable]
    public class ConfigInfo
    {

        /// <summary>
        /// Full name of the parent from Helper.GetFullName; unlike fixedTo it is serialized, and
        /// InstantiateResouce passes it to GameObject.Find to recover the parent.
        /// </summary>
        [SerializeField]
        private string fiexdToName;       
        /// <summary>
        /// Multiplier on the prefab's local scale; 1 leaves the scale untouched.
        /// </summary>
        public float Scale;
        private Transform fixedTo;

        [SerializeField]
        private string resourcePath;       

        [SerializeField]
        private SceneItemType itemType;

        [SerializeField]
        private Vector3 position;

        /// <summary>
        /// Spawn probability in play mode: 0 never spawns and 1 always does; the Chance setter
        /// clamps to 0..1.
        /// </summary>
        [SerializeField]
        private float chance;

        /// <summary>
        /// Control points of a coin curve, read only for Coin items.
        /// </summary>
        [SerializeField]
        private List<Vector3> vector3s;
        /// <summary>
        /// Meaning depends on the item type: a ShapeType for coins, a symbol id (-1 picks a random
        /// one) or an NPC id.
        /// </summary>
        [SerializeField]
        private int id;
        /// <summary>
        /// Number of coins along the curve, or passed with the id to ResourceWraper.LoadSysbol for
        /// symbols.
        /// </summary>
        [SerializeField]
        private int count;
        private GameObject resource;
        /// <summary>
        /// Candidate ids for a Symbol whose id is -1.
        /// </summary>
        private int[] symbolId = new int[]{0,1,3,4,5};
        public ConfigInfo()
        {
            fixedTo = null;
            Scale = 1;
            vector3s = new List<Vector3>();
            Position = Vector3.zero;
        }
        public SceneItemType ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }
        
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public List<Vector3> Vector3s
        {
            get { return vector3s; }
            set { vector3s = value; }
        }
        public int Count
        {
            get { return count; }
            set { count = value; }
        }


        public float Chance
        {
            get { return chance; }
            set { chance = Mathf.Clamp01(value); }
        }

        public string ResourcePath
        {
            get { return resourcePath; }
            // Changing the path respawns the item at once, even outside play mode; setting the
            // same path again does nothing.
            set 
            {
                if (resourcePath != value)
                {
                    resourcePath = value;
                    InstantiateResouce();
                }

                
            }
        }

        /// <summary>
        /// Reading this spawns the item when none exists; in play mode each such read rolls the
        /// chance again and can still return null.
        /// </summary>
        public GameObject Resource
        {
            get 
            {
                if (resource == null)
                {
                    InstantiateResouce();
                }
                return resource; 
            }
        }
        /// <summary>
        /// Also stores the parent's full name so the link survives serialization; an object that is
        /// already spawned is reparented only on its next spawn.
        /// </summary>
        public Transform FixedTo
        {
            get { return fixedTo; }
            set 
            {
                fixedTo = value;
                fiexdToName = Helper.GetFullName(value);

            }
        }
        /// <summary>
        /// Copies the spawned object's local position back into the stored position, so moves made
        /// in the scene are kept; does nothing when nothing is spawned.
        /// </summary>
        public void Refresh()
        {
            if (resource != null)
            {
                position = resource.transform.localPosition;
            }
        }
        public ConfigInfo GetCopy()
        { 
            ConfigInfo info = new ConfigInfo();
            CopyTo(info);
            return info;
        }
        /// <summary>
        /// The copy takes the live local position when the item is spawned. It gets no spawned
        /// object of its own, and its point list is the same List instance as this one's, so
        /// changing points through either changes both.
        /// </summary>
        public void CopyTo(ConfigInfo dest)
        {
            if (dest == null)
            {
                return;
            }
            if (resource == null)
            {
                dest.Position = Position;
            }
            else
            {
                dest.Position = resource.transform.localPosition;
            }
            
            dest.resourcePath = resourcePath;
            dest.fixedTo = fixedTo;
            dest.fiexdToName = fiexdToName;
            dest.chance = chance;
            dest.itemType = itemType;
            dest.id = id;
            dest.vector3s = vector3s;
            dest.count = count;
            dest.Scale = Scale;
        }
        public void SetActive(bool val)
        {
            // An item that was never spawned (skipped by WalkNumber or its chance) stays so:
            // neither hiding nor showing spawns it.
            if (resource == null)
            {
                return;
            }
            if (Resource != null)
            {
                resource.SetActive(val);
            }
        }
        /// <summary>
        /// Respawns the item, destroying any earlier object, and reports whether one now exists; in
        /// play mode false means the chance roll skipped it.
        /// </summary>
        public bool Instantiate()
        {
            InstantiateResouce();
            return resource != null;
        }
        /// <summary>
        /// Destroys only the spawned object through Helper.DestroyObject; the entry and its
        /// settings stay, so it can be spawned again.
        /// </summary>
        public void Destory()
        {
            if (resource == null)
            {
                return;
            }
            Helper.DestroyObject(resource);

        }
        private Vector3 tempVector3;
        private void InstantiateResouce()
        {

            // The earlier object is destroyed first, so each entry owns at most one spawned
            // object.
            if (resource != null)
            {
                Helper.DestroyObject(resource);
            }
            resource = null;
            // The chance roll applies only in play mode, so the editor shows every item. Example:
            // chance 0.3 spawns when Random.Range(0, 1f) is at most 0.3, about three times in ten.
            if (Application.isPlaying)
            {
                if (chance == 0)
                {
                    return;
                }
                if (chance < 1 && Random.Range(0, 1f) > chance)
                {
                    return;
                }
            }

            GameObject prefab = ResourceWraper.Load<GameObject>(ResourcePath);
            // A missing prefab still yields an empty object, so coin, symbol and NPC children have
            // something to attach to.
            if (prefab == null)
            {
                resource = new GameObject("gameObject");
            }
            else
            {
                resource = Object.Instantiate(prefab, Position, Quaternion.identity) as GameObject;
            }

            if (resource != null)
            {
                // Finds the parent by its saved name because the Transform reference is not
                // serialized; if the lookup fails, the previous fixedTo is kept.
                if (!string.IsNullOrEmpty(fiexdToName))
                {
                    GameObject parent = GameObject.Find(fiexdToName);
                    if (parent != null)
                    {
                        fixedTo = parent.transform;
                    }
                }
                resource.transform.parent = fixedTo;
                resource.name = itemType.ToString() + resource.name;
                if (Scale!=1)
                {
                    resource.transform.localScale = resource.transform.localScale * Scale;
                }
                // With a parent, the scale is multiplied by the parent's lossy scale and the
                // stored position becomes a local position; without one, the object keeps the
                // world position it was instantiated at.
                if (fixedTo != null)
                {
                    tempVector3 = resource.transform.localScale;
                    tempVector3.Scale(fixedTo.lossyScale);
                    resource.transform.localScale = tempVector3;

                    resource.transform.localPosition = Position;
                }
                if (itemType == SceneItemType.Coin)
                {
                    // In editor play mode both branches run, since isEditor and isPlaying are then
                    // both true.
                    if (Application.isEditor)
                    {
                        // ShapeRender draws the curve as a gizmo from the same points and shape
                        // type.
                        ShapeRender shape = resource.AddComponent<ShapeRender>();
                        shape.ShpeType = (ShapeType)id;
                        shape.Points = vector3s.ToArray();
                    }
                    if (Application.isPlaying)
                    {
                        // Coins are generated only when the prefab has no CustomerShape component.
                        if (resource.GetComponent<CustomerShape>() == null)
                        {
                            GameObject coinmodel = Resources.Load<GameObject>("coin");
                            if (coinmodel != null)
                            {
                                Curve curve = new Curve(vector3s.ToArray(), (ShapeType)id);
                                // Coins are spread evenly from t = 0 to t = 1: with count 5, max
                                // is 4 and t takes 0, 0.25, 0.5, 0.75 and 1. A count of 1 would
                                // divide by zero, so that single coin goes at t = 0; a count of 0
                                // or less places none.
                                if (count == 1)
                                {
                                    Helper.Instantiate(coinmodel, resource.transform, curve, 0);
                                }
                                else
                                {
                                    int i = 0;
                                    int max = count - 1;
                                    for (; i < count; i++)
                                    {
                                        Helper.Instantiate(coinmodel, resource.transform, curve, i * 1.0f / max);
                                    }
                                }
                            }
                        }

                    }
                }
                else if (itemType == SceneItemType.Symbol)
                {
                    // An id of -1 picks one entry of symbolId at random; the int overload of
                    // Random.Range excludes its upper bound, so every index is valid.
                    GameObject symbol = ResourceWraper.LoadSysbol(id == -1 ? symbolId[Random.Range(0,symbolId.Length)] : id, count);
                    if (symbol != null)
                    {
                        // The loaded symbol is cloned and placed under the item, and its own local
                        // scale is saved and restored around Helper.Fixto.
                        symbol = Object.Instantiate(symbol) as GameObject;
                        tempVector3 = symbol.transform.localScale;
                        Helper.Fixto(symbol.transform, resource.transform, true);
                        symbol.transform.localScale = tempVector3;
                    }
                }
                else if (itemType == SceneItemType.Monster)
                {
                    GameObject npc = ResourceWraper.LoadNPC(id);
                    if (npc != null)
                    {
                        // The NPC's local scale is saved and reapplied after Helper.Fixto puts it
                        // under the item.
                        tempVector3 = npc.transform.localScale;
                        Helper.Fixto(npc.transform, resource.transform, true);
                        npc.transform.localScale = tempVector3;
                    }
                    else
                    {
                        GlobalLog.LogError(" not npc "+ id);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Most Walk items one spawn pass may create; the count is kept in currentWalkNumber, which
    /// only Destory resets.
    /// </summary>
    [SerializeField]
    private int walkNumber;
    [SerializeField]
    private List<ConfigInfo> infos;


    public SceneItemsConfig()
    {
        infos = new List<ConfigInfo>();

    }

    public int Length
    {
        get
        {
            if (infos == null)
            {
                return 0;
            }
            return infos.Count;
        }
    }

    public int WalkNumber
    {
        get { return walkNumber; }
        set { walkNumber = value; }
    }
    private bool InstantiateAsynStart = false;
    /// <summary>
    /// Reading past the end grows the list with blank entries, so the index becomes valid. Example:
    /// Length 2 and index 4 add 3 entries, giving Length 5. Negative indexes give null.
    /// </summary>
    public ConfigInfo this[int index]
    {
        get
        {
            if (index < 0)
            {
                return null;
            }
            if (index >= Length)
            {
                for (int i = 0,max = index - Length +1; i < max; i++)
                {
                    Add(new ConfigInfo());
                }
            }
            return infos[index];
        }
    }

    public SceneItemsConfig GetCopy()
    {
        SceneItemsConfig info = new SceneItemsConfig();
        CopyTo(info);
        return info;
    }
    /// <summary>
    /// Clearing dest first also destroys what it spawned; the walk cap is copied, and each entry is
    /// copied through ConfigInfo.GetCopy.
    /// </summary>
    public void CopyTo(SceneItemsConfig dest)
    {
        if (dest == null)
        {
            return;
        }
        dest.Clear();
        dest.walkNumber = walkNumber;
        for (int i = 0, max = Length; i < max; i++)
        {
            dest.Add(this[i].GetCopy());
        }

    }
    /// <summary>
    /// 加入资源
    /// </summary>
    /// <param name="resourcePath"></param>
    public ConfigInfo Add(string resourcePath)
    {

        return Add(resourcePath, Vector3.zero);
    }
    /// <summary>
    /// 加入资源，并知道位置
    /// </summary>
    /// <param name="resourcePath"></param>
    /// <param name="position"></param>
    public ConfigInfo Add(string resourcePath, Vector3 position)
    {

        return Add(resourcePath, position, null);
    }
    /// <summary>
    /// 加入资源，并知道位置和父节点
    /// </summary>
    /// <param name="resourcePath"></param>
    /// <param name="position"></param>
    /// <param name="parent"></param>
    public ConfigInfo Add(string resourcePath, Vector3 position, Transform parent)
    {
        // An empty path adds nothing and returns null; otherwise the ResourcePath setter spawns
        // the entry before it is added.
        if (string.IsNullOrEmpty(resourcePath))
        {
            return null;
        }
        ConfigInfo info = new ConfigInfo();
        info.Position = position;
        // The parent is set before the path, whose setter spawns the item under it.
        if (parent != null)
        {
            info.FixedTo = parent;
        }
        info.ResourcePath = resourcePath;

        return Add(info);
    }
    /// <summary>
    /// 加入内置平台
    /// </summary>
    /// <param name="itemType"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public ConfigInfo Add(SceneItemType itemType, Transform parent)
    {
        // No path is set here, so nothing spawns until Instantiate or Resource is used.
        ConfigInfo info = new ConfigInfo();
        info.ItemType = itemType;
        if (parent != null)
        {
            info.FixedTo = parent;
        }
        return Add(info);
    }
    /// <summary>
    /// 加入内置类型
    /// </summary>
    /// <param name="info">内置平台类型</param>
    public ConfigInfo Add(ConfigInfo info)
    {
        if (info == null)
        {
            return null;
        }
        infos.Add(info);
        return info;
    }
    /// <summary>
    /// 删除指定位置资源
    /// </summary>
    /// <param name="index"></param>
    public void RemoveAt(int index)
    {
        // Removes only the entry; an object it spawned stays in the scene.
        if (index >= 0 && index < Length)
        {
            infos.RemoveAt(index);
        }
    }
    /// <summary>
    /// 刷新配置文件，将资源的当前位置刷新到配置文件里
    /// </summary>
    public void Refresh()
    {
        if (infos == null)
        {
            return;
        }
        for (int i = 0, max = Length; i < max; i++)
        {
            infos[i].Refresh();
        }
    }
    /// <summary>
    /// 删除配置文件中的所有资源
    /// </summary>
    public void Destory()
    {
        if (infos == null)
        {
            return;
        }
        // Resetting the walk count and stopping the asynchronous pass let a later spawn start
        // again from the first entry.
        currentWalkNumber = 0;
        if (InstantiateAsynStart)
        {

            CustomerUpdate.Instance.RemoveUpdate(InstantiateAsyn);
            InstantiateAsynStart = false;
        }
        for (int i = 0, max = infos.Count; i < max; i++)
        {
            infos[i].Destory();
        }
    }
    /// <summary>
    /// 清空所有的配置
    /// </summary>
    public void Clear()
    {
        if (infos == null)
        {
            return;
        }
        // Each spawned object is destroyed before the entries are dropped.
        for (int i = 0, max = infos.Count; i < max; i++)
        {
            infos[i].Destory();
        }
        infos.Clear();
    }

    /// <summary>
    /// 设置配置文件里的所有资源状态
    /// </summary>
    /// <param name="val"></param>
    public void SetActive(bool val)
    {
        if (infos == null)
        {
            return;
        }
        for (int i = 0, max = Length; i < max; i++)
        {
            this[i].SetActive(val);
        }
    }
    private int indexFor;
    private int currentWalkNumber;
    /// <summary>
    /// 同步生成当前配置下的所有资源
    /// </summary>
    public void Instantiate()
    {
        if (infos == null)
        {
            return;
        }
        // Walk items past walkNumber are skipped, and a Walk whose chance roll fails does not use
        // up a slot: with walkNumber 2 and three Walks where the first fails, the second and third
        // appear. currentWalkNumber is not reset here, so a second call without Destory adds no
        // more Walks once the cap is reached.
        for (int i = 0, max = Length; i < max; i++)
        {
            if (this[i].ItemType == SceneItemType.Walk)
            {
                if (currentWalkNumber < walkNumber && this[i].Instantiate())
                {
                    currentWalkNumber++;
                }
            }
            else
            {
                this[i].Instantiate();
            }
        }

    }
    /// <summary>
    /// 开始异步加载，每帧一个
    /// </summary>
    public void StartInstantiateAsyn()
    {
        // Always restarts from the first entry; StopInstantiateAsyn keeps indexFor, but starting
        // again discards it.
        indexFor = 0;
        InstantiateAsynStart = true;
        CustomerUpdate.Instance.AddUpdate(InstantiateAsyn);
    }
    /// <summary>
    /// 停止异步，并保留当前状态
    /// </summary>
    public void StopInstantiateAsyn()
    {
        if (InstantiateAsynStart)
        {
            CustomerUpdate.Instance.RemoveUpdate(InstantiateAsyn);

            InstantiateAsynStart = false;
        }
    }
    private void InstantiateAsyn()
    {
        // Each call handles one entry and advances indexFor; once past the last entry, the method
        // unregisters itself.
        if (infos == null || indexFor >= Length)
        {
            StopInstantiateAsyn();
            return;
        }
        if (this[indexFor].ItemType == SceneItemType.Walk)
        {
            if (currentWalkNumber < walkNumber && this[indexFor].Instantiate())
            {
                currentWalkNumber++;
            }
        }
        else
        {
            this[indexFor].Instantiate();
        }

        indexFor++;
    }
}
