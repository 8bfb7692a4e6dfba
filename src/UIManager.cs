/*
 * Keeps a registry of UI panels keyed by type name. Panels add themselves from UIBase.Init, and
 * ShowUI shows a registered panel. If a name is not registered but is listed in uiResources,
 * ShowUI loads its prefab from Resources, instantiates it under uiRoot and shows it. Closing such
 * a panel calls Unload, which destroys it, so the next ShowUI loads it again. The Mutex methods
 * show one panel, close the others in its layer list, and record the current first or second panel
 * name, which UIMask reads every frame to place its mask.
 */
using UnityEngine;
using Common;
using System.Collections.Generic;
using XUtility;
using XGame;

public class UIManager : MonoBehaviour
{

    #region public func
    /// <summary>
    /// UIMask reads this every frame; "None" means no first-layer panel is recorded.
    /// </summary>
    public string CurrentFirstPanel{
    	set{
    		firstPanel = value;
    	}
    	get{
    		return firstPanel;
    	}
    }

    public string CurrentSecondPanel{
    	set{
    		secondPanel = value;
    	}
    	get{
    		return secondPanel;
    	}
	}




    #region real func

    public void ShowUI<T>()
    {
        // typeof(T).ToString() gives the full type name, which for these classes in the global
        // namespace is the bare class name used as the registry key.
        ShowUI(typeof(T).ToString());
    }

    public void ShowUI<T>(object param)
    {
        ShowUI(typeof(T).ToString(), param);
    }

    public void ShowUI(string uiName)
    {
        ShowUI(uiName, null);
    }

	public bool GetPanelVis()
	{
        // The "UIGuide" panel must already be registered, or this indexer throws
        // KeyNotFoundException.
        return uis["UIGuide"].gameObject.activeSelf; 
	}
	
    public void ShowUI(string uiName, object param)
    {
        if (string.IsNullOrEmpty(uiName))
        {
            return;
        }
        // A name that is neither registered nor listed in uiResources is silently ignored.
        if (uis.ContainsKey(uiName))
        {
            uis[uiName].Show(param);
        }
        else
        {
            if (uiResources.ContainsKey(uiName))
            {
                Object prefab = Resources.Load(uiResources[uiName]);
                uiPrefab.Add(uiName, prefab);

                GameObject uiObj = Instantiate(prefab) as GameObject;
                uiObj.transform.parent = uiRoot;

                // Setting transform.parent keeps the world scale, so the local scale is reset to
                // one under uiRoot.
                uiObj.transform.localScale = Vector3.one;
                // Passing true includes inactive objects, so the panel component is found even on
                // a deactivated child.
                UIBase ui = uiObj.GetComponentInChildren<UIBase>(true);
                ui.Show(param);
                // The instance is recorded only after Show, and Unload acts only on names present
                // here.
                uiInstance.Add(uiName, uiObj);
            }
        }
    }



    public void CloseUI(System.Type uiType)
    {
        if (uiType == null)
        {
            return;
        }
        CloseUI(uiType.ToString());
    }

    public void CloseUI<T>()
    {
        CloseUI(typeof(T).ToString());
    }

    public void CloseUI(string uiName)
    {
        if (string.IsNullOrEmpty(uiName))
        {
            return;
        }
        if (uis.ContainsKey(uiName))
        {
            // For a panel created from a prefab, UIBase.Close also calls Unload, so closing it
            // destroys it.
            uis[uiName].Close();
        }
    }

    /// <summary>
    /// Only panels created by ShowUI are in uiInstance, so panels that were already in the scene
    /// stay registered and alive.
    /// </summary>
    public void Unload(string uiName)
    {
        if (uiInstance.ContainsKey(uiName))
        {
            if (uis.ContainsKey(uiName))
            {
                uis.Remove(uiName);
            }
            Destroy(uiInstance[uiName]);
            uiInstance.Remove(uiName);
            // A prefab is a GameObject, which UnloadAsset refuses; once its entry is gone the
            // engine frees it with the other unused assets.
            uiPrefab.Remove(uiName);
            Resources.UnloadUnusedAssets();
        }
    }

    #endregion
    #endregion

    #region base method
    /// <summary>
    /// Adds the UI.
    /// </summary>
    /// <param name="ui">UI.</param>
    public void AddUI(UIBase ui)
    {
        if (ui == null)
        {
            return;
        }
        AddUI(ui.GetType().ToString(), ui);
    }
        
    /// <summary>
    /// Adds the UI.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="ui">UI.</param>
    public void AddUI(string key, UIBase ui)
    {
        if (string.IsNullOrEmpty(key) || ui == null)
        {
            return;
        }

        // A duplicate key is ignored, so the first instance registered under a type name stays the
        // one reachable by name.
        if (uis.ContainsKey(key))
        {
            return;
        }

        uis.Add(key, ui);
    }

    /// <summary>
    /// Removes the UI.
    /// </summary>
    /// <param name="ui">UI.</param>
    public void RemoveUI(UIBase ui)
    {
        if (ui == null)
        {
            return;
        }

        RemoveUI(ui.GetType().ToString());
    }

    /// <summary>
    /// Removes the UI.
    /// </summary>
    /// <param name="key">Key.</param>
    public void RemoveUI(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        if (uis.ContainsKey(key))
        {
            uis.Remove(key);
        }
    }
    #endregion
    #region public func

    /// <summary>
    /// This acts only if T is registered, so a prefab panel that has not been loaded yet is
    /// skipped. For example, MutexFirstUI&lt;Mall&gt; while Skill is open shows Mall, closes Skill
    /// and records "Mall".
    /// </summary>
    public void MutexFirstUI<T>()
    {
        if (uis.ContainsKey(typeof(T).ToString()))
        {
            uis[typeof(T).ToString()].Show();
            firstPanel = typeof(T).ToString();
            foreach (string str in uiFirst)
            {
                if(str != typeof(T).ToString())
                {
                    if (uis.ContainsKey(str))
                    {
                        uis[str].Close();
                    }
                }
            }
        }
    }

    public void MutexFirstUI<T>(object param)
    {
        if (uis.ContainsKey(typeof(T).ToString()))
        {
            // This goes through ShowUI so that param reaches the panel's Show.
            ShowUI<T>(param);
            firstPanel = typeof(T).ToString();
            foreach (string str in uiFirst)
            {
                if (str != typeof(T).ToString())
                {
                    if (uis.ContainsKey(str))
                    {
                        uis[str].Close();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the second-layer list is closed, so the open first-layer panel stays.
    /// </summary>
    public void MutexSecondUI<T>(object param)
    {
        if (uis.ContainsKey(typeof(T).ToString()))
        {
            ShowUI<T>(param);
            secondPanel = typeof(T).ToString();
            foreach (string str in uiSecond)
            {
                if (str != typeof(T).ToString())
                {
                    if (uis.ContainsKey(str))
                    {
                        uis[str].Close();
                    }
                }
            }
        }
    }

    public void MutexSecondUI<T>()
    {
        if (uis.ContainsKey(typeof(T).ToString()))
        {
            uis[typeof(T).ToString()].Show();
            secondPanel = typeof(T).ToString();
            foreach (string str in uiSecond)
            {
                if (str != typeof(T).ToString())
                {
                    if (uis.ContainsKey(str))
                    {
                        uis[str].Close();
                    }
                }
            }
        }
    }
    #endregion
    #region real func

    #endregion

    #region mb life

    /// <summary>
    /// UIMask keeps its own array of first-layer names; a panel must be named there too for the
    /// mask to follow it.
    /// </summary>
    void AddFirst()
    {
        uiFirst.Add("FightBefore");
        uiFirst.Add("Rune");
        uiFirst.Add("Skill");
        uiFirst.Add("Weapon");
        uiFirst.Add("Plot");
        uiFirst.Add("Mall");
        uiFirst.Add("UIRanking");
        uiFirst.Add("BuyHero");
        uiFirst.Add("SystemSet");
        uiFirst.Add("UIShop");
        uiFirst.Add("UIBuyRmb");
    }

    void AddSecond()
    {
        uiSecond.Add("Forge");
        uiSecond.Add("BuyRune");
        uiSecond.Add("ConfirmTip");
        uiSecond.Add("WeaponIofo");
        uiSecond.Add("BuyTip");
		uiSecond.Add("GameOver");
		uiSecond.Add("PassLevel");
    }

    void Awake()
    {
        uis = new Dictionary<string, UIBase>();

        uiFirst = new List<string>();
        uiSecond = new List<string>();
        uiFirst.Clear();
        uiSecond.Clear();
        AddFirst();
        AddSecond();

         // Only these five names can be created on demand, each from its Resources path.
         uiResources = new Dictionary<string, string>
                      {
                          {"UIHelp", "UIPrefab/Help"},
                          {"Team", "UIPrefab/Team"},
                          {"Mall", "UIPrefab/Mall"},
                          {"UIStory", "UIPrefab/Story"},
                          {"SystemSet", "UIPrefab/SystemSet"},
                      };
        uiPrefab = new Dictionary<string, Object>();
        uiInstance = new Dictionary<string, GameObject>();

        // Code calling UIManager.Instance from another Awake gets null unless this Awake has
        // already run.
        instance = this;
    }
    #endregion

    #region property
    public static UIManager Instance
    {
        get { return instance; }
    }
    private static UIManager instance;

    // ui 集合
    private Dictionary<string, UIBase> uis;

    private Dictionary<string, string> uiResources;

    /// <summary>
    /// This holds the loaded prefab per name until Unload removes it.
    /// </summary>
    private Dictionary<string, Object> uiPrefab;

    private Dictionary<string, GameObject> uiInstance;

    /// <summary>
    /// This transform is the parent for every panel instantiated from a prefab.
    /// </summary>
    [SerializeField]
    private Transform uiRoot = null;

    private List<string> uiFirst;

    private List<string> uiSecond;

    //当前第一面板
    private string firstPanel = "None";
    //当前第二面板
    private string secondPanel = "None";
    #endregion
}
