/*
 * Runs the upgrade panel for six runes. Init registers the clicks, copies each owned rune's level
 * into runeLevel as a zero-based index, and registers the panel as a mediator for
 * EventCommandResult. On show, InitData builds the name, icon and per-level remark tables once,
 * SwitchData writes the selected rune into the labels, and a tween replays. Clicking a slot
 * selects it; strengthen opens BuyTip, whose GemOrCoin callback sends CommandUpgradeRunes.
 * RefreshMediator then raises the level on success or opens a shortage prompt. A guide step stored
 * in GuideVo.IsGuide[1] steers clicks toward slot 0 and strengthen.
 */
using PureMVC.Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using XDB;
using XMVC;
using XSocketClient;
using XUtility;

/// <summary>
/// Rune UI
/// </summary>
public class Rune : UIBase, IXMediator
{
    #region [Field]

    #region [Add UI Object Here]

    [SerializeField]
    private UILabel runeName;
    [SerializeField]
    private UILabel runeRemark;
    [SerializeField]
    private UILabel runeNextRemark;
    [SerializeField]
    private UIImageButton strengThen;
    [SerializeField]
    private UILabel nextText;

    /// <summary>
    /// Index 0 to 5 of the selected slot. It is kept across showings and used both by the upgrade
    /// request and when its result is applied.
    /// </summary>
    private int currentRune = 0;
    private Dictionary<int, string> dictRuneIcon = new Dictionary<int, string>();
    private Dictionary<int, string> dictRuneName = new Dictionary<int, string>();
    /// <summary>
    /// Per rune, five remarks indexed by level index 0 to 4. The next-remark array holds the remark
    /// one level higher at each index, with an empty string at index 4.
    /// </summary>
    private Dictionary<int, string[]> dictRuneRemark = new Dictionary<int, string[]>();
    private Dictionary<int, string[]> dictRuneNextRemark = new Dictionary<int, string[]>();

    /// <summary>
    /// tween animation
    /// </summary>
    [SerializeField]
    private TweenPosition tpPanel;

    /// <summary>
    /// 符文板上功能选项组
    /// </summary>
    [SerializeField]
    private GameObject[] runeEvent;

    /// <summary>
    /// 符文功能选项组的图片
    /// </summary>
    [SerializeField]
    private UISprite[] runeIcon;
    /// <summary>
    /// Zero-based level per rune, from 0 for Lv1 to 4 for Lv5. It indexes the remark arrays, and 4
    /// marks the maximum.
    /// </summary>
    private int[] runeLevel = new int[6];


    [SerializeField]
    private UILabel showLevel;

    [SerializeField]
    private UISprite iconCursor;

    [SerializeField]
    private GameObject ClickEffect;

    [SerializeField]
    private GameObject SuccesEffect;

    private PlayerInfoVO playVO = null;
    /// <summary>
    /// Counts InitData calls; the tables are built only while it is 0.
    /// </summary>
    private int initCount = 0;
    #endregion

    #region [方法关闭窗口接口实现]
    [SerializeField]
    private GameObject closeUI;
    #endregion

    #region [ 引导指示 ]
    [SerializeField]
    private GameObject guideRemark;
    #endregion

    #region key Dic
    /// <summary>
    /// Mediator Key
    /// </summary>
    private static Dictionary<string, int> mediatorKeyDic;
    #endregion //key Dic

    private SceneProxy sceneProxy = null;

    #endregion //Field

    #region [Init UI Event]
    protected override void Init()
    {
        base.Init();
        dictRuneIcon.Clear();
        dictRuneName.Clear();
        dictRuneRemark.Clear();
        dictRuneNextRemark.Clear();

        //强化
        UIEventListener.Get(strengThen.gameObject).RegisterClick(OnClick);

        //关闭面板
        UIEventListener.Get(closeUI).RegisterClick(OnClick);

        //符文板上功能选项组添加单击事件
        for (int i = 0; i < 6; i++)
        {
            UIEventListener.Get(runeEvent[i]).RegisterClick(OnClick);
        }
        //初始化当前符文的等级
        if (null == playVO)
        {
            PlayerInfoProxy playerProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            if (null != playerProxy)
            {
                playVO = playerProxy.PlayerInfo;
            }
        }

        // Reads playVO.Runes by keys 0 to Count-1, so a stored Level of 3 becomes index 2. Runes
        // past Count keep index 0.
        for (int i = 0; i < playVO.Runes.Count; i++)
        {
            runeLevel[i] = playVO.Runes[i].Level - 1;
        }

        //Mediator
        XApplication.GetInstance().RegisterMediator(this, "EventCommandResult");
        this.Close();
    }
    #endregion

    #region [Show\Close UI Event]

    protected override void OnShow()
    {
        base.OnShow();
        // Notify Mediator(s) on shown event.
        this.RefreshMediator(string.Empty, null);

        //清除上次引导用到的数据
        Helper.SetActiveSelf(this.iconCursor.gameObject, false);
        Helper.SetActive(ClickEffect, false);
        Helper.SetActive(SuccesEffect, false);
        //数据初始化
        InitData();
        // Shows the rune selected when the panel last closed, which is not always slot 0.
        SwitchData(currentRune);

        //动画效果
        tpPanel.position = tpPanel.from + new Vector3(0, 200, 0);
        tpPanel.enabled = false;
        this.StartCoroutine(playAnimation());

        #region 新手指导 [ 符文指导 ]

        // Once rune 0 reaches index 4, the rune guide is marked done and saved, so it does not
        // appear again.
        if (runeLevel[0] >= 4)
        {
            GuideVo.IsGuide[1] = 1;
            GuideVo.Save();
            UIManager.Instance.CloseUI<UIGuide>();
        }

        // The guide shows only while step 1 is unfinished and CurrentProgressMap2 is 2; its hand
        // points at slot 0.
        if (GuideVo.IsGuide[1] == 0 && sceneProxy.CurrentProgressMap2 == 2)
        {
            Helper.SetActiveSelf(guideRemark, true);
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
            {
                HandLocalpos = new Vector3(-132, 100, 0),
                ReceiveObj = runeEvent[0]
            });
        }

        #endregion
    }

    void Update()
    {
        if (UITool.Instance.IsGuibeStrengRune)
        {
            UITool.Instance.IsGuibeStrengRune = false;
        }

        //关闭窗口
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            UIMask.Instance.ResetFirstMask(true);
            Close();
        }
    }

    IEnumerator playAnimation()
    {
        yield return null;
        tpPanel.enabled = true;
        tpPanel.Reset();
    }
    #endregion

    #region[Mediator (with protocol) RefreshMediator]
    public void RefreshMediator(string key, object param)
    {
        if (false == IsShowing)
        {
            return;
        }

        if (null == sceneProxy)
        {
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        }

        switch (key)
        {
            case "EventCommandResult":
                CommandResultVo result = (CommandResultVo)param;
                // A success applies to whichever rune is selected when the result arrives, and the
                // level is capped at index 4.
                if (result.Result == CommandResoultCode.SUCCESS)
                {
                    if (runeLevel[currentRune] < 4)
                    {
                        runeLevel[currentRune]++;
                    }

                    SwitchData(currentRune);
                    SuccesEffect.transform.localPosition = runeEvent[currentRune].transform.localPosition;
                    // Turning the effect off before on re-enables it even when it is still active
                    // from an earlier upgrade.
                    Helper.SetActive(SuccesEffect, false);
                    Helper.SetActive(SuccesEffect, true);
                }
                else if (result.Result == CommandResoultCode.NOT_ENOUGH_GEM)
                {
                    UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel()
                    {
                        By = "Gem"
                    });
                }
                else if (result.Result == CommandResoultCode.NOT_ENOUGH_COIN)
                {
                    UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel()
                    {
                        By = "Coin"
                    });
                }
                break;
        }
    }
    #endregion

    #region Private Function
    /// <summary>
    ///初始化弹框数据
    /// </summary>
    private void InitData()
    {
        //图标和名字
        string iconPath = string.Empty;
        int slashIndex = -1;
        string[] remarks;
        string[] nextRemarks;
        Icon icon = null;

        // The tables are built only on the first call that completes; later showings reuse them.
        if (0 == initCount)
        {
            for (int key = 0; key < 6; key++)
            {
                //符文描述
                XDB.Rune rune = DBFacade.Instance.RuneDB.Get(key);
                if (null == rune)
                {
                    // A missing rune row stops loading midway; the tables are emptied so the next
                    // show builds them again instead of adding keys that are already there.
                    dictRuneName.Clear();
                    dictRuneIcon.Clear();
                    dictRuneRemark.Clear();
                    dictRuneNextRemark.Clear();
                    return;
                }

                dictRuneName.Add(key, rune.Name);

                icon = DBFacade.Instance.IconDB.Get(rune.Icon);
                if (null != icon)
                {
                    iconPath = icon.IconPath;
                    if (!string.IsNullOrEmpty(iconPath))
                    {
                        slashIndex = iconPath.IndexOf("/");
                        // Keeps the icon path after the first slash, the same way as the plot
                        // heads.
                        iconPath = iconPath.Substring(slashIndex += 1);
                        dictRuneIcon.Add(key, iconPath);
                    }
                }

                remarks = new string[5];
                nextRemarks = new string[5];
                // Example: BuffIds b0 to b4 give remarks b0 to b4 and next remarks b1 to b4 plus
                // an empty string, so the next-level text is blank at the top level.
                for (int i = 0; i < 5; i++)
                {
                    remarks[i] = DBFacade.Instance.BuffDB.Get(rune.BuffIds[i]).Remark;
                    if (i < 4)
                    {
                        nextRemarks[i] = DBFacade.Instance.BuffDB.Get(rune.BuffIds[i + 1]).Remark;
                    }
                    else
                    {
                        nextRemarks[i] = string.Empty;
                    }
                }
                dictRuneRemark.Add(key, remarks);
                dictRuneNextRemark.Add(key, nextRemarks);

            }

            //初始化符文角落的图片
            for (int i = 0; i < 6; i++)
            {
                // Sets the six corner sprites from dictRuneIcon, which needs an icon entry for
                // every rune.
                this.runeIcon[i].spriteName = dictRuneIcon[i];
            }

            //初始化符文名称
            if (null != runeName)
            {
                runeName.text = dictRuneName[0];
            }

            if (null != this.runeRemark)
            {
                this.runeRemark.text = "  " + dictRuneRemark[0][0];
            }

            if (null != this.runeNextRemark)
            {
                this.runeNextRemark.text = "  " + dictRuneNextRemark[0][0];
            }
        }

        initCount++;
    }

    /// <summary>
    /// switch data
    /// </summary>
    private void SwitchData(int key)
    {
        // Each label is written only when its table has the key, so a partly failed load leaves
        // the old text in place.
        if (null != runeName && dictRuneName.ContainsKey(key))
        {

            runeName.text = dictRuneName[key];
        }

        if (null != runeRemark && dictRuneRemark.ContainsKey(key))
        {
            // The remark at the rune's current level index. Because the next-remark array is
            // shifted by one, the same index gives the following level's text.
            runeRemark.text = "  " + dictRuneRemark[key][runeLevel[key]];
        }

        if (null != runeNextRemark && dictRuneNextRemark.ContainsKey(key))
        {
            runeNextRemark.text = "  " + dictRuneNextRemark[key][runeLevel[key]];
        }

        if (null != showLevel)
        {
            // Index 2 shows as "Lv3".
            showLevel.text = "Lv" + (runeLevel[key] + 1);
        }

        // Reads currentRune, not key; every caller passes currentRune, and the button is disabled
        // at index 4.
        if (runeLevel[currentRune] < 4)
        {
            strengThen.isEnabled = true;
            Helper.SetActive(nextText.gameObject, true);
        }
        else
        {
            strengThen.isEnabled = false;
            Helper.SetActive(nextText.gameObject, false);
        }
    }
    #endregion

    #region [Internal Self Event]

    /// <summary>
    /// 数值返余是GEM还是COIN
    /// </summary>
    private void GemOrCoin(bool gem)
    {
        if (gem)
        {
            XApplication.GetInstance().SendNotification("CommandUpgradeRunes", new ConsumeVO()
            {
                ID = currentRune,
                Money = MoneyType.GEM
            });
        }
        else
        {
            XApplication.GetInstance().SendNotification("CommandUpgradeRunes",
            new ConsumeVO()
            {
                ID = currentRune,
                Money = MoneyType.COIN
            });
        }

        #region [ Read Prologue ]

        if (GuideVo.IsGuide[1] == 0 && sceneProxy.CurrentProgressMap2 == 2)
        {
            GuideVo.IsGuide[1] = 1;
            GuideVo.Save();

            Helper.SetActiveSelf(guideRemark.gameObject, false);
        }
        #endregion
    }

    //单击事件
    private void OnClick(GameObject go)
    {
        //强化
        if (go == strengThen.gameObject)
        {
            // Below index 4, opens BuyTip. Level is passed only when the player holds this rune;
            // otherwise the field keeps its default.
            if (runeLevel[currentRune] < 4)
            {
                if (!playVO.Runes.ContainsKey(currentRune))
                {
                    UIManager.Instance.MutexSecondUI<BuyTip>(new BuyTip.GemOrCoin()
                    {
                        Fun = GemOrCoin,
                        By = "RuneStrengthen",
                        ID = currentRune
                    });
                }
                else
                {
                    UIManager.Instance.MutexSecondUI<BuyTip>(new BuyTip.GemOrCoin()
                    {
                        Fun = GemOrCoin,
                        By = "RuneStrengthen",
                        ID = currentRune,
                        Level = playVO.Runes[currentRune].Level
                    });
                }
            }
        }
        //主菜单面板的关闭按钮
        else if (go == closeUI)
        {
            UIMask.Instance.ResetFirstMask(true);
            Close();
        }

        //符文板上的功能菜单
        for (int i = 0; i < 6; i++)
        {
            if (go == runeEvent[i])
            {
                // While the guide is pending, choosing slot 0 moves the guide hand to the
                // strengthen button.
                if (GuideVo.IsGuide[1] == 0 && sceneProxy.CurrentProgressMap2 == 2)
                {
                    if (0 == i)
                        UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                        {
                            HandLocalpos = new Vector3(265f, -240f, 0),
                            ReceiveObj = strengThen.gameObject
                        });
                }

                this.iconCursor.transform.localPosition = runeEvent[i].transform.localPosition;
                Helper.SetActiveSelf(iconCursor.gameObject, true);
                ClickEffect.transform.localPosition = runeEvent[i].transform.localPosition;
                Helper.SetActive(ClickEffect, true);
                // currentRune is set before SwitchData, because its button check reads it.
                currentRune = i;


                SwitchData(i);
            }
        }

    }
    #endregion
}
