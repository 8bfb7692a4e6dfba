/*
 * Shows a skill panel with three skills for whichever of four areas is selected, and lets the
 * player upgrade them. OnShow first calls RefreshMediator with an empty key only to fetch the
 * scene and player proxies, because InitData and the guide check need them. On the first show,
 * InitData caches each area's three skills in dictSkillInfo, and RefreshData copies the current
 * area into the widgets. An upgrade click opens a buy tip whose callback sends an upgrade command.
 * Its result returns through RefreshMediator, which updates the cached level and redraws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XMVC;

public class Skill : UIBase,IXMediator
{

	[SerializeField]
	private UILabel[] skillName;

	[SerializeField]
	private UILabel[] skillLevel;

	[SerializeField]
	private UILabel[] skillRemark;

	[SerializeField]
	private UIImageButton[] upgrade;

	[SerializeField]
	private TweenPosition tpPanel;

	[SerializeField]
	private UIImageButton[] attackArea;
	
	[SerializeField]
	private UISprite[] skillIcon;

	[SerializeField]
	private GameObject SuccesEffect;

	[SerializeField]
	private GameObject closeUI;

	[SerializeField]
	private GameObject guideRemark;

	[SerializeField]
	private UILabel labRemark;

	[SerializeField]
	private UISprite guideKey;
	/// <summary>
	/// 记录不同区域信息用
	/// </summary>
	Dictionary<int, BaseInfo> dictSkillInfo = new Dictionary<int, BaseInfo>();

	/// <summary>
	/// Per-area cache of parallel arrays indexed by skill slot 0 to 2.
	/// </summary>
	struct BaseInfo
	{
		public string[] name;
		public int[] level;
		public string[] remark;
		public string[] iconName;
		public UIImageButton[] but;
	}

	BaseInfo baseInfo;

	/// <summary>
	/// 玩家数据内存对象
	/// </summary>
	PlayerInfoVO playerVO;
	/// <summary>
	/// Slot 0 to 2 of the last upgrade click, read again when the command result arrives.
	/// </summary>
	int currentUpgrade;
	int testRemark;

	/// <summary>
	/// 技能属性数据库数据内存对象
	/// </summary>
	XDB.Skill tempSkill;

	int currentArea = 1;
	int currentID = -1;//记录玩家当前点击的技能ID号（仅限于打开面板之后）

	/// <summary>
	/// Counts shows, so that InitData and the upgrade-button registration run only on the first
	/// show.
	/// </summary>
	int doCount;

	SceneProxy sceneProxy;

	UIEventListener uiListener;

	/// <summary>
	/// Registers the close button and the four area buttons, subscribes to command results, then
	/// closes so the panel starts hidden.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		uiListener = UIEventListener.Get(closeUI);
		uiListener.RegisterClick(OnClick);
		for (int i = 0; i < 4; i++)
		{
			uiListener = UIEventListener.Get(attackArea[i].gameObject);
			uiListener.RegisterClick(OnClick);
		}
		XApplication.GetInstance().RegisterMediator(this,"EventCommandResult");
		Close();
	}

	protected override void OnShow()
	{
		base.OnShow();
		XUtility.Helper.SetActive(SuccesEffect, false);
		RefreshMediator(string.Empty, null);

		if (doCount == 0)
			InitData();
		doCount++;

		// The upgrade buttons are registered on the first show only; every area shares them.
		for (int i = 0; i < 3 && doCount == 1; i++)
		{
			uiListener = UIEventListener.Get(dictSkillInfo[currentArea].but[i].gameObject);
			uiListener.RegisterClick(OnClick);
		}

        // Sets the panel 200 units above the tween start and pauses the tween, and playAnimation
        // restarts it a frame later.
        tpPanel.position = tpPanel.from + new Vector3(0, 200, 0);
		tpPanel.enabled = false;
		StartCoroutine(playAnimation());

		// RefreshData disables the second upgrade button when that slot reaches level 8; in that
		// case guide flag 6 is saved as done and the guide is closed.
		if (!upgrade[1].isEnabled)
		{
			GuideVo.IsGuide[6] = 1;
			GuideVo.Save();
			UIManager.Instance.CloseUI<UIGuide>();
		}
		else
		{
			// The guide hand points at the first upgrade button only while flag 6 is unset and
			// CurrentProgressMap2 equals 6.
			if (GuideVo.IsGuide[6] == 0 && sceneProxy.CurrentProgressMap2 == 6)
			{
				guideKey.transform.localScale = new Vector3(800, 88, 1);
				XUtility.Helper.SetActiveSelf(guideRemark.gameObject, true);
				UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo{ HandLocalpos = new Vector3(392, -66, 0), ReceiveObj = upgrade[0].gameObject });
			}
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
		//不等一帧位置不刷新，无法播放
		yield return null;
		tpPanel.enabled = true;
		tpPanel.Reset();
	}
	/// <summary>
	/// 接收Model层事件
	/// </summary>
	public void RefreshMediator(string key, object go)
	{
		if (!IsShowing)
			return;

		if (sceneProxy == null)
			sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
		if (playerVO == null)
		{
			PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
			if (playerInfoProxy != null)
				playerVO = playerInfoProxy.PlayerInfo;
		}

		switch (key)
		{
			case "EventCommandResult":
				CommandResultVo result = (CommandResultVo)go;
				if (result.Result==CommandResoultCode.CommonSucess)
				{
					// The effect is moved onto the upgraded icon and switched off and then on, so
					// it replays even if it is still active.
					SuccesEffect.transform.position = skillIcon[currentUpgrade].transform.position;
					XUtility.Helper.SetActive(SuccesEffect, false);
					XUtility.Helper.SetActive(SuccesEffect, true);
					// Levels stop at 8. For example, a success at level 7 raises it to 8, and
					// RefreshData then disables that button.
					if (dictSkillInfo[currentArea].level[currentUpgrade] < 8)
					{
						// BaseInfo is a struct, but its arrays are references, so this increment
						// changes the cached data itself.
						dictSkillInfo[currentArea].level[currentUpgrade]++;
						dictSkillInfo[currentArea].remark[currentUpgrade] = XDB.DBFacade.Instance.SkillDB.Get(playerVO.GetSkill(currentArea)[currentUpgrade]).Remark;
					}
					else
					{
						dictSkillInfo[currentArea].but[currentUpgrade].isEnabled = false;
					}
					RefreshData();
				}
				else if (result.Result == CommandResoultCode.BuyGemNotEnough)
				{
					UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel { By = "Gem" });
				}
				else if (result.Result == CommandResoultCode.BuyMoneyNotEnough)
				{
					UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel { By = "Coin" });
				}
				break;
		}
	}

	#region 数据初始化相关
	/// <summary>
	/// 界面数据初始化
	/// </summary>
	private void InitData()
	{
		// Dictionary.Add throws on a duplicate key, so the cache is emptied first.
		dictSkillInfo.Clear();
		XDB.Icon tempIcon = null;
		string strIconName = string.Empty;
		int index = -1;
		for (int i = 0; i < 4; i++)
		{
			baseInfo = new BaseInfo();
			baseInfo.name = new string[3];
			baseInfo.level = new int[3];
			baseInfo.remark = new string[3];
			baseInfo.iconName = new string[3];
			baseInfo.but = new UIImageButton[3];
			// This replaces the array allocated above, so all four areas share the same three
			// upgrade buttons.
			baseInfo.but = upgrade;
			for (int j = 0; j < 3; j++)
			{
				tempSkill = XDB.DBFacade.Instance.SkillDB.Get(playerVO.GetSkill(i)[j]);
				// Reset per skill, so a skill without a row or icon gets no icon of its own.
				tempIcon = null;
				if (tempSkill != null)
				{
					baseInfo.name[j] = tempSkill.Name;
					baseInfo.level[j] = tempSkill.Rating;
					baseInfo.remark[j] = tempSkill.Remark;

					tempIcon = XDB.DBFacade.Instance.IconDB.Get(tempSkill.Icon);
				}
				if (tempIcon != null)
				{
					strIconName = tempIcon.IconPath;
					if (strIconName != string.Empty)
					{
						// Drops everything up to the first slash, so "a/b" becomes "b". With no
						// slash, IndexOf gives -1, the increment makes it 0 and the whole path is
						// kept.
						index = strIconName.IndexOf("/");
						strIconName = strIconName.Substring(++index);
						// Each icon goes to its own skill's slot; a skill with no icon leaves its
						// slot null.
						baseInfo.iconName[j] = strIconName;
						strIconName = string.Empty;
					}
				}
			}
			dictSkillInfo.Add(i, baseInfo);
		}
		RefreshData();
	}

	/// <summary>
	/// 刷新界面数据
	/// </summary>
	void RefreshData()
	{
		for (int i = 0; i < 3; i++)
		{
			skillName[i].text = dictSkillInfo[currentArea].name[i];
			// Shown as, for example, "Lv3".
			skillLevel[i].text = "Lv" + dictSkillInfo[currentArea].level[i];
			skillRemark[i].text = dictSkillInfo[currentArea].remark[i];
			skillIcon[i].spriteName = dictSkillInfo[currentArea].iconName[i];
			upgrade[i].isEnabled = dictSkillInfo[currentArea].level[i] == 8 ? false : true;
		}

		// The selected area gets the active sprite for normal and hover, and the others get the
		// disactive one. Every area keeps the active sprite when pressed.
		for (int i = 0; i < 4; i++)
		{
			if(i!=currentArea)
			{
				attackArea[i].normalSprite="Icon_"+i+"_disactive";
				attackArea[i].hoverSprite="Icon_"+i+"_disactive";
				attackArea[i].pressedSprite="Icon_"+i+"_active";
			}
			else
			{
				attackArea[i].normalSprite="Icon_"+i+"_active";
				attackArea[i].hoverSprite="Icon_"+i+"_active";
				attackArea[i].pressedSprite="Icon_"+i+"_active";
			}
			attackArea[i].UpdateImage();
		}
	}
	#endregion

	#region 功能响应变相的方法
	/// <summary>
	/// 技能升级
	/// </summary>
	private void UpgradeSkill(bool gem)
	{
		// BuyTip calls this with true for gems and false for coins. currentID was set by OnClick,
		// and the result comes back as "EventCommandResult".
		if(gem)
		{
			XApplication.GetInstance().SendNotification("CommandUpgradeSkill", new ConsumeVO { ID=currentID,Money = MoneyType.Gem });
		}
		else
		{
			XApplication.GetInstance().SendNotification("CommandUpgradeSkill", new ConsumeVO { ID = currentID,Money = MoneyType.Coin });
		}

		// Makes the guide key taller and fills the guide text with the list of skill effect types.
		if (guideKey != null)
			guideKey.transform.localScale=new Vector3(800,280,1);
		labRemark.text = "技能效果目前有以下几种：\n\n流血类技能：使巨人在很长一段时间处于流血状态\n不攻类技能：降低巨人的攻击性，使其在一定时间内减少攻击\n" +
						 "你的概率\n无敌类技能：释放技能后，使自己在一定时间内不受任何伤害\n恢复类技能：释放技能后，恢复自身一定生命值或者瓦斯值\n愤怒类技能：释放技能后，增加自身攻击力或者降低巨人行动力";
	}
	#endregion

	#region 事件响应
	/// <summary>
	/// Checks all three button groups in turn with no early return.
	/// </summary>
	void OnClick(GameObject go)
	{
		if (go == closeUI)
		{
            UIMask.Instance.ResetFirstMask(true);
			Close();
		}

		for (int i = 0; i < 3; i++)		//进化按钮
		{
			if (go == dictSkillInfo[currentArea].but[i].gameObject)
			{
				currentUpgrade = i;
				// currentID is the skill table row ID. The level passed to BuyTip is that row's
				// Rating, not the cached level.
				currentID = XDB.DBFacade.Instance.SkillDB.Get(playerVO.GetSkill(currentArea)[i]).ID;
				UIManager.Instance.MutexSecondUI<BuyTip>(new BuyTip.GemOrCoin {Fun=UpgradeSkill,By="Skill",Level=XDB.DBFacade.Instance.SkillDB.Get(currentID).Rating});
			}
		}

		for (int i = 0; i < 4; i++)		//主角区域选择按钮
		{
			if (go == attackArea[i].gameObject)
			{
				// Switching area only redraws from the cache, and nothing is reloaded.
				currentArea = i;
				RefreshData();
			}
		}
	}
	#endregion
}
