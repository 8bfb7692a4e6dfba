/*
 * Runs the world-map panel. Each time it is shown, it loads per-mode star thresholds from the
 * BigPass table, sets the background and marker effects for the player's map progress, and starts
 * tutorial hints for modes that the player's stars already reach. Pressing a mode button shows a
 * tip with the player's stars over the required count. Releasing the button enters that mode's
 * pre-fight screen if there are enough stars. Clicking the background samples a colour-coded mask
 * texture to choose which small map to open, and Update pulses the glow sprite and lets Escape
 * return to login.
 */
using UnityEngine;
using XDB;
using XMVC;
using XUtility;
using PureMVC.Patterns;

public class BigMap : UIBase
{
	/// <summary>
	/// Clicking this closes Main and this panel and shows Login, the same route that Escape takes
	/// in Update.
	/// </summary>
	[SerializeField]GameObject forward;
	[SerializeField]UIImageButton coinMode;
	[SerializeField]UIImageButton escapeMode;
	[SerializeField]UIImageButton runeMode;
	[SerializeField]UIImageButton killMode;
	[SerializeField]UISprite backGround;
	/// <summary>
	/// Region mask that OnClick reads pixel by pixel: pure blue, green and red areas stand for maps
	/// 0, 1 and 2.
	/// </summary>
	[SerializeField]Texture2D textBack;
	[SerializeField]UISprite effectBack;
	[SerializeField]AudioClip audio;
	[SerializeField]GameObject tipText;
	[SerializeField]UILabel needStar;
	[SerializeField]UILabel tipRemark;

	//0金币模式，1逃生模式，2符文模式， 3虐杀模式
	int[] coinNeedStar = new int[3];
	/// <summary>
	/// Each array holds thresholds for BigPass ids 0 to 2 and is filled in InitData. An id with no
	/// record keeps its earlier value, which is zero before the first load. Only index 0 is read,
	/// by the hint checks and the press tips.
	/// </summary>
	int[] escapeNeedStar = new int[3];
	int[] runeNeedStar = new int[3];
	int[] killNeedStar = new int[3];
	
	SceneProxy sceneProxy;
	GameObject stateEffect1;
	GameObject stateEffect2;
	GameObject stateEffect3;
	/// <summary>
	/// Alpha for effectBack, kept between 0.2 and 0.7 by Update; isVis true means it is currently
	/// fading down.
	/// </summary>
	float effectAlpha = 0.7f;
	bool isVis = true;

	protected override void Init()
	{
		base.Init();

		UIEventListener.Get(forward).RegisterClick(OnClick);
		UIEventListener.Get(backGround.gameObject).RegisterClick(OnClick);
		UIEventListener.Get(coinMode.gameObject).RegisterPress(OnPress);
		UIEventListener.Get(escapeMode.gameObject).RegisterPress(OnPress);
		UIEventListener.Get(runeMode.gameObject).RegisterPress(OnPress);
		UIEventListener.Get(killMode.gameObject).RegisterPress(OnPress);
		// Listeners are wired first and the panel is then hidden, so it stays closed until
		// UIManager shows it.
		Close();
	}

	protected override void OnShow()
	{
		base.OnShow();
        UITool.Instance.BigOrSmall = "BigMap";
		// Must run before the hint checks below, because they read sceneProxy and the threshold
		// arrays that InitData fills.
		InitData();
		//1、新手引导
		if (GuideVo.IsGuide[0] == 0 && UITool.Instance.SmallMapLevel == 0)
		{
			UIGuide.MoreInfo guide = new UIGuide.MoreInfo();
			guide.HandLocalpos = new Vector3(285, -70, 0);
			guide.ReceiveObj = backGround.gameObject;
			UIManager.Instance.ShowUI<UIGuide>(guide);
		}
		// Each mode hint starts when its guide flag is still 0 and the stars reach that mode's
		// id-0 threshold. Several can hold at once, in which case UIGuide is shown again for each
		// in the order coin, escape, rune, kill, and each sets its matching UITool flag.
		if (GuideVo.IsGuide[7] == 0 && sceneProxy.StarNum[0] >= coinNeedStar[0])
		{
			UITool.Instance.IsGuideCoinMode = true;
			UIGuide.MoreInfo guide = new UIGuide.MoreInfo();
			guide.HandLocalpos = new Vector3(475, 115, 0);
			guide.ReceiveObj = coinMode.gameObject;
			UIManager.Instance.ShowUI<UIGuide>(guide);
		}
		if (GuideVo.IsGuide[8] == 0 && sceneProxy.StarNum[0] >= escapeNeedStar[0])
		{
			UITool.Instance.IsGuideEscapeMode = true;
			UIGuide.MoreInfo guide = new UIGuide.MoreInfo();
			guide.HandLocalpos = new Vector3(475, 0, 0);
			guide.ReceiveObj = escapeMode.gameObject;
			UIManager.Instance.ShowUI<UIGuide>(guide);
		}
		if (GuideVo.IsGuide[9] == 0 && sceneProxy.StarNum[0] >= runeNeedStar[0])
		{
			UITool.Instance.IsGuideRuneMode = true;
			UIGuide.MoreInfo guide = new UIGuide.MoreInfo();
			guide.HandLocalpos = new Vector3(475, -90, 0);
			guide.ReceiveObj = runeMode.gameObject;
			UIManager.Instance.ShowUI<UIGuide>(guide);
		}
		if (GuideVo.IsGuide[10] == 0 && sceneProxy.StarNum[0] >= killNeedStar[0])
		{
			UITool.Instance.IsGuideKillMode = true;
			UIGuide.MoreInfo guide = new UIGuide.MoreInfo();
			guide.HandLocalpos = new Vector3(475, -180, 0);
			guide.ReceiveObj = killMode.gameObject;
			UIManager.Instance.ShowUI<UIGuide>(guide);
		}
	}
	protected override void OnClose()
	{
		base.OnClose();
	}

	void Update()
	{
		if (isVis)
		{
			// Alpha moves at one unit per second, so one half-cycle from 0.7 to 0.2 takes 0.5
			// seconds. The clamp stops overshoot: for example, 0.23 minus a 0.05 s frame becomes
			// 0.2 and the direction flips.
			effectAlpha -= Time.deltaTime;
			if (effectAlpha <= 0.2f)
			{
				effectAlpha = 0.2f;
				isVis = false;
			}
		}
		else
		{
			effectAlpha += Time.deltaTime;
			if (effectAlpha >= 0.7f)
			{
				effectAlpha = 0.7f;
				isVis = true;
			}
		}
		effectBack.alpha = effectAlpha;
        //ESC键关闭窗口
        if (Input.GetKeyUp(KeyCode.Escape) && !UIManager.Instance.GetPanelVis() && UIManager.Instance.CurrentFirstPanel == "None" && UIManager.Instance.CurrentSecondPanel == "None")
        {
            // Escape acts only when UIManager reports no panel visible and both panel slots are
            // None; it then follows the forward button's route.
            UIManager.Instance.CloseUI<Main>();
            UIManager.Instance.CloseUI<BigMap>();
            UIManager.Instance.ShowUI<Login>();
        }
	}

	void InitData()
	{
		// The proxy is fetched on the first show and reused on later shows.
		if (sceneProxy == null)
		{
			sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
		}

		//BigPass
		BigPass bigPass;
		for (int i = 0; i < 3; i++)
		{
			bigPass = DBFacade.Instance.BigPassDB.Get(i);
			if (bigPass != null)
			{
				coinNeedStar[i] = bigPass.CoinModeStar;
				escapeNeedStar[i] = bigPass.FightNeedStar;
				runeNeedStar[i] = bigPass.SoulNeedStar;
				killNeedStar[i] = bigPass.KillNeedStar;
			}
		}
		#region 背景
		// Marker effects from an earlier show are destroyed before new ones are created, so
		// repeated shows do not pile up copies.
		if (stateEffect1 != null)
		{
			Destroy(stateEffect1);
		}
		if (stateEffect2 != null)
		{
			Destroy(stateEffect2);
		}
		if (stateEffect3 != null)
		{
			Destroy(stateEffect3);
		}
		// CurrentProgressMap selects the background, the glow sprite and the three marker prefabs.
		// Markers before the current map get TongGuan, the current map's marker gets ZhanDou, and
		// later markers get ZhanLing.
		if (sceneProxy.CurrentProgressMap == 0)
		{
			backGround.spriteName = "BigMap_bg_level1";
			effectBack.spriteName = "Effect_Map_01";
			stateEffect1 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_ZhanDou")) as GameObject;
			stateEffect2 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_ZhanLing")) as GameObject;
            stateEffect3 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_ZhanLing")) as GameObject;
		}
		else if (sceneProxy.CurrentProgressMap == 1)
		{
			backGround.spriteName = "BigMap_bg_level2";
			effectBack.spriteName = "Effect_Map_02";
			stateEffect1 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_TongGuan")) as GameObject;
			stateEffect2 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_ZhanDou")) as GameObject;
			stateEffect3 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_ZhanLing")) as GameObject;
		}
		else if (sceneProxy.CurrentProgressMap == 2)
		{
			backGround.spriteName = "BigMap_bg_level3";
			effectBack.spriteName = "Effect_Map_03";
			stateEffect1 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_TongGuan")) as GameObject;
			stateEffect2 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_TongGuan")) as GameObject;
			// On map 2, the third marker switches from the ZhanDou to the TongGuan prefab once
			// CurrentProgressMap2 reaches 89.
			if (sceneProxy.CurrentProgressMap2 < 89)
			{
				stateEffect3 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_ZhanDou")) as GameObject;
			}
			else
			{
				stateEffect3 = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_TongGuan")) as GameObject;
			}
		}
		// All three markers share effectBack's parent, so they sit in the same UI space as the
		// glow sprite at fixed local positions.
		stateEffect1.transform.parent = effectBack.transform.parent;
		stateEffect1.transform.localPosition = new Vector3(290, -108, 0);
		stateEffect2.transform.parent = effectBack.transform.parent;
		stateEffect2.transform.localPosition = new Vector3(30, -100, 0);
        stateEffect3.transform.parent = effectBack.transform.parent;
        stateEffect3.transform.localPosition = new Vector3(-200, -45, 0);
		Helper.SetActiveSelf(stateEffect1, true);
		Helper.SetActiveSelf(stateEffect2, true);
        Helper.SetActiveSelf(stateEffect3, true);
		#endregion
	}

	/// <summary>
	/// A press (state true) moves the tip 160 units above the button's parent and fills it with
	/// stars over the requirement, for example 12/30. A release hides the tip, and if the stars
	/// reach the threshold it sets SmallMapLevel to 200, 201, 202 or 203, sets ByWhatInto to BigMap
	/// and ByMode to that mode, then opens FightBefore through MutexFirstUI. Releasing over a mode
	/// that is still locked only hides the tip.
	/// </summary>
	void OnPress(GameObject go, bool state)
	{
		Vector3 pos = new Vector3(160, 0, 0);
		if (go == coinMode.gameObject)
		{
			if (state)
			{
				pos.y = coinMode.transform.parent.localPosition.y + 160;
				tipText.transform.localPosition = pos;
				Helper.SetActive(tipText, true);
				if (needStar != null)
				{
					needStar.text = string.Empty + sceneProxy.StarNum[0] + "/" + coinNeedStar[0];
				}
				if (tipRemark != null)
				{
					tipRemark.text = "金币模式是快速获得金币的最佳途径之一，使用吸金符文可以让获得金币的效果翻倍哦";
				}
			}
			else
			{
				Helper.SetActive(tipText, false);
				if (sceneProxy.StarNum[0] >= coinNeedStar[0])
				{
					UITool.Instance.SmallMapLevel = 200;
                    UITool.Instance.ByWhatInto = "BigMap";
                    UITool.Instance.ByMode = SceneMode.Coin;
					UIManager.Instance.MutexFirstUI<FightBefore>();
				}
			}
		}
		else if (go == escapeMode.gameObject)
		{
			if (state)
			{
				pos.y = escapeMode.transform.parent.localPosition.y + 160;
				tipText.transform.localPosition = pos;
				Helper.SetActive(tipText, true);
				if (needStar != null)
				{
					needStar.text = string.Empty + sceneProxy.StarNum[0] + "/" + escapeNeedStar[0];
				}
				if (tipRemark != null)
				{
					tipRemark.text = "面对铠之巨人的追杀，能跑多远跑多远吧！逃生模式是获得蓝魂和红魂的主要途径哦！";
				}
			}
			else
			{
				Helper.SetActive(tipText, false);
				if (sceneProxy.StarNum[0] >= escapeNeedStar[0])
				{
					UITool.Instance.SmallMapLevel = 201;
                    UITool.Instance.ByWhatInto = "BigMap";
                    UITool.Instance.ByMode = SceneMode.Fight;
					UIManager.Instance.MutexFirstUI<FightBefore>();
				}
			}
		}
		else if (go == runeMode.gameObject)
		{
			if (state)
			{
				pos.y = runeMode.transform.parent.localPosition.y + 160;
				tipText.transform.localPosition = pos;
				Helper.SetActive(tipText, true);
				if (needStar != null)
				{
					needStar.text = string.Empty + sceneProxy.StarNum[0] + "/" + runeNeedStar[0];
				}
				if (tipRemark != null)
				{
					tipRemark.text = "在1分钟内跑酷完成指定距离，将会随机获得1个符文，符文模式也是获得蓝魂和红魂的重要途径";
				}
			}
			else
			{
				Helper.SetActive(tipText, false);
				if (sceneProxy.StarNum[0] >= runeNeedStar[0])
				{
					UITool.Instance.SmallMapLevel = 202;
                    UITool.Instance.ByWhatInto = "BigMap";
                    UITool.Instance.ByMode = SceneMode.Soul;
					UIManager.Instance.MutexFirstUI<FightBefore>();
				}
			}
		}
		else if (go == killMode.gameObject)
		{
			if (state)
			{
				pos.y = killMode.transform.parent.localPosition.y + 160;
				tipText.transform.localPosition = pos;
				Helper.SetActive(tipText, true);
				if (needStar != null)
				{
					needStar.text = string.Empty + sceneProxy.StarNum[0] + "/" + killNeedStar[0];
				}
				if (tipRemark != null)
				{
					tipRemark.text = "努力提升你的战斗力吧！也许这个模式根本不适合你！当然！奖励是与难度成正比的！";
				}
			}
			else
			{
				Helper.SetActive(tipText, false);
				if (sceneProxy.StarNum[0] >= killNeedStar[0])
				{
					UITool.Instance.SmallMapLevel = 203;
                    UITool.Instance.ByWhatInto = "BigMap";
                    UITool.Instance.ByMode = SceneMode.Kill;
					UIManager.Instance.MutexFirstUI<FightBefore>();
				}
			}
		}
	}

	void OnClick(GameObject go)
	{
		if (go == backGround.gameObject)
		{
			// The touch position is in screen pixels and is scaled to mask size. For example, a
			// touch at (640,360) on a 1280x720 screen with a 512x256 mask reads pixel (256,128).
			Vector2 pos = UICamera.currentTouch.pos;
			pos.x = pos.x / Screen.width * textBack.width;
			pos.y = pos.y / Screen.height * textBack.height;
			Color32 regionColor = textBack.GetPixel((int)pos.x, (int)pos.y);
			// The colour must match exactly; any other colour, or a region that progress has not
			// yet reached, leaves the panel open and does nothing.
			if (regionColor == Color.blue)
			{
				// BigMapLevel is set to the chosen map before SmallMap is shown. Only the map 0
				// branch also closes UIGuide, since the first tutorial hint points at this
				// background.
				if (sceneProxy.CurrentProgressMap >= 0)
				{
					if (audio != null)
						NGUITools.PlaySound(audio);
					UITool.Instance.BigMapLevel = 0;
					UIManager.Instance.CloseUI<UIGuide>();
					UIManager.Instance.CloseUI<BigMap>();
					UIManager.Instance.ShowUI<SmallMap>();
				}
			}
			else if (regionColor == Color.green)
			{
				if (sceneProxy.CurrentProgressMap >= 1)
				{
					if (audio != null)
						NGUITools.PlaySound(audio);
					UITool.Instance.BigMapLevel = 1;
					UIManager.Instance.CloseUI<BigMap>();
					UIManager.Instance.ShowUI<SmallMap>();
				}
			}
			else if (regionColor == Color.red)
			{
				if (sceneProxy.CurrentProgressMap >= 2)
				{
					if (audio != null)
						NGUITools.PlaySound(audio);
					UITool.Instance.BigMapLevel = 2;
					UIManager.Instance.CloseUI<BigMap>();
					UIManager.Instance.ShowUI<SmallMap>();
				}
			}
		}
		//forward
		else if (go == forward)
		{
			UIManager.Instance.CloseUI<Main>();
			UIManager.Instance.CloseUI<BigMap>();
			UIManager.Instance.ShowUI<Login>();
		}
	}
}
