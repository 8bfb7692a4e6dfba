/*
 * Builds a shop panel each time it is shown. It makes one bottom row for each weapon id 1–3 with
 * that weapon's six fragments, and one top item for each stuff entry that is sellable and of type
 * 100. Rows are cloned from templates that are switched on during cloning and hidden again
 * afterwards. Release destroys the previous clones and clears the lookup dictionaries first, so
 * reshowing does not duplicate them. Command results arrive as "EventCommandResult": success
 * replays an effect, and a gem or coin denial opens a ConfirmTip.
 */
using UnityEngine;
using System.Collections;
using XUtility;
using XMVC;
using XDB;
using SocketClient;
using System.Collections.Generic;

public class UIShop : UIBase, IXMediator
{
    [SerializeField]
    private PropsClone topClone;
    [SerializeField]
    private FragmentClone bottomClone;
    [SerializeField]
    private TweenPosition tpPanel;
    [SerializeField]
    private GameObject closeUI;
    [SerializeField]
    private GameObject topEffect;

    /// <summary>
    /// Last clone created; after InitData, tempBottomClone is the weapon 3 row, which receives
    /// SetGrid.
    /// </summary>
    private PropsClone tempTopClone;
    private FragmentClone tempBottomClone;
    /// <summary>
    /// Keyed by the stuff index i, so keys have gaps wherever entries were filtered out.
    /// </summary>
    private Dictionary<int, PropsClone> dictTop = new Dictionary<int, PropsClone>();
    /// <summary>
    /// Keyed by weapon id 1..3, like the three fragment dictionaries below.
    /// </summary>
    private Dictionary<int, FragmentClone> dictBottom = new Dictionary<int, FragmentClone>();
    /// <summary>
    /// Per weapon id, parallel arrays of fragment ids, icon paths and names, all at the same
    /// position k.
    /// </summary>
    private Dictionary<int, int[]> dictFragID = new Dictionary<int, int[]>();
    private Dictionary<int, string[]> dictFragImg = new Dictionary<int, string[]>();
    private Dictionary<int, string[]> dictFragName = new Dictionary<int, string[]>();

    /// <summary>
    /// 初始化
    /// <returns>无</returns>
    /// </summary>
    protected override void Init()
    {
        base.Init();
        // Plain assignment replaces any earlier onClick delegate on closeUI instead of adding to
        // it.
        UIEventListener.Get(closeUI).onClick = OnClick;
        XApplication.GetInstance().RegisterMediator(this, "EventCommandResult");
        Close();
    }

    /// <summary>
    /// UI页面显示，UIMask需要知道哪个UI页面是第一个显示，或者屏幕上显示的最前面的那个UI，必须实现
    /// <returns>无</returns>
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        InitData();
    }

    /// <summary>
    /// UI页面关闭，必须实现
    /// <returns>无</returns>
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
    }

    void Update()
    { 

    }

    IEnumerator playAnimation()
    {
        yield return null;
        tpPanel.enabled = true;
        tpPanel.Reset();
    }

    public void RefreshMediator(string key, object go)
    {
        switch (key)
        {
            case "EventCommandResult":
                CommandResultVo result = (CommandResultVo)go;
                // Result codes other than Success, DenGem and DenCoin are ignored.
                if (result.Result == CommandResoultCode.Success)
                {
                    // Switching the effect off and on again makes it restart even when it is still
                    // showing, at the position stored in UITool.Instance.Pos.
                    topEffect.transform.position = UITool.Instance.Pos;
                    Helper.SetActive(topEffect, false);
                    Helper.SetActive(topEffect, true);
                }
                else if (result.Result == CommandResoultCode.DenGem)
                {
                    UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel() { By = "Gem" });
                }
                else if (result.Result == CommandResoultCode.DenCoin)
                {
                    UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel() { By = "Coin" });
                }
                break;
        }
    }

    /// <summary>
    /// Order matters: Release clears the old clones, the templates are switched on so clones copy
    /// an active state, rows are built and filled, and finally the templates are hidden and the
    /// grids laid out.
    /// </summary>
    private void InitData()
    {
        Helper.SetActive(topEffect, false);
        tpPanel.position = tpPanel.from + new Vector3(0f, 200f, 0f);
        tpPanel.enabled = false;
        StartCoroutine(playAnimation());
        Release();
        Helper.SetActiveSelf(topClone.gameObject, true);
        Helper.SetActiveSelf(bottomClone.gameObject, true);
        Stuff tempStuff=null;
        Icon tempIcon=null;
        XDB.Weapon tempWeapon=null;
        string path = string.Empty;
        int slashIndex = -1;
        // Weapon ids 1 to 3 are fixed; WeaponDB.Get(i) must return an entry because its Icon is
        // read without a null check.
        for (int i = 1; i < 4; i++)
        {
            tempWeapon = DBFacade.Instance.WeaponDB.Get(i);
            tempBottomClone = Instantiate(bottomClone) as FragmentClone;
            tempBottomClone.transform.parent = bottomClone.transform.parent;
            tempBottomClone.transform.position = bottomClone.transform.position;
            tempBottomClone.transform.localScale = Vector3.one;
            // Names are zero-padded to two digits: 1 gives "Item01" and 10 gives "Item10".
            tempBottomClone.transform.name = i < 10 ? "Item0" + i : "Item" + i;
            tempIcon = DBFacade.Instance.IconDB.Get(tempWeapon.Icon);
            path = string.Empty;
            if (tempIcon != null)
            {
                path = tempIcon.IconPath;
                // Keeps the text after the first "/": "UI/icon_a" becomes "icon_a"; with no slash,
                // IndexOf is -1 and Substring(0) keeps the whole path.
                slashIndex = path.IndexOf("/");
                path = path.Substring(slashIndex + 1);
            }
            // When the icon is missing, path is empty, not the previous weapon's fragment icon.
            tempBottomClone.SetAttribute(path, tempWeapon.ImgName);
            dictBottom.Add(i, tempBottomClone);
            // Only the first six fragment ids are read below; a weapon with fewer than six throws
            // IndexOutOfRangeException.
            dictFragID.Add(i, DBFacade.Instance.WeaponDB.Get(i).WeaponFragIds);
            string[] imgs = new string[6];
            string[] names = new string[6];
            for (int k = 0; k < 6; k++)
            {
                tempStuff = DBFacade.Instance.StuffDB.Get(dictFragID[i][k]);
                names[k] = tempStuff.Name;
                Icon fragIcon = DBFacade.Instance.IconDB.Get(tempStuff.Icon);
                // A fragment without an icon leaves imgs[k] null.
                if (fragIcon != null)
                {
                    path = fragIcon.IconPath;
                    slashIndex = path.IndexOf("/");
                    path = path.Substring(slashIndex + 1);
                    imgs[k] = path;
                }
            }
            dictFragImg.Add(i, imgs);
            dictFragName.Add(i, names);
        }

        // Walks StuffDB by index from 0 to Count-1, skipping null entries.
        for (int i = 0; i < DBFacade.Instance.StuffDB.Count; i++)
        {
            tempStuff = DBFacade.Instance.StuffDB.Get(i);
            if (tempStuff != null && tempStuff.IsAllowSell == 1 && tempStuff.Type == 100)
            {
                tempIcon = DBFacade.Instance.IconDB.Get(tempStuff.Icon);
                tempTopClone = Instantiate(topClone) as PropsClone;
                tempTopClone.transform.parent = topClone.transform.parent;
                tempTopClone.transform.position = topClone.transform.position;
                tempTopClone.transform.localScale = Vector3.one;
                tempTopClone.transform.name= i < 10 ? "Item0" + i : "Item" + i;
                // A missing icon leaves the path empty, so the slot takes no earlier item's icon.
                path = string.Empty;
                if (tempIcon != null)
                {
                    path = tempIcon.IconPath;
                    slashIndex = path.IndexOf("/");
                    path = path.Substring(slashIndex + 1);
                }
                tempTopClone.SetAttribute(path, tempStuff.Name, tempStuff.ID);
                dictTop.Add(i, tempTopClone);
            }
        }

        for (int i = 1; i < 4; i++)
        { 
           for (int k = 0; k < dictFragID[i].Length; k++)
            {
                tempStuff = DBFacade.Instance.StuffDB.Get(dictFragID[i][k]);
                // Runs once for each sellable fragment of the weapon, each time with that weapon's
                // full arrays; a weapon with no sellable fragment gets no group.
                if (tempStuff != null && tempStuff.IsAllowSell == 1)
                {
                    dictBottom[i].SetGroup(dictFragImg[i],dictFragName[i],dictFragID[i]);
                }
            }        
        }

        Helper.SetActiveSelf(topClone.gameObject, false);
        Helper.SetActiveSelf(bottomClone.gameObject, false);
        // The top row's grid is called through its template, which is there even when no stuff
        // entry passed the filter.
        topClone.SetGrid();
        // Lays out the grid through the weapon 3 row created last in the loop above.
        tempBottomClone.SetGrid();   
    }

    private void OnClick(GameObject go)
    {
        if (go == closeUI)
        {
            // The first mask is reset before the panel closes.
            UIMask.Instance.ResetFirstMask(true);
            Close();
        }
    }

    /// <summary>
    /// Each clone is detached before Destroy, which only takes effect at the end of the frame, so
    /// the rebuilt grids in the same frame do not count the old clones. The dictionaries are
    /// cleared only after the loops, because clearing one while enumerating its Keys would throw.
    /// </summary>
    private void Release()
    {
        foreach (int key in dictTop.Keys)
        {
            if (dictTop[key] != null)
            {
                dictTop[key].transform.parent = null;
                Destroy(dictTop[key].gameObject);
            }
        }
        dictTop.Clear();

        foreach (int key in dictBottom.Keys)
        {
            if (dictBottom[key] != null)
            {
                dictBottom[key].transform.parent = null;
                Destroy(dictBottom[key].gameObject);
            }
        }
        dictBottom.Clear();
        dictFragID.Clear();
        dictFragImg.Clear();
        dictFragName.Clear();
    }
}
