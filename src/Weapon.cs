/*
 * Runs a panel of six weapons and five passive gun skills: rows are filled from the XDB tables and
 * the player's data, and forge, equip and skill-upgrade requests go out as XApplication
 * notifications. A click stores the chosen index in currentWeapon or currentGun and opens a dialog
 * whose callback sends the command. The result comes back through RefreshMediator, which plays the
 * success effect and redraws the row. Init must run first, since it fills playerVO, gunLevel and
 * dictWeaponFrag for the refresh methods, and OnShow fetches sceneProxy before its guide checks
 * read it.
 */
using UnityEngine;
using System.Collections;
using XMVC;
using System.Collections.Generic;
using XDB;

public class Weapon : UIBase ,IXMediator
{
    [SerializeField]
    private UISprite[] skillIcon;
    [SerializeField]
    private UILabel[] skillName;
    [SerializeField]
    private UILabel[] skillLevel;
    [SerializeField]
    private UILabel[] skillRemark;
    [SerializeField]
    private UIImageButton[] upgrade;
    [SerializeField]
    private UIImageButton[] forge;
    [SerializeField]
    private TweenPosition tpPanel;
    [SerializeField]
    private GameObject pullDown;
    [SerializeField]
    private UIPanel skillPanel;
    [SerializeField]
    private UISprite[] weaponIcon;
    [SerializeField]
    private UISprite[] weaponState;
  
    [SerializeField]
    private GameObject[] weaponItem;

    [SerializeField]
    private UIDraggablePanel draggablePanel;
    [SerializeField]
    private GameObject SuccesEffect;
    [SerializeField]
    private GameObject closeUI;
    [SerializeField]
    private GameObject guideRemark;
   
    //武器碎片组
    Dictionary<int, int[]> dictWeaponFrag = new Dictionary<int, int[]>();

    /// <summary>
    /// Sprite names by index as RefreshWeaponState and EquipOrNot use them: 0 can be forged, 1
    /// equipped, 2 owned but not equipped, 3 fragments missing.
    /// </summary>
    string[] stateSprites = new string[]{ "Icon_kehecheng", "Icon_yizhuangbei", "Icon_weizhuangbei", "Icon_weihecheng" };
    /// <summary>
    /// Per-weapon flags rewritten by RefreshWeaponState: isEquipWeapon and isUpgradeWeapon mark
    /// weapons the player owns, isForgeWeapon marks unowned ones whose six fragments are all in the
    /// bag.
    /// </summary>
    bool[] isForgeWeapon = new bool[6];
    bool[] isEquipWeapon = new bool[] { true, false, false, false, false, false};
    bool[] isUpgradeWeapon = new bool[] { true, false, false, false, false, false};
    /// <summary>
    /// Indices picked by the last click and read later by the dialog callbacks and by
    /// RefreshMediator.
    /// </summary>
    int currentWeapon = -1;
    int currentGun = -1;

    //技能大厅Vec
    Vector3 dragMoveOffset = new Vector3(0f, 102f, 0f);

    PlayerInfoVO playerVO;
    SceneProxy sceneProxy;
    /// <summary>
    /// Skill level per gun slot, indexed by passive skill ID; 0 means the skill is not learned yet.
    /// </summary>
    int[] gunLevel = new int[5];
    int doCount = 0;
    static Dictionary<string, int> bd;
    protected override void Init()
    {

        base.Init();

        // Cleared first because InitWeapon fills it with Add, which throws on a key already
        // present.
        dictWeaponFrag.Clear();
        UIEventListener.Get(pullDown).RegisterClick(OnClick);
        UIEventListener.Get(closeUI).RegisterClick(OnClick);
        // Six forge and weapon buttons get handlers but only five upgrade buttons, one per gun
        // row.
        for (int i = 0; i < 6; i++)
        {
            if (i < 5)
            {
                UIEventListener.Get(upgrade[i].gameObject).RegisterClick(OnClick);
            }
            UIEventListener.Get(forge[i].gameObject).RegisterClick(OnClick);
            UIEventListener.Get(weaponItem[i]).RegisterClick(OnClick);
        }

        if (null == playerVO)
        {
            PlayerInfoProxy proxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;

            if (null != proxy)
            {
                playerVO = proxy.PlayerInfo;
            }
        }
        // Each skill's ID has to lie in 0 to 4 to index gunLevel.
        foreach(ItemVO skill in playerVO.PassiveSills.Values)
        {
            gunLevel[skill.ID] = skill.Level;
        }
        // Registered before the rows are built so command results reach RefreshMediator; Close at
        // the end leaves the panel hidden until it is shown.
        XApplication.GetInstance().RegisterMediator(this, "EventCommandResult");
        // InitGun reads gunLevel, so it has to follow the loop above.
        InitGun();
        InitWeapon();
        Close();
    }

    protected override void OnShow()
    {
        base.OnShow();

        forge[4].isEnabled = false;
        forge[5].isEnabled = false;
        XUtility.Helper.SetActive(SuccesEffect, false);
        // An empty key matches no case, so this call changes nothing in the switch shown.
        RefreshMediator(string.Empty, null);
        // Fetches sceneProxy, which the guide checks below read.
        InitData();

        //tweenposition 组件面板的的出场动画
        tpPanel.position = tpPanel.from + new Vector3(0, 200, 0);
        tpPanel.enabled = false;
        StartCoroutine(playAnimation());
        // A disabled first upgrade button marks guide step 5 as done, saves it and closes any
        // guide.
        if (!upgrade[0].isEnabled)
        {
            XMVC.GuideVo.IsGuide[5] = 1;
            XMVC.GuideVo.Save();
            UIManager.Instance.CloseUI<UIGuide>();
        }
        // Steps 3, 4 and 5 are checked in order, so only the first unfinished one can show a hand
        // pointer, and only at the matching CurrentProgressMap2 value.
        if (XMVC.GuideVo.IsGuide[3] == 0)
        {
            if (sceneProxy.CurrentProgressMap2 == 4) UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo { HandLocalpos = new Vector3(-160, -263, 0), ReceiveObj = forge[1].gameObject });
        }
        else if (XMVC.GuideVo.IsGuide[4] == 0)
        {
            if (sceneProxy.CurrentProgressMap2 == 4) UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo { HandLocalpos = new Vector3(-285, -263, 0), ReceiveObj = forge[0].gameObject });
        }
        else if(XMVC.GuideVo.IsGuide[5]==0&&sceneProxy.CurrentProgressMap2 == 5)
        {
            XUtility.Helper.SetActiveSelf(guideRemark.gameObject, true);
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo { HandLocalpos = new Vector3(325, 102, 0), ReceiveObj = upgrade[0].gameObject });
        }
    }

    void Update()
    {
        // Escape does the same as the close button.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            UIMask.Instance.ResetFirstMask(true);
            Close();
        }
    }

    protected override void OnClose()
    {
        XUtility.Helper.SetActiveSelf(guideRemark.gameObject, false);

        base.OnClose();
    }

    IEnumerator playAnimation()
    {
        // Enables and resets the tween one frame after OnShow has placed the panel above its
        // origin.
        yield return null;
        tpPanel.enabled = true;
        tpPanel.Reset();
    }

    public void RefreshMediator(string key, object param)
    {
        // Results that arrive while the panel is hidden are ignored.
        if (IsShowing)
        {
            switch(key)
            {
                case "EventCommandResult":
                    CommandResultVo result = (CommandResultVo)param;
                    if(result.Result==CommandResoultCode.Success)
                    {
                        if (result.CommandName == "CommandUpgradWeapon")//铸造成功
                        {
                            // Relies on currentWeapon set by the last click; it is -1 if
                            // nothing was picked and indexing throws.
                            SuccesEffect.transform.position = weaponItem[currentWeapon].transform.position;
                            
                            // Turning the effect off and then on restarts it even if it is still
                            // active from an earlier success.
                            XUtility.Helper.SetActive(SuccesEffect,false);
                            XUtility.Helper.SetActive(SuccesEffect,true);
                            RefreshWeaponState();
                        }

                        if (result.CommandName == "CommandUpgradePassiveSkill")//技能升级成功
                        {
                            SuccesEffect.transform.position = skillIcon[currentGun].transform.position;
                            
                            XUtility.Helper.SetActive(SuccesEffect, false);
                            XUtility.Helper.SetActive(SuccesEffect, true);
                            // The level is raised locally rather than read again from playerVO,
                            // then only this row is redrawn.
                            gunLevel[currentGun]++;
                            RefreshGunState();
                        }
                    }
                    else if(result.Result==CommandResoultCode.NotGemNumber)
                    {
                        // Failures for lack of gems or coins open a tip dialog tagged with that
                        // currency.
                        UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel { By = "Gem" });
                    }
                    else if(result.Result==CommandResoultCode.NotCoinNumber)
                    {
                        UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel { By = "Coin" });
                    }
                    break;
            }
        }
    }
    void InitData()
    {
       if(null==sceneProxy)
        {
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        }
    }

    void InitWeapon()
    {
        string iconName = string.Empty;
        XDB.Weapon weapon = null;
        Icon icon = null;
        int slashIndex=-1;
        for (int i = 0; i < 6; i++)
        {
            // The loop ends at the first missing weapon id, and the return also skips
            // RefreshWeaponState.
            weapon = XDB.DBFacade.Instance.WeaponDB.Get(i);
            if (weapon== null)
            {
                return;
            }
            icon = XDB.DBFacade.Instance.IconDB.Get(weapon.Icon);
            if (icon!= null)
            {
                iconName = icon.IconPath;
                if (iconName != string.Empty)
                {
                    // Keeps the text after the first slash, so "a/b" gives "b"; with no slash
                    // IndexOf gives -1, the start becomes 0 and the whole path is kept.
                    slashIndex = iconName.IndexOf("/");
                    iconName = iconName.Substring(slashIndex = slashIndex + 1);
                    weaponIcon[i].spriteName = iconName;
                }
                // Fragment ids are stored only for weapons with an icon entry; RefreshWeaponState
                // later reads six of them for each weapon the player does not own.
                dictWeaponFrag.Add(i,XDB.DBFacade.Instance.WeaponDB.Get(i).WeaponFragIds);
            }
        }
        RefreshWeaponState();
    }

    void InitGun()
    {

        for (int i = 0; i < 5; i++)
        {
            Gun gun = XDB.DBFacade.Instance.GunDB.Get(i);
            if (gun != null)
            {
                skillName[i].text = gun.Name;
                // Level 0 means unlearned but shows as Lv1 with the first skill's remark; level n
                // reads SkillIds[n-1], so level 2 reads SkillIds[1].
                skillLevel[i].text = "Lv" + (gunLevel[i] == 0 ? 1 : gunLevel[i]);
                skillRemark[i].text = XDB.DBFacade.Instance.SkillDB.Get(gun.SkillIds[gunLevel[i] == 0 ? 0 : gunLevel[i] - 1]).Remark;
                // The icon always comes from the first skill, whatever the level.
                Icon icon = XDB.DBFacade.Instance.IconDB.Get(XDB.DBFacade.Instance.SkillDB.Get(gun.SkillIds[0]).Icon);
                if (icon != null)
                {
                    string iconName = icon.IconPath;
                    if (iconName != string.Empty)
                    {
                        int slashIndex = iconName.IndexOf("/");
                        iconName = iconName.Substring(slashIndex = slashIndex + 1);
                        skillIcon[i].spriteName = iconName;
                    }
                }

                if (gunLevel[i] >= 1)
                {
                    upgrade[i].normalSprite = "But_shengji_normal";
                    upgrade[i].hoverSprite = "But_shengji_normal";
                    upgrade[i].pressedSprite = "But_shengji_pressed";
                    upgrade[i].disabledSprite = "But_quqianghua_disable";
                    upgrade[i].UpdateImage();

                    // Off once the level reaches the end of SkillIds or the next id is -1; with 3
                    // ids and level 3 the || stops before SkillIds[3] is read.
                    upgrade[i].isEnabled = !(gun.SkillIds.Length == gunLevel[i]||gun.SkillIds[gunLevel[i]]==-1);
                }
                else
                {
                    // Unlearned skills get the study sprites, and their isEnabled is left as it
                    // was.
                    upgrade[i].normalSprite = "But_study_normal";
                    upgrade[i].hoverSprite = "But_study_normal";
                    upgrade[i].pressedSprite = "But_study_normal";
                    upgrade[i].disabledSprite = string.Empty;
                    upgrade[i].UpdateImage();
                }
            }

        }
    }

    /// <summary>
    /// Redraws only the row at currentGun, always with level-up sprites, since a learned skill
    /// never returns to the study look.
    /// </summary>
    void RefreshGunState()
    {
        Gun gun = DBFacade.Instance.GunDB.Get(currentGun);
        if(null!=skillRemark)
        {
            // Same level-to-skill mapping as InitGun.
            skillRemark[currentGun].text = DBFacade.Instance.SkillDB.Get(gun.SkillIds[gunLevel[currentGun]==0?0:gunLevel[currentGun]-1]).Remark;
        }
        if(null!=skillLevel)
        {
            // Shows the raw level; both callers reach this only with a level of at least 1.
            skillLevel[currentGun].text = "Lv" + gunLevel[currentGun];
        }
        upgrade[currentGun].normalSprite = "But_shengji_normal";
        upgrade[currentGun].hoverSprite = "But_shengji_normal";
        upgrade[currentGun].pressedSprite = "But_shengji_pressed";
        upgrade[currentGun].disabledSprite = "But_quqianghua_disable";
        upgrade[currentGun].UpdateImage();
        // Same rule as InitGun, written with && so the index stays in range.
        upgrade[currentGun].isEnabled = gun.SkillIds.Length > gunLevel[currentGun] && (gun.SkillIds[gunLevel[currentGun]] != -1);
       
    }

    //刷新武器合成状态
    void RefreshWeaponState()
    {
       
       
        // Declared outside the inner loop so its final value shows whether the loop finished: it
        // is 6 only when no fragment was missing.
        int j = 0;
        for (int i = 0; i < 6; i++)
        {
           // Gray is set again below only while a fragment is missing.
           weaponIcon[i].color = Color.white;
           // Owned weapons show as equipped or not equipped and are flagged as equippable and
           // upgradable.
           if(playerVO.Weapons.ContainsKey(i))
            {

                if (playerVO.EquipWeapon == i)
                {
                    weaponState[i].spriteName = stateSprites[1];
                }
                else
                {
                    weaponState[i].spriteName = stateSprites[2];
                }
                isUpgradeWeapon[i] = true;
                isEquipWeapon[i] = true;
            }
           else
           {
                
               isUpgradeWeapon[i] = false; 
               isEquipWeapon[i] = false;
               
               // Checks six fragment ids per weapon; the first one absent from the bag grays the
               // icon and marks the weapon as not forgeable.
               for (j = 0; j < 6; j++)
               {
                    if (!playerVO.Bags.ContainsKey(dictWeaponFrag[i][j]))
                    {
                        weaponIcon[i].color = Color.gray;
                        weaponState[i].spriteName = stateSprites[3];
                        isForgeWeapon[i] = false;
                        break;
                    }
                }
                if (j == 6) {
                    weaponState[i].spriteName = stateSprites[0];
                    isForgeWeapon[i] = true;
                }
           }
        }
    }
    void EquipOrNot(bool ok)
    {
        if(ok) //1.装备武器
        {
            // Sends the equip command, then sets sprites locally: the chosen weapon shows equipped
            // and every other owned weapon shows not equipped.
            XApplication.GetInstance().SendNotification("CommandEquipWeapon",currentWeapon);
            weaponState[currentWeapon].spriteName = stateSprites[1];
            for (int i = 0; i < 6; i++)
            {
                if(i!=currentWeapon&&isEquipWeapon[i])
                {
                    weaponState[i].spriteName = stateSprites[2];
                }
            }
        }          
    }

    //3.技能升级
    void GemOrCoin(bool gem)
    {
        if(gem)
        {
            XApplication.GetInstance().SendNotification("CommandUpgradePassiveSkill", new ConsumeVO { ID = currentGun, Money = MoneyType.E_Gem });
        }
        else
        {
            XApplication.GetInstance().SendNotification("CommandUpgradePassiveSkill", new ConsumeVO { ID = currentGun, Money = MoneyType.E_Coin });
        }
        // The result has already arrived here and a success has redrawn the row; a skill still
        // unlearned keeps its study look.
        if (gunLevel[currentGun] != 0)
        {
            RefreshGunState();
        }
    }
    //2.铸造武器
    void ForgeWeapon(bool yes)
    {
        if (yes)
        {
            // Marks the weapon owned before sending CommandMakeWeapon; RefreshWeaponState then
            // recomputes all six rows from playerVO.
            isEquipWeapon[currentWeapon] = true;
            isUpgradeWeapon[currentWeapon] = true;
            weaponState[currentWeapon].spriteName = stateSprites[0];
            XApplication.GetInstance().SendNotification("CommandMakeWeapon", currentWeapon);
            RefreshWeaponState();
        }
    }
    void OnClick(GameObject go)
    {
        if (go == pullDown)
        {
            Vector3 panelPosition = draggablePanel.transform.localPosition;
            // Each click scrolls the list up by 102 units while its local y is at most 220.
            if (panelPosition.y <= 220)
            {
                draggablePanel.MoveRelative(dragMoveOffset);
            }
        }
        else if (go == closeUI)
        {
            UIMask.Instance.ResetFirstMask(true);
            Close();
        }
        // Runs after the pull-down and close checks as well, since those branches do not return;
        // only the loop's own matches act.
        for (int i = 0; i < 6; i++)
        {
            // Only owned weapons open the equip dialog.
            if (go == weaponItem[i] && isEquipWeapon[i])
            {
                currentWeapon = i;
                UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo { Fun = EquipOrNot, By = "EquipWeapon" });
            }
            // Forge and upgrade buttons are checked only for indices 0 to 4.
            if (i < 5)
            {
                if (go == forge[i].gameObject)
                {
                    currentWeapon = i;
                    // Recomputes the flags before they are passed to the dialog.
                    RefreshWeaponState();
                    UIManager.Instance.MutexSecondUI<WeaponIofo>(new WeaponIofo.CurrentInfo {Fun = ForgeWeapon,ID=i,IsUpgrade=isUpgradeWeapon[i],CanMake=isForgeWeapon[i]});
                    
                }
                if (go == upgrade[i].gameObject)
                {      
                    currentGun = i;
                    // An unlearned skill opens the buy tip without a level; a learned one passes
                    // its current level.
                    if(!playerVO.PassiveSills.ContainsKey(currentGun))
                    {
                        UIManager.Instance.MutexSecondUI<BuyTip>(new BuyTip.GemOrCoin { Fun = GemOrCoin,By = "UpgradeGun"});
                    }
                    else
                    {
                        UIManager.Instance.MutexSecondUI<BuyTip>(new BuyTip.GemOrCoin { Fun = GemOrCoin, By = "UpgradeGun",Level=playerVO.PassiveSills[currentGun].Level });
                    }
                   
                }
            }
        }
    }
}
