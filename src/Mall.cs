/*
 * Runs a four-tab shop window in which each tab shows up to itemCount cards cloned from one
 * template card. On the first show it sizes the card row from the leading type-0 rows of the mall
 * table. InitData then builds one MallBaseInfo per tab from the ids that GetMall caches.
 * SwitchData paints the tab icons and fills the cards. Clicking a card records its slot in
 * currentTag and opens a confirm dialog; on confirm BuyLateTip sends the purchase command, and the
 * "EventBuyByRMBResult" notification plays a sound and an effect over that same card, so
 * currentState and currentTag must not change in between.
 */
using System.Collections;
using System.Collections.Generic;
using PureMVC.Patterns;
using UnityEngine;
using XMVC;
using XUtility;

/// <summary>
/// 商城
/// </summary>
public class Mall : UIBase, IXMediator
{
    /// <summary>
    /// Passed as the show parameter; ID picks the tab (0 to 3) that is active when the window
    /// opens.
    /// </summary>
    public class MallInfo
    {
        /// <summary>
        /// Read as the starting tab and used unchecked as a dictMallID key, so it must be 0 to 3.
        /// </summary>
        public int ID;
    }

    /// <summary>
    /// 此结构体，代表每个区域显示的内容
    /// </summary>
    private struct MallBaseInfo
    {
        /// <summary>
        /// 物品的id
        /// </summary>
        public int[] ID;
        /// <summary>
        /// 物品数量
        /// </summary>
        public int[] Count;
        /// <summary>
        /// 物品花费
        /// </summary>
        public int[] money;
        /// <summary>
        /// 折扣图标
        /// </summary>
        public string[] discountTags;
        /// <summary>
        /// 数量图标
        /// </summary>
        public string[] valueTag;
    }
    /// <summary>
    /// 一种类型，默认五种
    /// </summary>
    [SerializeField]
    private MallPrefab mallPrefab;
    /// <summary>
    /// 类型的图标，4种
    /// </summary>
    [SerializeField]
    private UISprite[] iconTag;
    /// <summary>
    /// 图标 移动按钮
    /// </summary>
    [SerializeField]
    private UIImageButton rightMove;
    /// <summary>
    /// 商城层
    /// </summary>
    [SerializeField]
    private UIDraggablePanel uiDragablePanel;
    /// <summary>
    /// 商城层移动条件
    /// </summary>
    [SerializeField]
    private TweenPosition tpPanel;
    [SerializeField]
    private AudioClip audio;
    [SerializeField]
    private GameObject successEffect;
    [SerializeField]
    private GameObject closeUI;
    /// <summary>
    /// 显示数据对应的结构体
    /// </summary>
    private Dictionary<int, MallPrefab> dictMallPrefab = new Dictionary<int, MallPrefab>();

    /// <summary>
    /// Null when the window was shown without a MallInfo, which keeps the last currentState.
    /// </summary>
    private MallInfo mallInfo;

    /// <summary>
    /// Maps tab index 0 to 3 to that tab's card data, rebuilt on every show by InitData.
    /// </summary>
    private Dictionary<int, MallBaseInfo> dictMallID = new Dictionary<int, MallBaseInfo>();

    private MallBaseInfo baseInfo;

    /// <summary>
    /// Active tab index, set on open from MallInfo and on tab clicks; it selects the dictMallID
    /// entry used for display and purchase.
    /// </summary>
    private int currentState;

    /// <summary>
    /// Slot of the last clicked card, read again when the purchase result arrives to place the
    /// effect.
    /// </summary>
    private int currentTag;

    /// <summary>
    /// Card count per tab, fixed after the first show; every per-tab array has this length.
    /// </summary>
    private int itemCount;

    private static Dictionary<string, int> au;

    /// <summary>
    /// Per-tab cache of item ids filled lazily by GetMall; a null entry means that tab has not been
    /// scanned yet.
    /// </summary>
    private int[][] mallGroup = new int[][]
    {
        null,null,null,null
    };


    /// <summary>
    /// Registers click handlers once per window; rightMove is hooked in the first OnShow, once
    /// itemCount is known.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        UIEventListener listener = UIEventListener.Get(closeUI);
        listener.RegisterClick(OnClick);


        for (int i = 0; i < 4; i++)
        {
            listener = UIEventListener.Get(iconTag[i].gameObject);
            listener.RegisterClick(OnClick);

        }
        Close();
    }

    protected override void OnShow()
    {
        if (itemCount == 0)
        {

            // Counts leading MallDB rows 0..4 whose Type is 0, stopping at the first missing row
            // or other type; e.g. rows 0-2 of type 0 then row 3 of type 1 gives itemCount 3. At
            // most five, the slots GetMall gives a tab.
            for (int i = 0; i < 5; i++)
            {
                XDB.Mall xdb = XDB.DBFacade.Instance.MallDB.Get(i);
                if (xdb == null)
                {
                    break;
                }

                if (xdb.Type == 0)
                {
                    itemCount++;

                }
                else
                {
                    break;
                }
            }

            for (int i = 0; i < itemCount; i++)
            {
                // Clones share the template's parent and position, and the grid repositions them
                // later in SetGrid.
                GameObject tGo = Instantiate(mallPrefab.gameObject) as GameObject;
                tGo.transform.parent = mallPrefab.transform.parent;
                tGo.transform.position = mallPrefab.transform.position;
                tGo.transform.localScale = Vector3.one;
                MallPrefab mall = tGo.GetComponent<MallPrefab>();
                dictMallPrefab.Add(i, mall);
            }

            // The template itself is hidden so only the clones show.
            Helper.SetActiveSelf(mallPrefab.gameObject, false);
            for (int i = 0; i < itemCount; i++)
            {
                UIEventListener listener = UIEventListener.Get(dictMallPrefab[i].MallObject);
                listener.RegisterClick(OnClick);
            }
            // The move button scrolls only when more than four cards exist.
            if (itemCount > 4)
            {
                UIEventListener.Get(rightMove.gameObject).RegisterClick(OnClick);
            }
        }
        // Registered on every show and removed in OnClose, so purchase results only reach an open
        // window.
        XApplication.GetInstance().RegisterMediator(this, "EventBuyByRMBResult");
        base.OnShow();
       
       
        Helper.SetActive(successEffect, false);

        // A non-MallInfo parameter would throw here; null is accepted and handled in InitData.
        mallInfo = (MallInfo)param;
        InitData();

        // The panel is parked 200 units above the tween start with the tween off; playAnimation
        // enables and resets it a frame later, so the slide replays on each open.
        tpPanel.position = tpPanel.from + new Vector3(0, 200, 0);
        tpPanel.enabled = false;

        StartCoroutine(playAnimation());
    }

    protected override void OnClose()
    {
        mallInfo = null;
        XApplication.GetInstance().RemoveMediator("EventBuyByRMBResult");
        base.OnClose();

    }

    IEnumerator playAnimation()
    {
        yield return null;
        tpPanel.enabled = true;
        tpPanel.Reset();
    }

    private void Update()
    {
        // Escape behaves like the close button, resetting the mask before closing.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            UIMask.Instance.ResetFirstMask(true);

            Close();
        }

    }

    /// <summary>
    /// 初始初始化数据
    /// </summary>
    private void InitData()
    {
        if (mallInfo != null)
        {
            currentState = mallInfo.ID;
        }
       

        dictMallID.Clear();

        XDB.Mall malls = null;
        XDB.Icon tag = null;
        XDB.Icon valTag = null;
        // Each of the four tabs gets fresh arrays, so the data left from the previous show is
        // replaced.
        for (int i = 0; i < 4; i++)
        {
            baseInfo = new MallBaseInfo();
            baseInfo.ID = new int[itemCount];
            baseInfo.Count = new int[itemCount];
            baseInfo.money = new int[itemCount];
            baseInfo.discountTags = new string[itemCount];
            baseInfo.valueTag = new string[itemCount];
            for (int n = 0; n < itemCount; n++)
            {
                // GetMall returns five slots and itemCount is at most 5; unused slots hold ID 0.
                malls = XDB.DBFacade.Instance.MallDB.Get(GetMall(i)[n]);
                // Slots whose row is missing keep default values: 0 for numbers and null for
                // sprite names.
                if (malls != null)
                {
                    baseInfo.ID[n] = malls.ID;
                    baseInfo.Count[n] = malls.SellNumber;
                    baseInfo.money[n] = malls.Money;

                    tag = XDB.DBFacade.Instance.IconDB.Get(malls.DiscountIcon);
                    valTag = XDB.DBFacade.Instance.IconDB.Get(malls.ValueIcon);
                    baseInfo.discountTags[n] = tag.IconPath;
                    baseInfo.valueTag[n] = valTag.IconPath;
  
                }

            }
            dictMallID.Add(i, baseInfo);

        }
        // Applies the chosen tab at once, so the cards show the data that was just loaded.
        SwitchData(currentState);


    }

    public void RefreshMediator(string key, object param)
    {
        switch (key)
        {

            case "EventBuyByRMBResult":

                if (audio != null)
                {
                    NGUITools.PlaySound(audio, 1, 1);
                }

                // Deactivating and then reactivating the effect restarts it, so a second purchase
                // replays it at the current card.
                successEffect.transform.position = dictMallPrefab[currentTag].transform.position;
                Helper.SetActive(successEffect, false);
                Helper.SetActive(successEffect, true);
                break;

        }
    }

    /// <summary>
    /// 返回索引区域的数组 索引值
    /// </summary>
    /// <param name="region"></param>
    /// <returns></returns>
    public int[] GetMall(int region)
    {
        // Out-of-range regions return null, so callers that index the result must pass 0 to 3.
        if (region < 0 || region >= mallGroup.Length)
        {
            return null;
        }
        if (mallGroup[region] == null)
        {
            XDB.Mall malls = null;
            int i = 0;
            // Ids are taken in table order, up to five per tab; if only three rows match, slots 3
            // and 4 stay 0.
            mallGroup[region] = new int[5];
            int count = XDB.DBFacade.Instance.MallDB.Count;
            for (int n = 0; n < count; n++)
            {
                malls = XDB.DBFacade.Instance.MallDB.Get(n);
                if (malls == null)
                {
                    // Missing rows are skipped rather than ending the scan, unlike the leading-row
                    // count in OnShow.
                    continue;
                }

                if (malls.Type == region)
                {

                    mallGroup[region][i] = malls.ID;
                    i++;
                    if (i == 5)
                    {
                        break;
                    }
                    
                }
            }
        }

        // The cached array is returned on later calls, so the table is scanned once per tab for
        // the life of the window.
        return mallGroup[region];
    }
   

    /// <summary>
    /// 切换物品
    /// </summary>
    /// <param name="key"></param>
    private void SwitchData(int key)
    {

        for (int i = 0; i < 4; i++)
        {
            if (key == i)
            {
                // Builds names such as "Icon_2_active" for tab 2 and "Icon_2_disactive" for the
                // other tabs.
                iconTag[i].spriteName = "Icon_" + i + "_active";
            }
            else {
                iconTag[i].spriteName = "Icon_" + i + "_disactive";
            }
        }


        for (int i = 0; i < itemCount; i++)
        {
            dictMallPrefab[i].SetValue(dictMallID[key].discountTags[i], dictMallID[key].valueTag[i], dictMallID[key].Count[i], dictMallID[key].money[i]);

            // Two cards get a 585 cell, three get 295, and any other count passes 0, which keeps
            // the grid's own cell size.
            if (itemCount == 2)
            {
                dictMallPrefab[i].SetGrid(585);
            }
            else if (itemCount == 3)
            {
                dictMallPrefab[i].SetGrid(295);
            }
            else
            {
                dictMallPrefab[i].SetGrid(0);
            }

        }
    }


    /// <summary>
    /// Callback from the confirm dialog; on confirm it sends the id at the current tab and clicked
    /// slot, for example tab 1 slot 2 sends dictMallID[1].ID[2].
    /// </summary>
    private void BuyLateTip(bool isBuy)
    {
        if(isBuy)
        {
            XApplication.GetInstance().SendNotification(
                "CommandBuyByRMB",
                dictMallID[currentState].ID[currentTag]);
        }
    }


    #region addEvent

    private void OnClick(GameObject go)
    {
        if (go == rightMove.gameObject)
        {
            Vector3 rightPosition = uiDragablePanel.transform.localPosition;
            // The panel shifts only while its local x is at least -100; one shift of -196 from x =
            // 0 moves it past that limit, so later clicks do nothing.
            if (rightPosition.x >= -100)
            {
                uiDragablePanel.MoveRelative(new Vector3(-196f, 0, 0));
            }
        }
        else if (go == closeUI)
        {
            UIMask.Instance.ResetFirstMask(true);
            Close();
        }

        // Tab and card checks run after the button checks, and each click matches at most one
        // object.
        for (int i = 0; i < 4; i++)
        {
            if (go == iconTag[i].gameObject)
            {
                currentState = i;
                SwitchData(currentState);
            }
        }

        for (int i = 0; i < itemCount; i++)
        {
            if (go == dictMallPrefab[i].MallObject)
            {
                currentTag = i;
                // Value and the "MallTip" key configure the confirm dialog; the purchase itself
                // waits for BuyLateTip.
                UIManager.Instance.MutexSecondUI<GameMessage>(
                    new GameMessage.OneOrTwo
                    {
                        Fun=BuyLateTip,
                        By = "MallTip",
                        Value=1
                    });
               
            }
        }
    }

    #endregion


}
