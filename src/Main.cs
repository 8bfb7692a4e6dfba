/*
 * Drives the game's main menu screen: it wires its buttons and press areas, shows coin and gem
 * counts and the red and blue soul progress sliders, and lets the player switch one grid of slots
 * between heroes and pets, with lock marks on anything not owned. Init registers the click and
 * press handlers and the mediator notifications, then closes the panel. OnShow calls
 * RefreshMediator with MT_All first, because that call lazily caches the scene and player proxies,
 * the player data and the two upgrade rows that InitData, Update-driven sliders and OnPress later
 * read. The roleState field is the shared switch: SetRole and SetPet set it, and RefreshLock and
 * the slot clicks in OnClick read it to pick hero or pet data.
 */
using UnityEngine;
using System;
using PureMVC.Interfaces;
using XModule.Log4Unity;
using XMVC;
using XDB;
using XGame;
using XUtility;

public class Main : UIBase,IXMediator
{
/// <summary>
/// Says which group the shared slot grid currently shows; SetRole and SetPet write it, RefreshLock
/// and the slot branch of OnClick read it.
/// </summary>
enum RoleState
{
	RS_Hero,
	RS_Pet,	
}

    /// <summary>
    /// Number of hero rows that come before the pet rows in RoleInitDB, and the amount pet ids and
    /// pet rows are shifted by in SetPet, RefreshLock and OnClick.
    /// </summary>
    private const int heroNum = 5;
	
	#region Member
	[SerializeField]
    GameObject ranking;
    [SerializeField]
    GameObject share;
    [SerializeField]
    GameObject help;
    [SerializeField]
    GameObject set;
    [SerializeField]
    GameObject skill;
    [SerializeField]
    GameObject weapon;
    [SerializeField]
    GameObject rune;
    [SerializeField]
    GameObject addSoul;
    [SerializeField]
    GameObject addCoin;
    [SerializeField]
    GameObject addGem;
    [SerializeField]
    UIImageButton leftMove;
    [SerializeField]
    UIImageButton rightMove;
    [SerializeField]
    UIDraggablePanel uiDragablePanel;
    [SerializeField]
    UILabel coinNum;
    [SerializeField]
    UILabel gemNum;
    [SerializeField]
    GameObject coin;
    [SerializeField]
    GameObject gem;
    /// <summary>
    /// Clickable slots of the hero/pet grid; Init and OnClick index entries 0 to 5, so the array
    /// needs at least six.
    /// </summary>
    [SerializeField]
    GameObject[] itemPlayer;
    /// <summary>
    /// Slot portraits, indexed by RoleInitDB row for heroes and by row minus heroNum for pets.
    /// </summary>
    [SerializeField]
    UITexture[] itemPlayerIcon;	
    [SerializeField]
    UISlider redSoul;
    [SerializeField]
    UISlider blueSoul;
    [SerializeField]
    UITexture heroHead;
    [SerializeField]
    GameObject redSoulEffect;
    [SerializeField]
    GameObject blueSoulEffect;
    /// <summary>
    /// Tooltip labels read by OnPress: entry 0 holds current souls, 1 the souls needed, 2 the level
    /// as "n/8", and 3 the Hp or Mp value.
    /// </summary>
    [SerializeField]
    UILabel[] tipRed;
    [SerializeField]
    UILabel[] tipBlue;
    [SerializeField]
    UIPanel tipPanel;
    [SerializeField]
    UISprite heroBox;	
	[SerializeField]AudioPlay AudioBack;	
	
	/// <summary>
	/// One mark per slot, indexed by hero id or by pet id minus heroNum; RefreshLock hides the
	/// marks of owned entries.
	/// </summary>
	[SerializeField]
	UISprite[] lockmark;		
	
	[SerializeField]
	UIImageButton btnRole;	
	[SerializeField]
	UIImageButton btnPet;		
	[SerializeField]
	UIImageButton btnShop;	
    [SerializeField]
    GameObject giftbag;		
    [SerializeField]
    AudioClip successAudio;	
	
    /// <summary>
    /// Update polls these two flags and clears each one once the panel reaches its stop range.
    /// </summary>
    bool isLeftMove = false;
    bool isRightMove = false;
    /// <summary>
    /// Per-frame step for the eased slide; it grows by 0.05 each frame and is set back to zero when
    /// the slide ends.
    /// </summary>
    Vector3 dragMoveOffset = new Vector3(0, 0, 0);
    /// <summary>
    /// Reused position vectors for the soul effects; only their x is ever changed.
    /// </summary>
    Vector3 blueEffectPos= new Vector3(0, 0, 0);
    Vector3 redEffectPos = new Vector3(0, 0, 0);
    /// <summary>
    /// Fixed 100-unit steps used by the left and right move buttons in OnClick.
    /// </summary>
    Vector3 dragRightOffset = new Vector3(100, 0, 0);
    Vector3 dragLeftOffset = new Vector3(-100, 0, 0);

    XMVC.PlayerInfoVO playVO;
    XMVC.PlayerInfoProxy playerInfo;
    /// <summary>
    /// Index 0 feeds the red (Hp) slider and tooltip, index 1 the blue (Mp) one; both rows are
    /// loaded once in RefreshMediator.
    /// </summary>
    XDB.PropertyUpgrade[] propertyUpgrades;
    MoneyType moneyType;
	XMVC.SceneProxy sceneProxy;
	
	RoleState roleState;
	


    float connectNetTick;
    #endregion
	
#region 方法
    /// <summary>
    /// Registers every click and press handler and the notification keys handled in
    /// RefreshMediator, then closes the panel so it stays hidden until shown.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        UIEventListener.Get(ranking).RegisterClick(OnClick);
        UIEventListener.Get(share).RegisterClick(OnClick);
        UIEventListener.Get(giftbag).RegisterClick(OnClick);
        UIEventListener.Get(help).RegisterClick(OnClick);
        UIEventListener.Get(set).RegisterClick(OnClick);
        UIEventListener.Get(skill).RegisterClick(OnClick);
        UIEventListener.Get(weapon).RegisterClick(OnClick);
        UIEventListener.Get(rune).RegisterClick(OnClick);
        UIEventListener.Get(addSoul).RegisterClick(OnClick);
        UIEventListener.Get(addCoin).RegisterClick(OnClick);
        UIEventListener.Get(addGem).RegisterClick(OnClick);
        UIEventListener.Get(leftMove.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(rightMove.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(coin).RegisterClick(OnClick);
        UIEventListener.Get(gem).RegisterClick(OnClick);
        UIEventListener.Get(heroBox.gameObject).RegisterPress(OnPress);
        UIEventListener.Get(redSoul.gameObject).RegisterPress(OnPress);
        UIEventListener.Get(blueSoul.gameObject).RegisterPress(OnPress);

        // Hooks exactly six slot buttons; an itemPlayer array shorter than six throws here.
        for (int i = 0; i < 6; i++)
        {
            UIEventListener.Get(itemPlayer[i]).RegisterClick(OnClick);
        }
		
		UIEventListener.Get(btnRole.gameObject).RegisterClick(OnClick);
		UIEventListener.Get(btnPet.gameObject).RegisterClick(OnClick);
		UIEventListener.Get(btnShop.gameObject).RegisterClick(OnClick);

        // Each key registered here matches a case in RefreshMediator; the sound key instead goes
        // through the global router to HandleGlobalEvent.
        XApplication.GetInstance().RegisterMediator(this, "EventPlayerMoneyChange");
        XApplication.GetInstance().RegisterMediator(this, "EventPlayerChangeMode");
        XApplication.GetInstance().RegisterMediator(this, "EventPlayerChangePet");
        GlobalMessageRouter.Instance.Subscribe("UIEventName_SetSound", HandleGlobalEvent);
        XApplication.GetInstance().RegisterMediator(this, "EventChangePlayerResult");
        XApplication.GetInstance().RegisterMediator(this, "EventBuyPlayerResult");
        XApplication.GetInstance().RegisterMediator(this, "EventChangePetResult");
        XApplication.GetInstance().RegisterMediator(this, "EventBuyPetResult");
        Close();
    }
    /// <summary>
    /// For the sound key, para must be a bool; the unboxing cast throws on any other type, and
    /// nothing happens when no AudioBack is assigned.
    /// </summary>
    void HandleGlobalEvent(string key, object para)
    {
        switch (key)
        {
            case "UIEventName_SetSound":
                if (AudioBack != null)
                {
                    if ((bool)para)
                    {
                        AudioBack.Play();
                    }
                    else
                    {
                        AudioBack.Stop();
                    }
                }
                break;
        }
    }
    /// <summary>
    /// The MT_All refresh must come before InitData, since it is where playerInfo, playVO,
    /// sceneProxy and propertyUpgrades get filled on the first show.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        RefreshMediator("EventPlayerMoneyChange",MoneyType.MT_All);
        InitData();
        
        //升级引导 1--10
        if (GuideVo.IsGuide[1] == 0 && sceneProxy.CurrentProgressMap2 == 2)
        {
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
            {
                HandLocalpos = new Vector3(462, -295, 0),
                ReceiveObj = rune,
            });
        }
        // Each guide needs its own guide flag still at 0 and its own CurrentProgressMap2 value, so
        // at most one of these tests can hold on a given show; the two weapon guides differ only
        // in flag index and progress value.
        if (GuideVo.IsGuide[3] == 0 && sceneProxy.CurrentProgressMap2 == 4)
        {
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
            {
                HandLocalpos = new Vector3(350, -295, 0),
                ReceiveObj = weapon,
            });
        }
        if (GuideVo.IsGuide[5] == 0 && sceneProxy.CurrentProgressMap2 == 5)
        {
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
            {
                HandLocalpos = new Vector3(350, -295, 0),
                ReceiveObj = weapon,
            });
        }
        if (GuideVo.IsGuide[6] == 0 && sceneProxy.CurrentProgressMap2 == 6)
        {
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
            {
                HandLocalpos = new Vector3(240, -295, 0),
                ReceiveObj = skill,
            });
        }
        // The hand is pointed at the second slot, itemPlayer[1].
        if (GuideVo.IsGuide[11] == 0 && sceneProxy.CurrentProgressMap2 == 10)
        {
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
            {
                HandLocalpos = new Vector3(455, 146, 0),
                ReceiveObj = itemPlayer[1],
            });
        }

    }

    /// <summary>
    /// Runs every frame: it eases the slot panel while a move flag is set, and keeps the soul
    /// effects placed at the tips of their sliders.
    /// </summary>
    void Update()
    {
        if (isLeftMove)
        {
            // The step grows each frame, so motion speeds up: frame one moves -0.05, frame two
            // -0.10, making -0.15 after two frames.
            dragMoveOffset.x -= 0.05f;
            uiDragablePanel.MoveRelative(dragMoveOffset);
            // The left slide ends once the panel's x lands between -100 and 0 inclusive, at which
            // point the panel is reset and the step cleared.
            if (uiDragablePanel.transform.localPosition.x >= -100 && uiDragablePanel.transform.localPosition.x <= 0)
            {
                uiDragablePanel.ResetPosition();
                dragMoveOffset.x=0;
                isLeftMove = false;
            }

         }
        if (isRightMove)
        {
            dragMoveOffset.x += 0.05f;
            uiDragablePanel.MoveRelative(dragMoveOffset);
            // The right slide ends as soon as x is at or below -100.
            if (uiDragablePanel.transform.localPosition.x <= -100)
            {
                uiDragablePanel.ResetPosition();
                dragMoveOffset.x=0;
                isRightMove = false;
            }
        }
        // An empty slider hides its effect; otherwise the effect sits at sliderValue times 208, so
        // a value of 0.5 puts it at x = 104.
        if (redSoul.sliderValue <= 0)
        {
            Helper.SetActive(redSoulEffect, false);
        }
        else
        {
            redEffectPos.x = redSoul.sliderValue * 208;
            redSoulEffect.transform.localPosition = redEffectPos;
			Helper.SetActive(redSoulEffect, true);
        }

        if (blueSoul.sliderValue <= 0)
        {
			Helper.SetActive(blueSoulEffect, false);
        }
        else
        {
            blueEffectPos.x = blueSoul.sliderValue * 208;
            blueSoulEffect.transform.localPosition = blueEffectPos;
			Helper.SetActive(blueSoulEffect, true);
        }
       
    } 
    /// <summary>
    /// Does nothing while the panel is hidden, so notifications that arrive then are dropped and
    /// OnShow's MT_All refresh catches the labels up.
    /// </summary>
    public void RefreshMediator(string key, object param)
    {
        if (IsShowing)
        {

            if (sceneProxy == null)
            {
                sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
            }
            if (playerInfo == null)
            {
                playerInfo = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            }
            // playVO is only taken once a player proxy has been found; later cases dereference it
            // without a check.
            if (playVO == null&&playerInfo!=null)
            {
                playVO = playerInfo.PlayerInfo;
            }
            if (propertyUpgrades == null)
            {
                // Loaded once; a null row makes the matching slider update below skip.
                propertyUpgrades = new PropertyUpgrade[2];
                propertyUpgrades[0] = DBFacade.Instance.PropertyUpgradeDB.Get(0);
                propertyUpgrades[1] = DBFacade.Instance.PropertyUpgradeDB.Get(1);
            }

            Icon icon=null;
            PropertyUpgrade propertyUpgrade=null;
            switch (key)
            {
                // Each flag is tested on its own with a mask, so a value carrying several flags
                // updates each matching widget in one pass.
                case "EventPlayerMoneyChange":
                    // param is a flag set, so one event can refresh several labels; OnShow passes
                    // MT_All to refresh them all.
                    moneyType = (MoneyType)param;
                    if ((moneyType & MoneyType.MT_Coin) == MoneyType.MT_Coin)
                    {
                        if (coinNum != null)
                        {
                            coinNum.text = string.Empty + playVO.Coin;
                        }
                    }
                    if ((moneyType & MoneyType.MT_Gem) == MoneyType.MT_Gem)
                    {
                        if (gemNum != null)
                        {
                            gemNum.text = string.Empty + playVO.Crystal;
                        }
                    }

                    if ((moneyType & MoneyType.MT_RedSoul) == MoneyType.MT_RedSoul)
                    {
                        propertyUpgrade = propertyUpgrades[0];
                        if (propertyUpgrade != null)
                        {
                            // Levels 0 to 7 index NeedSouls, so the slider shows progress toward
                            // the next level: 30 red souls against a need of 120 gives 0.25. From
                            // level 8 up the slider is pinned full.
                            if (playVO.HpLevel < 8)
                            {
                                redSoul.sliderValue = playVO.RedSoul / (float)propertyUpgrade.NeedSouls[playVO.HpLevel];
                            }
                            else
                            {
                                redSoul.sliderValue = 1;
                            }
                        }
                    }
                    if ((moneyType & MoneyType.MT_BlueSoul) == MoneyType.MT_BlueSoul)
                    {
                        propertyUpgrade = propertyUpgrades[1];
                        if (propertyUpgrade != null)
                        {
                            if (playVO.MpLevel < 8)
                            {
                                blueSoul.sliderValue = playVO.BlueSoul / (float)propertyUpgrade.NeedSouls[playVO.MpLevel];
                            }
                            else
                            {
                                blueSoul.sliderValue = 1;
                            }
                        }
                    }
                    break;
                // Reloads the portrait of the current player, using playerInfo.ID as the
                // RoleInitDB row, then redoes the lock marks.
                case "EventPlayerChangeMode":
                    string picName = string.Empty;
                    int index = -1;
                    if (playerInfo != null)
                    {
                        icon =DBFacade.Instance.IconDB.Get(DBFacade.Instance.RoleInitDB.Get(playerInfo.ID).HeadId);
                        if (icon != null)
                        {
                            picName =icon.IconPath;
                            if (picName != string.Empty)
                            {
                                // Keeps everything after the first slash: "Icons/hero1" becomes
                                // "hero1" and is loaded from "HeadImage/hero1". With no slash,
                                // IndexOf gives -1, the index becomes 0, and the whole path is
                                // kept.
                                index = picName.IndexOf("/");
                                picName = picName.Substring(index += 1);
                                heroHead.mainTexture = ResourceWraper.Load<Texture>("HeadImage/" + picName);
                            }
                        }
                    }
					RefreshLock();					
                    break;
                case "EventPlayerChangePet":
					RefreshLock();					
                    break;
                case "EventChangePlayerResult":
                    break;
                case "EventBuyPlayerResult":
                    // param must be a CommandResultVo. NO_MONEY opens the message with GoValue 1,
                    // NO_PRODUCT opens it without, SUCCEED refreshes the lock marks, and any other
                    // code does nothing.
                    CommandResultVo buyPlayerResult = (CommandResultVo)param;
                    if (buyPlayerResult.Result == CommandResoultCode.NO_MONEY)
                    {
                        UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo
                        {
                            By = "BuyHero",
                            GoValue = 1
                        });
                    }
                    else if (buyPlayerResult.Result == CommandResoultCode.NO_PRODUCT)
                    {
                        UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo
                        {
                            By = "BuyHero"
                        });
                    }                    
                    else if (buyPlayerResult.Result == CommandResoultCode.SUCCEED)
                    {
                        RefreshLock();
                    }                    
                    break;
                case "EventChangePetResult":
                    break;
                case "EventBuyPetResult":
                    // Same handling as the hero purchase, but with the "BuyPet" message key.
                    CommandResultVo buyPetResult = (CommandResultVo)param;
                    if (buyPetResult.Result == CommandResoultCode.NO_MONEY)
                    {
                        UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo
                        {
                            By = "BuyPet",
                            GoValue = 1
                        });
                    }
                    else if (buyPetResult.Result == CommandResoultCode.NO_PRODUCT)
                    {
                        UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo
                        {
                            By = "BuyPet"
                        });
                    }                                        
                    else if (buyPetResult.Result == CommandResoultCode.SUCCEED)
                    {
                        RefreshLock();
                    }                    
                    break;                    
            }
        }
    }
	
    /// <summary>
    /// 初始化数据
	/// 英雄变化
	/// 宠物变化
	/// 解锁状态
	///	购买礼包
    /// </summary>
    void InitData()
    {
        Icon icon = null;
        string picName = string.Empty;
        int index = -1;

        //图片
        SetRole();
        // Same slash-trimming portrait load as the EventPlayerChangeMode case in RefreshMediator.
        if (playerInfo != null)
        {
            icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.RoleInitDB.Get(playerInfo.ID).HeadId);
            if (icon != null)
            {
                picName = icon.IconPath;
                if (picName != string.Empty)
                {
                    index = picName.IndexOf("/");
                    picName = picName.Substring(index += 1);
                    heroHead.mainTexture = ResourceWraper.Load<Texture>("HeadImage/" + picName);
                }
            }
        }
		
		//按钮
		RefreshLock();		

		// Marks the role tab as pressed and the pet tab as normal, matching the hero view that
		// SetRole just set up.
		btnRole.normalSprite = "But_juese_pressed";
		btnRole.hoverSprite = "But_juese_pressed";
        btnRole.UpdateImage();
		
		btnPet.normalSprite = "But_chongwu_normal";
		btnPet.hoverSprite = "But_chongwu_normal";
        btnPet.UpdateImage();


        playerInfo.BuyGiftBag = true;
        Helper.SetActive(giftbag, !playerInfo.BuyGiftBag);

        // Pins a maxed slider to full here as well, since RefreshMediator may have run before this
        // state was set.
        if (playVO.HpLevel >= 8)
        {
            redSoul.sliderValue = 1;
        }

        if (playVO.MpLevel >= 8)
        {
            blueSoul.sliderValue = 1;
        }
    }
	
	/// <summary>
	/// 设置角色
	/// </summary>
    void SetRole()
    {
        string picName = string.Empty;
        Icon icon = null;
        int index = -1;
        // Scans every RoleInitDB row, and each hero row fills the slot with the same index, so
        // hero rows must sit within the bounds of itemPlayerIcon.
        for (int i = 0; i < DBFacade.Instance.RoleInitDB.Count; i++)
        {
            if (DBFacade.Instance.RoleInitDB.Get(i).Type == (int)RoleType.Role)
            {
                icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.RoleInitDB.Get(i).HeadId);
                if (icon != null)
                {
                    picName = icon.IconPath;
                    if (picName != string.Empty)
                    {
                        index = picName.IndexOf("/");
                        picName = picName.Substring(index += 1);
                        itemPlayerIcon[i].mainTexture = ResourceWraper.Load<Texture>("HeadImage/" + picName);
						
						Helper.SetActiveSelf(itemPlayerIcon[i].transform.parent.gameObject,true);
                        // Cleared so the next row starts from an empty name.
                        picName = string.Empty;
                    }
                }
            }
        }
		
		// Hides the last slot in the hero view; SetPet only re-enables slots for the pets it
		// finds.
		Helper.SetActiveSelf(itemPlayerIcon[itemPlayerIcon.Length-1].transform.parent.gameObject,false);
		
		roleState=RoleState.RS_Hero;
		
    }
	
	
	/// <summary>
	/// 设置宠物
	/// </summary>
    void SetPet()
    {
        string picName = string.Empty;
        Icon icon = null;
        int index = -1;
        // Same scan as SetRole but for pet rows; slots without a pet row keep whatever state the
        // hero view left them in.
        for (int i = 0; i < DBFacade.Instance.RoleInitDB.Count; i++)
        {
            if (DBFacade.Instance.RoleInitDB.Get(i).Type == (int)RoleType.Pet)
            {
                icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.RoleInitDB.Get(i).HeadId);
                if (icon != null)
                {
                    picName = icon.IconPath;
                    if (picName != string.Empty)
                    {
                        index = picName.IndexOf("/");
                        picName = picName.Substring(index += 1);
                        // Pets sit after the heroes in RoleInitDB, so row i uses slot i - heroNum; a pet
                        // row at index below heroNum would give a negative slot and throw.
                        itemPlayerIcon[i - heroNum].mainTexture = ResourceWraper.Load<Texture>("HeadImage/" + picName);
						Helper.SetActiveSelf(itemPlayerIcon[i - heroNum].transform.parent.gameObject,true);
                        picName = string.Empty;
                    }
                }
            }
        }
		roleState=RoleState.RS_Pet;
    }
    #endregion
	
	/// <summary>
	/// 解锁状态
	/// </summary>
	void RefreshLock()
	{		
		// Starts from everything locked and then unlocks only owned entries, so a mark left over
		// from the other view never stays cleared.
		for(int i=0;i<lockmark.Length;i++)
		{
			Helper.SetActive(lockmark[i].gameObject,true);
		}
		
		int[] roles;
		
		int idOffset=0;
		
		// Picks the owned-id list for the current view; pets also shift their ids by heroNum.
		if(roleState==RoleState.RS_Hero)
		{
			roles=playerInfo.Roles();
		}
		else//roleState==RoleState.RS_Pet
		{
			roles=playerInfo.Pets();
			
			idOffset=heroNum;//宠物	
		}
		
		for(int i=0;i<roles.Length;i++)
		{
			// Pet ids count on from the heroes, so subtracting heroNum maps pet id 5 to lock mark
			// 0 and pet id 7 to mark 2; an id below idOffset or past the lock mark array throws.
			Helper.SetActive(lockmark[roles[i]-idOffset].gameObject,false);
		}
	}

    /// <summary>
    /// Callback handed to the purchase screen from the gift-bag click. On true it sends
    /// CommandBuyByRMB with -3, hides the gift bag and plays the success clip if one is assigned;
    /// on false it does nothing.
    /// </summary>
    void BuyResult(bool isBuy) 
    { 
        if(isBuy)
        {
			XApplication.GetInstance().SendNotification("CommandBuyByRMB", -3);
            Helper.SetActive(giftbag, false);
            if (successAudio != null)
            {
                NGUITools.PlaySound(successAudio, 1f, 1f);
            }
        }        
    }
    #region Listenner
    /// <summary>
    /// Any of the three press areas shows the shared tooltip while held and hides it on release.
    /// </summary>
    void OnPress(GameObject go, bool state)
    {
        PropertyUpgrade propertyUpgrade = null;
        if (go == redSoul.gameObject || go == blueSoul.gameObject || go == heroBox.gameObject)
        {
            // The red column reads NeedSouls from propertyUpgrades[0], the blue one from
            // propertyUpgrades[1].
            propertyUpgrade = propertyUpgrades[0];
            if (state)
            {
                // If playVO or the red row is missing, the panel still opens but keeps whatever
                // text it already had.
                if (playVO != null && propertyUpgrade != null)
                {
                    tipRed[0].text = string.Empty + playVO.RedSoul;
                    tipBlue[0].text = string.Empty + playVO.BlueSoul;

                    // Below level 8 the tooltip shows the need for the current level and "n/8", so
                    // level 3 gives NeedSouls[3] and "3/8". From level 8 up it shows NeedSouls[7]
                    // and "8/8".
                    if (playVO.HpLevel < 8)
                    {
                        tipRed[1].text = string.Empty + propertyUpgrade.NeedSouls[playVO.HpLevel];
                        tipRed[2].text = playVO.HpLevel + "/8";
                    }
                    else
                    {
                        tipRed[1].text = string.Empty + propertyUpgrade.NeedSouls[7];
                        tipRed[2].text = "8/8";
                    }


                    // The cast to int truncates toward zero, so an Hp of 99.7 shows as 99.
                    tipRed[3].text = (int)playVO.Hp + string.Empty;
                    tipBlue[3].text = (int)playVO.Mp + string.Empty;

                    if (playVO.MpLevel < 8)
                    {
                        // The blue side reads propertyUpgrades[1] directly instead of the local
                        // row, which holds the red data.
                        tipBlue[1].text = string.Empty + propertyUpgrades[1].NeedSouls[playVO.MpLevel];
                        tipBlue[2].text = playVO.MpLevel + "/8";
                    }
                    else
                    {
                        tipBlue[1].text = string.Empty + propertyUpgrades[1].NeedSouls[7];
                        tipBlue[2].text = "8/8";
                    }
                }
                Helper.SetActiveSelf(tipPanel.gameObject, true);
            }
            else
            {
                Helper.SetActiveSelf(tipPanel.gameObject, false);
            }
        }

    }
    /// <summary>
    /// Each control is matched against the clicked object in turn, so the first matching branch
    /// wins; anything unmatched falls through to the slot search at the end.
    /// </summary>
    void OnClick(GameObject go)
    {
      if (go == ranking)
        {
            UIManager.Instance.ShowUI<UIRanking>(new UIRanking.ByRank
            {
                By = "Main"
            });
        }
        else if (go == share)
        {

        }
        else if (go == help)
        {
            // Help closes this screen and whichever map is open, chosen by UITool's BigOrSmall
            // value, before showing the help screen tagged with "Main".
            UIManager.Instance.CloseUI<Main>();

            if (UITool.Instance.BigOrSmall == "BigMap")
            {
                UIManager.Instance.CloseUI<BigMap>();
            }
            else
            {
                UIManager.Instance.CloseUI<SmallMap>();
            }
            UIManager.Instance.ShowUI<UIHelp>(new UIHelp.ByHelp
            {
                By = "Main"
            });
        }
        else if (go == set)
        {
            UIManager.Instance.MutexFirstUI<SystemSet>();
        }
        else if (go == skill)
        {
            UIManager.Instance.MutexFirstUI<Skill>();
        }
        else if (go == weapon)
        {
            UIManager.Instance.MutexFirstUI<Weapon>();
        }
        else if (go == rune)
        {
            UIManager.Instance.MutexFirstUI<Rune>();
        }
        else if (go == addSoul)
        {
            // Soul, coin and gem buttons open the same Mall with ID 2, ID 1 and the default info
            // object respectively.
            UIManager.Instance.MutexFirstUI<Mall>(new Mall.MallInfo { ID = 2 });
        }
        else if (go == addCoin || go == coin)
        {
            UIManager.Instance.MutexFirstUI<Mall>(new Mall.MallInfo { ID = 1 });
        }
        else if (go == addGem || go == gem)
        {
            UIManager.Instance.MutexFirstUI<Mall>(new Mall.MallInfo());
        }
        else if (go == leftMove.gameObject)
        {
            Vector3 panelPosition = uiDragablePanel.transform.localPosition;
            // Left steps the panel by -100 only while x is above 382, and right steps it by +100
            // only at or below 382, so exactly one of the two can move it at any position.
            if( panelPosition.x > 382)
            {
                uiDragablePanel.MoveRelative(dragLeftOffset);
            }
        }
        else if (go == rightMove.gameObject)
        {
            Vector3 panelPosition = uiDragablePanel.transform.localPosition;
            if (panelPosition.x <= 382)
            {
                uiDragablePanel.MoveRelative(dragRightOffset);
            }
        }
		else if (go==btnRole.gameObject)
		{
			// Mirrors InitData's tab look. SetRole must run before RefreshLock because the lock
			// pass reads the roleState that SetRole sets.
			btnRole.normalSprite = "But_juese_pressed";
			btnRole.hoverSprite = "But_juese_pressed";
			btnRole.UpdateImage();
			
			btnPet.normalSprite = "But_chongwu_normal";
			btnPet.hoverSprite = "But_chongwu_normal";
			btnPet.UpdateImage();				
			
			SetRole();
			RefreshLock();
		}
		else if (go==btnPet.gameObject)
		{
			// The pet tab becomes pressed and the role tab normal, then SetPet switches roleState
			// before the lock marks are redone.
			btnRole.normalSprite = "But_juese_normal";
			btnRole.hoverSprite = "But_juese_normal";
			btnRole.UpdateImage();
			
			btnPet.normalSprite = "But_chongwu_pressed";
			btnPet.hoverSprite = "But_chongwu_pressed";
			btnPet.UpdateImage();	
			
			SetPet();
			RefreshLock();
		}
		else if (go==btnShop.gameObject)
		{
            // CurrentFirstPanel is set before the screen is shown, both for the shop and for the
            // gift bag below.
            UIManager.Instance.CurrentFirstPanel="UIShop";
            UIManager.Instance.ShowUI<UIShop>();
		}
        else if (go == giftbag)
        {
            UIManager.Instance.CurrentFirstPanel="UIBuyRmb";
            // Hands BuyResult to the purchase screen as its completion callback.
            UIManager.Instance.ShowUI<UIBuyRmb>(new UIBuyRmb.SetProperty
            {
                Fun = BuyResult
            });
        }
        else
        {
            // Slot i maps to RoleInitDB row i in the hero view and to row i + heroNum in the pet
            // view, the inverse of SetPet's i - heroNum. Click sound volume is set to 1 for heroes
            // and 0 for pets.
            for (int i = 0; i < 6; i++)
            {
                if (go == itemPlayer[i])
                {
                    if (roleState == RoleState.RS_Hero)
                    {
						itemPlayer[i].GetComponent<UIButtonSound>().volume=1.0f;
                        UIManager.Instance.MutexFirstUI<BuyHero>(new BuyHero.HeroInfo
                        {
                            ID = DBFacade.Instance.RoleInitDB.Get(i).ID,
                            Type = DBFacade.Instance.RoleInitDB.Get(i).Type,
                        });
                    }
					else if(roleState == RoleState.RS_Pet )
					{
						itemPlayer[i].GetComponent<UIButtonSound>().volume = 0f;
						
							UIManager.Instance.MutexFirstUI<BuyHero>(new BuyHero.HeroInfo
	                    	{
	                        	ID = DBFacade.Instance.RoleInitDB.Get(i+heroNum).ID,
	                        	Type = DBFacade.Instance.RoleInitDB.Get(i+heroNum).Type,
	                    	});						
					}
                }
            }
        }
    }

    #endregion
}
