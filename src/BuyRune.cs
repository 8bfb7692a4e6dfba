/*
 * Lets the player choose a count of one StuffDB item and pay with gems or coins, handing the
 * choice to a callback instead of changing balances itself. OnShow takes a BuyInfo from param;
 * only when its By is "FightBefore" does InitData fill the icon, name, remark and unit prices, and
 * only then do the count and pay buttons react. Every count change redraws the count and total
 * labels and enables each pay button only if the player's Coin or Crystal covers the total. Paying
 * calls Fun with true for gems or false for coins, plus the count, then closes.
 */
using System;
using UnityEngine;
using XMVC;
using XDB;
using XUtility;

public class BuyRune : UIBase
{
    /// <summary>
    /// Fun receives (paid with gems, count); By selects the caller's mode and ID the StuffDB row.
    /// </summary>
    public class BuyInfo
    {
        public CustomerAction<bool,int> Fun;
        public string By;
        public int ID;
    }

    #region 成员变量
    [SerializeField]
    private GameObject exitUI;
    [SerializeField]
    private UISprite itemIcon;
    [SerializeField]
    private UILabel itemName;
    [SerializeField]
    private UILabel itemRemark;

    [SerializeField]
    private UILabel buyNum;
    [SerializeField]
    private GameObject addBuynum;
    [SerializeField]
    private GameObject cutBuynum;
    [SerializeField]
    private UIImageButton gem;
    [SerializeField]
    private UIImageButton coin;
    [SerializeField]
    private UILabel coinValue;
    [SerializeField]
    private UILabel gemValue;
    [SerializeField]
    private UIInput inputNum;

    /// <summary>
    /// Set in OnShow and cleared in OnClose; the click handlers check it for null.
    /// </summary>
    private BuyInfo buyInfo;
    /// <summary>
    /// Unit prices cached by InitData; every total shown is the count times these.
    /// </summary>
    private int gemPrice;
    private int coinPrice;
    /// <summary>
    /// The count is kept between 1 and 99 by the plus and minus buttons and by typed input.
    /// </summary>
    private int currentNum = 1;
    /// <summary>
    /// Fetched on the first InitData and kept for later showings.
    /// </summary>
    private PlayerInfoVO playVO;
    /// <summary>
    /// Only ever set to true in this class, so once the hint has appeared, every later close also
    /// sets IsGuideBuyRelive.
    /// </summary>
    private bool isGuideShown;
    #endregion

    #region 覆写方法
    protected override void Init()
    {
        base.Init();
        UIEventListener.Get(exitUI).RegisterClick(OnClick);
        UIEventListener.Get(addBuynum).RegisterClick(OnClick);
        UIEventListener.Get(cutBuynum).RegisterClick(OnClick);
        UIEventListener.Get(gem.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(coin.gameObject).RegisterClick(OnClick);
        // The input field hands submitted text to OnSubmit, which applies a typed count.
        inputNum.onSubmit = OnSubmit;
        Close();
    }
    protected override void OnShow()
    {
        base.OnShow();
        buyInfo = (BuyInfo)param;
        InitData();
        // The coin hint shows only on the first small-map level while guide step 0 is unfinished.
        // isGuideShown remembers this so OnClose can set IsGuideBuyRelive.
        if (GuideVo.IsGuide[0] == 0 && UITool.Instance.SmallMapLevel == 0)
        {
            UIGuide.MoreInfo moreInfo = new UIGuide.MoreInfo();
            moreInfo.HandLocalpos = new Vector3(175.2f, -198.3f, 0);
            moreInfo.ReceiveObj = coin.gameObject;
            UIManager.Instance.ShowUI<UIGuide>(moreInfo);
            isGuideShown = true;
        }
        // Hero display is off while this panel is open and switched back on in OnClose.
        UITool.Instance.HeroActive = false;
    }
    protected override void OnClose()
    {
        buyInfo = null;
        UITool.Instance.HeroActive = true;
        if (isGuideShown)
        {
            UITool.Instance.IsGuideBuyRelive = true;
        }
        base.OnClose();
    }
    #endregion

    #region 顶级方法
    void Update()
    {
        // Each frame the typed label shows only while the input has focus; otherwise the count
        // label shows.
        if (inputNum.selected == true)
        {
            Helper.SetActiveSelf(inputNum.label.gameObject, true);
            Helper.SetActiveSelf(buyNum.gameObject, false);
        }
        else
        {
            Helper.SetActiveSelf(inputNum.label.gameObject, false);
            Helper.SetActiveSelf(buyNum.gameObject, true);
        }
        // Escape closes only when UIManager.GetPanelVis returns false, and resets the second mask
        // like the exit button.
        if(Input.GetKeyUp(KeyCode.Escape)&&UIManager.Instance.GetPanelVis()==false)
        {
            Close();
            UIMask.Instance.ResetSecondMask();
        }
    }
    #endregion

    #region 私有方法

    /// <summary>
    /// 数据初始化
    /// </summary>
    private void InitData()
    {
        if (playVO == null)
        {
            PlayerInfoProxy playerInfo = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            if (playerInfo != null)
            {
                playVO = playerInfo.PlayerInfo;
            }
        }
        string uiPath = string.Empty;
        int startIndex = -1;
        Icon icon = null;
        // Any other By leaves the labels, prices and button states as the previous showing left
        // them.
        if (buyInfo != null && buyInfo.By == "FightBefore")
        {
            
            icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.StuffDB.Get(buyInfo.ID).Icon);
            if(icon !=null)
            {
                uiPath = icon.IconPath;
                if(uiPath!=string.Empty)
                {
                    // Keeps the text after the first '/': "ui/rune01" gives "rune01"; with no '/',
                    // IndexOf returns -1, the += 1 makes 0 and the whole path is kept.
                    startIndex = uiPath.IndexOf("/");
                    uiPath = uiPath.Substring(startIndex += 1);
                    if(itemIcon!=null)
                    {
                        itemIcon.spriteName = uiPath;
                    }
                }
            }

            gemPrice = DBFacade.Instance.StuffDB.Get(buyInfo.ID).GemMoney;
            coinPrice = DBFacade.Instance.StuffDB.Get(buyInfo.ID).CoinMoney;
            if (itemName != null)
            {
                itemName.text = DBFacade.Instance.StuffDB.Get(buyInfo.ID).Name;
            }
            if (itemRemark != null)
            {
                itemRemark.text = DBFacade.Instance.StuffDB.Get(buyInfo.ID).Remark;
            }
            // Each showing restarts at a count of 1.
            currentNum = 1;
            if (buyNum != null)
            {
                buyNum.text = currentNum + "";
            }
            if (coinValue != null)
            {
                coinValue.text = currentNum * coinPrice + "";
            }
            if (gemValue != null)
            {
                gemValue.text = currentNum * gemPrice + "";
            }
            // A pay button is enabled when the balance covers unit price times count: with 250
            // coins and a price of 100, a count of 2 needs 200 and enables it, while a count of 3
            // needs 300 and disables it.
            if (playVO.Coin >= DBFacade.Instance.StuffDB.Get(buyInfo.ID).CoinMoney*currentNum)
            {
                coin.isEnabled = true;
            }
            else
            {
                coin.isEnabled = false;
            }
            if (playVO.Crystal >= DBFacade.Instance.StuffDB.Get(buyInfo.ID).GemMoney *currentNum)
            {
                gem.isEnabled = true;
            }
            else
            {
                gem.isEnabled = false;
            }
        }
    }
    private void OnClick(GameObject go)
    {
        if (go == exitUI)
        {
            Close();
            UIMask.Instance.ResetSecondMask();
        }
        else if (go == addBuynum)
        {
            if (buyInfo != null && buyInfo.Fun != null && buyInfo.By == "FightBefore")
            {
                // Wraps past the top, so 99 plus one becomes 1.
                currentNum += 1;
                if(currentNum>99)
                {
                    currentNum = 1;
                }
                if (buyNum != null)
                {
                    buyNum.text = currentNum + "";
                }
                if (coinValue != null)
                {
                    coinValue.text = currentNum * coinPrice + "";
                }
                if (gemValue != null)
                {
                    gemValue.text = currentNum * gemPrice + "";
                }
                if (playVO.Coin >= DBFacade.Instance.StuffDB.Get(buyInfo.ID).CoinMoney*currentNum)
                {
                    coin.isEnabled = true;
                }
                else
                {
                    coin.isEnabled = false;
                }
                if (playVO.Crystal >= DBFacade.Instance.StuffDB.Get(buyInfo.ID).GemMoney * currentNum)
                {
                    gem.isEnabled = true;
                }
                else
                {
                    gem.isEnabled = false;
                }
            }
        }
        else if (go == cutBuynum)
        {
            if (buyInfo != null && buyInfo.Fun != null && buyInfo.By == "FightBefore")
            {
                // Wraps past the bottom, so 1 minus one becomes 99.
                currentNum -= 1;
                if (currentNum < 1)
                {
                    currentNum = 99;
                }
                if (buyNum != null)
                {
                    buyNum.text = currentNum + "";
                }
                if (coinValue != null)
                {
                    coinValue.text = currentNum * coinPrice + "";
                }
                if (gemValue != null)
                {
                    gemValue.text = currentNum * gemPrice + "";
                }
                if (playVO.Coin >= DBFacade.Instance.StuffDB.Get(buyInfo.ID).CoinMoney * currentNum)
                {
                    coin.isEnabled = true;
                }
                else
                {
                    coin.isEnabled = false;
                }
                if (playVO.Crystal >= DBFacade.Instance.StuffDB.Get(buyInfo.ID).GemMoney * currentNum)
                {
                    gem.isEnabled = true;
                }
                else
                {
                    gem.isEnabled = false;
                }
            }
        }
        else if (go == gem.gameObject)
        {
            // Gems pass true with the current count and coins pass false; this panel only forwards
            // the choice and closes.
            if (buyInfo != null && buyInfo.Fun != null && buyInfo.By == "FightBefore")
            {
                buyInfo.Fun(true,currentNum);
                Close();
                UIMask.Instance.ResetSecondMask();
            }
        }
        else if (go == coin.gameObject)
        {
            if (buyInfo != null && buyInfo.Fun != null && buyInfo.By == "FightBefore")
            {
                buyInfo.Fun(false,currentNum);
                Close();
                UIMask.Instance.ResetSecondMask();
            }
        }
    }
    private void OnInput(GameObject go, string text)
    {
        if (go == inputNum.gameObject)
        {
            currentNum = int.Parse(text);
        }
    }
    /// <summary>
    /// Applies a typed count and redraws the labels and button states the same way the count
    /// buttons do.
    /// </summary>
    private void OnSubmit(string text)
    {
        if (text == string.Empty)
        {
            return;
        }
        // Text that is not a count from 1 to 99, like the buttons give, leaves the count as it
        // was; so does an empty string.
        int num;
        if (!int.TryParse(text, out num) || num < 1 || num > 99)
        {
            return;
        }
        currentNum = num;
        if (buyNum != null)
        {
            buyNum.text = currentNum + "";
        }
        if (coinValue != null)
        {
            coinValue.text = currentNum * coinPrice + "";
        }
        if (gemValue != null)
        {
            gemValue.text = currentNum * gemPrice + "";
        }
        if (playVO.Coin >= DBFacade.Instance.StuffDB.Get(buyInfo.ID).CoinMoney * currentNum)
        {
            coin.isEnabled = true;
        }
        else
        {
            coin.isEnabled = false;
        }
        if (playVO.Crystal >= DBFacade.Instance.StuffDB.Get(buyInfo.ID).GemMoney * currentNum)
        {
            gem.isEnabled = true;
        }
        else
        {
            gem.isEnabled = false;
        }
    }
    #endregion
}
