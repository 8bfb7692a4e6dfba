/*
 * Asks the player to confirm an upgrade and choose gems or coins, showing both costs for the given
 * level from the first UpgradeConsume row. OnShow takes a GemOrCoin from param; InitData sets isDo
 * when a callback is present, and the pay buttons act only while isDo is set. If the balance
 * covers the cost, Fun is called with true for gems or false for coins and the panel closes;
 * otherwise a ConfirmTip opens naming the currency that is short. Several tutorial steps tied to
 * map-2 progress point at the coin button.
 */
using UnityEngine;
using XMVC;
using XDB;
using XUtility;

public class BuyTip : UIBase
{
    public class GemOrCoin
    {
        /// <summary>
        /// Fun receives true for gems; Level indexes both ConsumeGems and ConsumeCoins; By picks
        /// the prompt text.
        /// </summary>
        public CustomerAction<bool> Fun;
        public string By;
        public int ID;
        public int Level;
    }
    #region 成员变量
    [SerializeField]
    private GameObject exitUI;
    [SerializeField]
    private GameObject gem;
    [SerializeField]
    private GameObject coin;
    [SerializeField]
    private UILabel tipText;
    [SerializeField]
    private UILabel gemNum;
    [SerializeField]
    private UILabel coinNum;

    private GemOrCoin gemOrCoin;
    private PlayerInfoVO playVO;
    /// <summary>
    /// True only from an InitData that found a callback until the next close.
    /// </summary>
    private bool isDo;
    /// <summary>
    /// Row 0 of UpgradeConsumeDB, fetched once and reused for every level.
    /// </summary>
    private UpgradeConsume upgradeConsume;
    private SceneProxy sceneProxy;
    #endregion

    #region 覆写方法
    protected override void Init()
    {
        base.Init();
        UIEventListener.Get(exitUI).onClick = OnClick;
        UIEventListener.Get(gem).onClick = OnClick;
        UIEventListener.Get(coin).onClick = OnClick;
        Close();
    }
    protected override void OnShow()
    {
        base.OnShow();
        gemOrCoin = (GemOrCoin)param;
        InitData();
        // Guide steps 1, 4, 5 and 6 each fire at the map-2 progress value of the same number, all
        // pointing at the coin button; step 1 also sets IsGuibeStrengRune.
        if (GuideVo.IsGuide[1] == 0 && sceneProxy.CurrentProgressMap2 == 2)
        {
            UIGuide.MoreInfo moreInfo = new UIGuide.MoreInfo();
            moreInfo.HandLocalpos = new Vector3(150, -121, 0);
            moreInfo.ReceiveObj = coin;
            UIManager.Instance.ShowUI<UIGuide>(moreInfo);
            UITool.Instance.IsGuibeStrengRune = true;
        }
        if ((GuideVo.IsGuide[4] == 0 && sceneProxy.CurrentProgressMap2 == 4))
        {
            UIGuide.MoreInfo moreInfo = new UIGuide.MoreInfo();
            moreInfo.HandLocalpos = new Vector3(150, -121, 0);
            moreInfo.ReceiveObj = coin;
            UIManager.Instance.ShowUI<UIGuide>(moreInfo);
        }
        if ((GuideVo.IsGuide[5] == 0 && sceneProxy.CurrentProgressMap2 == 5))
        {
            UIGuide.MoreInfo moreInfo = new UIGuide.MoreInfo();
            moreInfo.HandLocalpos = new Vector3(150, -121, 0);
            moreInfo.ReceiveObj = coin;
            UIManager.Instance.ShowUI<UIGuide>(moreInfo);
        }
        if (GuideVo.IsGuide[6] == 0 && sceneProxy.CurrentProgressMap2 == 6)
        {
            UIGuide.MoreInfo moreInfo = new UIGuide.MoreInfo();
            moreInfo.HandLocalpos = new Vector3(150, -121, 0);
            moreInfo.ReceiveObj = coin;
            UIManager.Instance.ShowUI<UIGuide>(moreInfo);
        }
    }
    protected override void OnClose()
    {
        gemOrCoin = null;
        isDo = false;
        // Closing also closes any guide overlay opened in OnShow.
        UIManager.Instance.CloseUI<UIGuide>();
        base.OnClose();
    }
    #endregion

    #region 顶级方法
    void Update()
    {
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
        if (sceneProxy == null)
        {
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        }
        if (playVO == null)
        {
            PlayerInfoProxy playerInfo = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            if (playerInfo != null)
            {
                playVO = playerInfo.PlayerInfo;
            }
        }
        if (upgradeConsume == null)
        {
            upgradeConsume = DBFacade.Instance.UpgradeConsumeDB.Get(0);
        }
        // Without the cost row nothing is set up, so isDo stays false and the pay buttons do
        // nothing.
        if (upgradeConsume == null)
        {
            return;
        }
        if (gemOrCoin != null && gemOrCoin.Fun != null)
        {
            isDo = true;
        }
        if (tipText == null)
            return;
        // A By not listed keeps the previous prompt text while the costs are still filled; Level
        // 2, for example, reads index 2 of both cost arrays.
        if (isDo)
        {
            if (gemOrCoin.By == "RuneStrengthen")
            {
                tipText.text = "是否确定强化该符文?";
            }
            else if (gemOrCoin.By == "UpgradeGun")
            {
                tipText.text = "是否确定强化该技能？";
            }
            else if (gemOrCoin.By == "WeaponInfo")
            {
                tipText.text = "是否确定强化该武器?";
            }
            else if(gemOrCoin.By=="Skill")
            {
                tipText.text = "是否确定强化该技能?";
            }
            if(gemNum!=null)
            {
                gemNum.text = string.Empty + upgradeConsume.ConsumeGems[gemOrCoin.Level];
            }
            if(coinNum!=null)
            {
                 coinNum.text = string.Empty + upgradeConsume.ConsumeCoins[gemOrCoin.Level];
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
        else if (go == gem)
        {
            if (isDo)
            {
                if (playVO.Crystal >= upgradeConsume.ConsumeGems[gemOrCoin.Level])
                {
                    gemOrCoin.Fun(true);
                    Close();
                    UIMask.Instance.ResetSecondMask();
                }
                else
                {
                    UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel { By = "Gem" });
                }
            }
        }
        else if (go == coin)
        {
            if (isDo)
            {
                // Steps 4 to 6 are saved as done on the coin click before the balance check, so
                // they complete even when coins run short; step 1 is not set here.
                if (GuideVo.IsGuide[5] == 0 && sceneProxy.CurrentProgressMap2 == 5)
                {
                    GuideVo.IsGuide[5] = 1;
                    GuideVo.Save();
                }
                if (GuideVo.IsGuide[6] == 0 && sceneProxy.CurrentProgressMap2 == 6)
                {
                    GuideVo.IsGuide[6] = 1;
                    GuideVo.Save();
                }
                if (GuideVo.IsGuide[4] == 0 && sceneProxy.CurrentProgressMap2 == 4)
                {
                    GuideVo.IsGuide[4] = 1;
                    GuideVo.Save();
                }
                // When coins run short, ConfirmTip opens with By "Coin" to offer the mall, and
                // this panel stays open underneath.
                if (playVO.Coin >= upgradeConsume.ConsumeCoins[gemOrCoin.Level])
                {
                    gemOrCoin.Fun(false);
                    Close();
                    UIMask.Instance.ResetSecondMask();
                }
                else
                {
                    UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel { By = "Coin" });
                }
            }
        }
    }

    #endregion
}
