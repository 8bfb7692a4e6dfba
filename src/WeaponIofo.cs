/*
 * Fills one weapon's name, remark and icon from the CurrentInfo passed when the popup is shown.
 * buffLevel is rebuilt from the player's weapon levels at ten percent per level, and SetDes uses
 * it to show the bonus label and to disable upgrading. A forge click hides this panel and opens
 * the Forge popup; that popup's answer returns through IsSuccessForge to CurrentInfo.Fun. An
 * upgrade click opens BuyTip, which calls UpgradeWeapon with the chosen currency. Init must run
 * before OnShow, because InitData and the guide checks use the proxies it fetches.
 */
using UnityEngine;
using System.Collections.Generic;
using XUtility;
using XDB;
using XMVC;

/// <summary>
/// Detail popup for one weapon: forge via the Forge popup or upgrade with gems or coins, showing
/// the damage bonus.
/// </summary>
public class WeaponIofo : UIBase 
{
    [SerializeField]
    private GameObject exitUI;
    [SerializeField]
    private UILabel skillName;
    [SerializeField]
    private UILabel skillRemark;
    [SerializeField]
    private UISprite skillIcon;
    [SerializeField]
    private UIImageButton forge;
    [SerializeField]
    private UIImageButton upgrade;

    [SerializeField]
    private UILabel textBuff;

    [SerializeField]
    private UIPanel thisPanel;
    [SerializeField]
    private GameObject guideRemark;

    //武器的等级
    int[] buffLevel = new int[6];

    Dictionary<int, UILabel> dictBuff = new Dictionary<int, UILabel>();
    Dictionary<int, UIImageButton> dictUpgrade = new Dictionary<int, UIImageButton>();
    /// <summary>
    /// Set in OnShow, then read by InitData, SetDes, UpgradeWeapon, IsSuccessForge and the click
    /// handler.
    /// </summary>
    CurrentInfo currentInfo;

    //玩家基础数据
    PlayerInfoVO playVO;
    SceneProxy sceneProxy;

    protected override void Init()
    {
        base.Init();

        // These are assignments, so each one replaces any handler already set on the listener.
        UIEventListener.Get(exitUI).onClick = OnClick;
        UIEventListener.Get(forge.gameObject).onClick = OnClick;
        UIEventListener.Get(upgrade.gameObject).onClick = OnClick;

        if(null==sceneProxy)
        {
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        }
        if(null== playVO)
        {
            PlayerInfoProxy proxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            if (null != proxy)
            {
                playVO = proxy.PlayerInfo;
            }
        }

        dictBuff.Clear();
        dictUpgrade.Clear();
        // All six keys map to the same label and button; the dictionaries only allow indexing by
        // weapon id.
        for (int i = 0; i < 6; i++)
        {
            dictBuff.Add(i, textBuff);
            dictUpgrade.Add(i, upgrade);
        }
        // Hides the popup after setup until the UI manager shows it.
        Close();
    }

    protected override void OnShow()
    {
        base.OnShow();

        // The show parameter must be a CurrentInfo; SetDes dereferences it even when it is null.
        currentInfo = (CurrentInfo)param;
        InitData();
        // A pending guide step 3 takes priority over the step 4 checks below.
        if (XMVC.GuideVo.IsGuide[3] == 0)
        {
            if(sceneProxy.CurrentProgressMap2==4) UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo { HandLocalpos = new Vector3(-112, -205, 0), ReceiveObj = forge.gameObject });
           
        }
        else if(!upgrade.isEnabled)
        {
            XMVC.GuideVo.IsGuide[4] = 1;
            XMVC.GuideVo.Save();
            UIManager.Instance.CloseUI<UIGuide>();
        }
        else if (XMVC.GuideVo.IsGuide[4] == 0&&sceneProxy.CurrentProgressMap2==4)
        {
            XUtility.Helper.SetActive(guideRemark.gameObject, true);
            
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo { HandLocalpos = new Vector3(192, -205, 0), ReceiveObj = upgrade.gameObject });   
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Close();
            UIMask.Instance.ResetSecondMask();
        }
    }

    void InitData()
    {
        string iconName = string.Empty;
        int index = 0;
        Icon icon = null;
        // Read on every show, so a weapon forged since start-up shows its bonus.
        for (int i = 0; i < 6;i++)
        {
            if(playVO.Weapons.ContainsKey(i))
            {
                // For example, level 4 gives 40.
                buffLevel[i] = playVO.Weapons[i].Level*10;
            }
        }
        if (null != currentInfo)
        {
            // Weapon 0 can never be forged, only upgraded.
            if(currentInfo.ID==0)
            {
                forge.isEnabled = false;
                upgrade.isEnabled = true;
            }
            else
            {
                // IsUpgrade is true for an owned weapon, so exactly one of forge or upgrade is
                // enabled.
                forge.isEnabled = !currentInfo.IsUpgrade;
                upgrade.isEnabled = currentInfo.IsUpgrade;
            }
            
            icon = XDB.DBFacade.Instance.IconDB.Get(XDB.DBFacade.Instance.WeaponDB.Get(currentInfo.ID).Icon);
            if (icon != null)
            {
                iconName = icon.IconPath;
                if (iconName != string.Empty)
                {
                    // Keeps the text after the first slash, e.g. "atlas/gun02" gives "gun02". If
                    // there is no slash, IndexOf is -1 and the whole path is kept.
                    index = iconName.IndexOf("/");
                    iconName = iconName.Substring(index = index+ 1);
                }
            }
            if (skillName != null)
            {
                skillName.text =XDB.DBFacade.Instance.WeaponDB.Get(currentInfo.ID).Name;
            }
            if (skillRemark != null)
            {
                skillRemark.text = XDB.DBFacade.Instance.WeaponDB.Get(currentInfo.ID).Remark;
            }
            if (skillIcon != null)
            {
                skillIcon.spriteName = iconName;
            }
        } 
        SetDes();
    }

    /// <summary>
    /// BuyTip calls this: true pays with gems, false with coins.
    /// </summary>
    void UpgradeWeapon(bool gem)
    {
        if(gem)
        {
            XApplication.GetInstance().SendNotification("CommandUpgradWeapon", new ConsumeVO { ID = currentInfo.ID ,Money=MoneyType.E_Gem});
        }
        else
        {
            XApplication.GetInstance().SendNotification("CommandUpgradWeapon", new ConsumeVO { ID = currentInfo.ID, Money = MoneyType.E_Coin });
        }
       
        // Raised locally right after sending, before the command result is known.
        buffLevel[currentInfo.ID] += 10;
        SetDes();
    }
    void SetDes()
    {
        // The label shows this prefix, then the bonus and a percent sign, e.g. 30 gives the prefix
        // followed by "30%".
        string des = "武器伤害提升";
        ///更新武器攻击力提升buff
        if (buffLevel[currentInfo.ID] > 0)
        {
            dictBuff[currentInfo.ID].text = des +buffLevel[currentInfo.ID]+"%";
        }
        // The label stays hidden while the bonus is 0.
        XUtility.Helper.SetActiveSelf(dictBuff[currentInfo.ID].gameObject, buffLevel[currentInfo.ID] > 0);
        //升级按钮的可用状态
        if (buffLevel[currentInfo.ID] >=70)
        {
            dictUpgrade[currentInfo.ID].isEnabled = false;
        }
    }



    /// <summary>
    /// The Forge popup calls this. The result passes unchanged to Fun, which the Weapon screen sets
    /// to its ForgeWeapon.
    /// </summary>
    void IsSuccessForge(bool result)
    {
        if(result)//已经锻造完了
        {
            currentInfo.Fun(true);
        }
        else//不能锻造
        {
            currentInfo.Fun(false);
        }
        // Restores the panel hidden when the Forge popup opened.
        thisPanel.alpha = 1;
    }

    void OnClick(GameObject  go)
    {
        if(go==exitUI)
        {
            Close();
            UIMask.Instance.ResetSecondMask();
        }
        else if(go==forge.gameObject)
        {
            // Near-zero alpha hides the panel while keeping it active beneath the Forge popup.
            thisPanel.alpha = 0.000001f;
            // The guide hand is closed only while step 3 is pending at map progress 4.
            if (XMVC.GuideVo.IsGuide[3] == 0 && sceneProxy.CurrentProgressMap2 == 4)
            {
                UIManager.Instance.CloseUI<UIGuide>();
            }
            // IsForge carries CanMake, which the Weapon screen sets only when all six fragments
            // are in the bag.
            UIManager.Instance.MutexSecondUI<Forge>(new Forge.ForgeWeapon { Fun =IsSuccessForge,ID = currentInfo.ID, IsForge=currentInfo.CanMake});
           
        }
        else if(go==upgrade.gameObject)
        {
         
            if (currentInfo != null)
            {
                if (XMVC.GuideVo.IsGuide[4] == 0 && sceneProxy.CurrentProgressMap2 == 4)
                {
                    XUtility.Helper.SetActive(guideRemark.gameObject, false);
                    UIManager.Instance.CloseUI<UIGuide>();
                }
                // If the weapon is not owned, BuyTip opens without a level; otherwise it gets the
                // weapon's current level.
                if (!playVO.Weapons.ContainsKey(currentInfo.ID))
                {
                    UIManager.Instance.MutexSecondUI<BuyTip>(new BuyTip.GemOrCoin { Fun = UpgradeWeapon, By = "WeaponInfo" });
                }
                else
                {
                    UIManager.Instance.MutexSecondUI<BuyTip>(new BuyTip.GemOrCoin { Fun = UpgradeWeapon, By = "WeaponInfo" ,Level=playVO.Weapons[currentInfo.ID].Level});
                }
               
            }
        }
    }

    /// <summary>
    /// ID indexes buffLevel, so it must be 0 to 5. IsUpgrade sets the button states, CanMake goes
    /// to the Forge popup, and By is not read in this class.
    /// </summary>
    public class CurrentInfo
    {
        public CustomerAction<bool> Fun;
        public string By;
        public int ID;
        public bool IsUpgrade;
        public bool CanMake;
    }
}
