/*
 * Owns a list of item configs for a level section and switches which one is spawned. Next destroys
 * the current config's objects, picks the next index either in order or at random, and spawns it
 * one entry per update through StartInstantiateAsyn; Next(int) spawns a chosen config at once.
 * Awake sets currentIndex to -1, so no config counts as current before the first Next. Awake also
 * builds one child per item type as a layer parent, and SetActiveAll toggles those parents.
 */
using UnityEngine;
using System.Collections.Generic;
using XUtility;

public class SceneItemsManager : MonoBehaviour
{
    [SerializeField]
    private List<SceneItemsConfig> configs = new List<SceneItemsConfig>();
    /// <summary>
    /// True steps through the configs in order; false picks a random index different from the
    /// current one.
    /// </summary>
    public bool Sequence;
    private int currentIndex;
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

    public SceneItemsConfig Current
    {
        get
        {
            if (currentIndex < 0 || currentIndex >= Length)
            {
                return null;
            }
            return configs[currentIndex];
        }
    }
    /// <summary>
    /// An index equal to Length appends an empty config, so SetActive(Length, ...) grows the list;
    /// larger or negative indexes give null.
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
    /// <summary>
    /// 添加配置文件
    /// </summary>
    /// <param name="val"></param>
    public void Add(SceneItemsConfig val)
    {
        if (configs == null || val == null)
        {
            return;
        }
        configs.Add(val);
    }
    /// <summary>
    /// 清空所有配置文件
    /// </summary>
    public void Clear()
    {
        if (configs == null)
        {
            return;
        }
        configs.Clear();
    }
    /// <summary>
    /// 设置某一个位置的配置文件状态
    /// </summary>
    /// <param name="index"></param>
    /// <param name="val"></param>
    public void SetActive(int index,bool val)
    {
        SceneItemsConfig info = this[index];
        if (info == null)
        {
            return;
        }
        info.SetActive(val);
    }
    /// <summary>
    /// 刷新所有配置文件，将所有配置下的资源刷入配置文件中/
    /// </summary>
    public void Refresh()
    {
        for (int i = 0,max = Length;i < max; i++)
        {
            this[i].Refresh();
        }
    }
    /// <summary>
    /// 异步生成下一个配置文件/当Sequence为false时，随机生成不同于当前的配置文件
    /// </summary>
    public void Next()
    {
        if (currentIndex >= 0 && currentIndex < Length)
        {
            this[currentIndex].Destory();
        }
        if (Sequence)
        {
            // Stepping past the last config leaves currentIndex at Length or beyond, so Current is
            // null and later calls spawn nothing.
            currentIndex++;
        }
        else
        {
            if (Length > 1)
            {
                // Rerolls until the index changes: with three configs and current index 1, it
                // repeats until it draws 0 or 2. From -1 the first draw is accepted.
                int previousIndex = currentIndex;
                while (previousIndex == currentIndex)
                {
                    currentIndex = Random.Range(0, Length);
                }
              
            }
            else
            {
                // With one config it is chosen again; with none, the range check below stops.
                currentIndex = 0;
            }
            
        }
        if (currentIndex >= Length || currentIndex < 0)
        {
            return;
        }
        this[currentIndex].StartInstantiateAsyn();
    }
    /// <summary>
    /// 同步生成下一个制定配置文件
    /// </summary>
    /// <param name="index"></param>
    public void Next(int index)
    {
        if (currentIndex >= 0 && currentIndex < Length)
        {
            this[currentIndex].Destory();
        }
        // An out-of-range index is still stored after the previous config was destroyed, so
        // Current becomes null.
        currentIndex = index;
        if (currentIndex >= Length || currentIndex < 0)
            
        {
            GlobalLog.LogWarning("out rand index = "+index+"in sceneitemsM");
            return;
        }
        this[currentIndex].Instantiate();
    }

    public void SetActiveAll(bool value)
    {
        // itemParent is built in Awake, so this can only run after Awake.
        for (int i = 0, max = itemParent.Length; i < max; i++)
        {
            itemParent[i].gameObject.SetActive(value);
        }
    }
    private Transform[] itemParent;
    /// <summary>
    /// For each type from Walk to Foreground, finds the child named after it or creates one. New
    /// Symbol parents sit at local z -2 and the others at z -1.
    /// </summary>
    private void SetConfig()
    {
        itemParent = new Transform[(int)SceneItemType.Max];
        Transform typeParent;
        for (int i = 0, max = itemParent.Length; i < max; i++)
        {
            typeParent = transform.Find(((SceneItemType)i).ToString());
            if (typeParent == null)
            {
                typeParent = new GameObject(((SceneItemType)i).ToString()).transform;
                typeParent.parent = transform;
                typeParent.localScale = Vector3.one;
                if (i == (int)SceneItemType.Symbol)
                {
                    typeParent.localPosition = Vector3.back * 2f;
                }
                else
                {
                    typeParent.localPosition = Vector3.back;
                }
                
                typeParent.localRotation = Quaternion.identity;
            }
            itemParent[i] = typeParent;
            // Existing children are destroyed so each layer starts empty; Unity delays the actual
            // destruction until after the current frame's update, so childCount and GetChild stay
            // valid during the loop.
            for (int j = 0, maxj = typeParent.childCount; j < maxj; j++)
            {
                DestroyObject(typeParent.GetChild(j).gameObject);
            }
        }
    }
    void Awake()
    {
        
        // -1 lets the first random Next accept any index and makes the first sequential Next start
        // at 0.
        currentIndex = -1;
       
        SetConfig();
    }
    
}
