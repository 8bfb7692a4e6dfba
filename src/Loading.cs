/*
 * Drives a loading screen that follows scene-load progress. Init subscribes HandleEvent to the
 * global "Load_Scene_Start_G" message and then closes the panel, so it stays hidden until that
 * message calls Show. OnShow fetches the player-info proxy once, re-shows the cursor and hero
 * model, and picks a random tip. Each frame, Update passes SceneWraper.Progress to SetValue, which
 * fills the slider and the percent label. Once progress reaches 1, SetValue sets isCutover and the
 * same Update call closes the panel through UIManager.
 */
using UnityEngine;
using System;
using XMVC;
using XUtility;

public class Loading : UIBase
{
	[SerializeField]
	private UISlider loading;
	[SerializeField]
	private UILabel rate;
	[SerializeField]
	private UISprite cursor;
	[SerializeField]
	private UILabel tip;

	private string percentText = string.Empty;
	/// <summary>
	/// These positions are reused every frame; Update overwrites only their x, so the y and z given
	/// here stay fixed.
	/// </summary>
	private Vector3 cursorPos = new Vector3(31f, 0f, 0f);
	private Vector3 textPos = new Vector3(0f, 3.0f, 0f);
	private Vector3 heroPos = new Vector3(93f, - 20f, 0f);
	private bool isCutover = false;
	private GameObject heroModel;
	private PlayerInfoProxy playerInfo;
    
    private string[] tipText = {
	  "小窍门：尽量合理利用喷气设定，会让你在任何模式下都游刃有余",
	  "小窍门：经常性使用喷气设定，可以让更快达到目的地",
      "战斗中点击任意位置，角色会向该位置喷射绳索并快速飞向目标点",
      "战斗中，每次喷射绳索都会消耗一定瓦斯值",
	  "小窍门：在快速下落时喷气，可以减缓下落速度并让你看清下面的路况",
	  "长按喷气按钮，角色可以一直向前快速飞行，直到瓦斯耗尽",
	  "长按喷气按钮并上下划动，可以在角色喷气时控制上下方向",
      "战斗中，每次攻击巨人后，它都会立即反击你",
   	  "战斗中，每次被巨人盯上，你都有1秒的时间闪避掉它的攻击",
	  "不同类型的巨人对你造成的伤害不同",
	  "武器碎片可以通过击杀某些关卡的巨人获得，不过是概率掉落哦",
	  "集齐6个武器碎片，就可以合成一把武器",
      "剧情模式每个关卡都有3星难度，集齐足够多的星星，可以获得大量钻石奖励",
      "游戏目前有剧情模式/金币模式/逃生模式/符文模式",
      "当巨人生命低于一定比值时，需要控制角色对其脖颈部位释放最后一击的击杀技",
      "战斗中，对巨人的最后一击一定要攻击脖颈",
	  "升级武器可以对伤害起到立竿见影的效果",
      "如果尝试很多次无法获得3星，可以试试去升级技能和武器",
      "如果觉得瓦斯不够用，可以在商店购买蓝魂升级瓦斯槽",
      "当屏幕中间出现感叹号警示的时候，请注意！危险即将来临！",
	  "人类已知的巨人种类目前有一般种、奇行种、铠巨人和女巨人",
      "受到奇行种和铠巨人的攻击，将掉2点血，受到女巨人攻击，将掉3点血",
      "可以随时进入教学关卡来查看操作引导",
	  "腾空时都可以点击飞行按钮并上下滑动来完成飞行，有时候会救你的命哦",
	  "尽量多的点击光点来完成喷射飞行，可以更快的完成关卡",
	  "提升瓦斯值上限非常重要，可以让你飞的更高更远，所以尽量多的获取蓝魂吧",
	  "金币模式是获取金币的最佳途径，而充满挑战的杀戮模式则让你收获大量钻石",
	  "逃生模式和符文模式里有大量的红蓝魂，解锁之后千万不要错过",
	  "每一个角色的属性各不相同，Lufffy更是有一套全新的酷炫动作",
	  "无敌和攻击符文可以在BOSS战时使用，享受瞬间凌驾于巨人力量之上的感觉",
	  "在关卡中奔跑时可以随时点击右下角使用多种符文，让你的奔跑事半功倍",
	  "战斗有些吃力时，不要犹豫，升级你的武器和技能，以牙还牙，以眼还眼",
	  "武器碎片可以在BOSS战中获得，也可以直接在商店里购买",
	  "不同的武器会对不同类型的巨人有额外的伤害加成",
	  "可以点击当前关卡准备界面中的红旗来了解该关卡BOSS的类型",
	  "吃到一定金币后会进入隐藏模式，海量红蓝魂等你拿，飞行不会消耗瓦斯哦",
    };

	protected override void Init()
	{
		base.Init();
		GlobalMessageRouter.Instance.Subscribe("Load_Scene_Start_G", HandleEvent);
		Close();
	}

	protected override void OnShow()
	{
		base.OnShow();

		// Each showing starts with the close flag down; only SetValue raises it again, once
		// progress reaches 1.
		isCutover = false;
		if(playerInfo == null)
		{
			playerInfo = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
		}
		Helper.SetActiveSelf(cursor.gameObject, true);
		Helper.SetActiveSelf(heroModel, true);


		// ToRandom gives an index from 0 to tipText.Length - 1, because Unity's integer
		// Random.Range leaves out its upper bound; the tip shown comes from a separate call.
		if(tip != null&&ToRandom() != -1) 
		{
			tip.text = tipText[ToRandom()];
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	void Update()
	{
		// SetValue runs first, so a progress of 1 seen in this frame sets isCutover in time for
		// the check below to close the panel in the same frame.
		SetValue(SceneWraper.Progress);

		if(isCutover)
		{
			UIManager.Instance.CloseUI<Loading>();
			isCutover = false;
		}
		else
		{
			// Each element's x grows with the fill; at 0.5, for example, the cursor sits at 316
			// and the percent label at 260.
			cursorPos.x = loading.sliderValue * 632f;
			textPos.x = loading.sliderValue * 520f;
			heroPos.x = loading.sliderValue * 670f;
			rate.transform.localPosition = textPos;
			cursor.transform.localPosition = cursorPos;
			// Near the end the cursor shrinks from 46 to 38 high between 0.95 and 0.97, and it is
			// hidden from 0.97 on.
			if(loading.sliderValue < 0.95)
			{
				cursor.transform.localScale = new Vector3(10, 46,1);
			}
			else if(loading.sliderValue >= 0.95 && loading.sliderValue < 0.97)
			{
				cursor.transform.localScale = new Vector3(10, 38, 1);
			}
			else if(loading.sliderValue >= 0.97)
			{
				Helper.SetActiveSelf(cursor.gameObject, false);
			}
		}
	}

	private void HandleEvent(string key, object param)
	{
		switch(key)
		{
			case "Load_Scene_Start_G":
			{
				Show();
			}
			break;
		}
	}

	private int ToRandom()
    {
         int index = -1;
         index = UnityEngine.Random.Range(0, tipText.Length);
         return index;
   	}

	private void SetValue(float value)
	{
		// A value at or above 1 is clamped to 1, shown as "100%", and marks the load as finished.
		loading.sliderValue = value;
		if(loading.sliderValue >= 1f)
		{
			loading.sliderValue = 1f;
			rate.text = "100%";
			isCutover = true;
		}
		else if(rate != null)
		{
			// Turns the value into a whole percent. 0.07 becomes "0.07", then "007"; it starts
			// with "00", so the label shows "7%". 0.45 becomes "045", which gives "45%". From
			// 0.995 it rounds to "100", which gives "100%".
			percentText = loading.sliderValue.ToString("0.00").Replace(".", string.Empty);
			if(percentText.Substring(0,2) == "00")
			{
				rate.text = percentText.Substring(2, 1) + "%";
			}
			else if(percentText == "100")
			{
				rate.text = "100%";
			}
			else
			{
				rate.text = percentText.Substring(1, 2) + "%";
			}
		}
	}
}
