/*
 * Runs the result screen shown when a stage or challenge ends. Init wires every button to OnClick,
 * registers for the "EventReward" mediator message and the global "NPCDie_G" event, then hides the
 * panel. RefreshMediator stores the accomplishment data and reward list. When the NPC-death event
 * arrives, the code either opens a plot or calls Show, which leads to OnShow and InitData.
 * InitData fills the rows, stars and rewards according to UITool.Instance.PassState and ByMode,
 * and SetAward queues reward labels. Update then raises those labels one at a time and fills the
 * three star sliders in turn, and OnClick sends the player back to a map or an upgrade screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XDB;
using XMVC;
using XUtility;

public class PassLevel : UIBase, IXMediator
{
    /// <summary>
    /// Result values passed in through param. InitData reads them only on the "ElseMode" path,
    /// where any value of zero or less hides its row.
    /// </summary>
    public class PassInfo
    {
        public string By;
        public int GetRunDistance;
        public int GetCoin;
        public int GetRedsoul;
        public int GetBluesoul;
        public int GetLevel;
    }

    [SerializeField]
    private UILabel[] remarkInfo;
    [SerializeField]
    private UILabel[] levelInfo;
    [SerializeField]
    private UISlider[] levelStar;
    [SerializeField]
    private UISprite[] levelStarValue;
    [SerializeField]
    private UIImageButton next;
    [SerializeField]
    private UISprite[] awardIcon;
    [SerializeField]
    private UILabel[] awardNum;
    [SerializeField]
    private UIPanel awardPanel;
    [SerializeField]
    private UIPanel infoPanel;
    [SerializeField]
    private UIGrid uiGrid;
    [SerializeField]
    private UISprite recordName;
    [SerializeField]
    private UIPanel elsePanel;
    [SerializeField]
    private GameObject forward;
    [SerializeField]
    private UIGrid uigrid_but;
    [SerializeField]
    private TweenScale tpPanel;
    [SerializeField]
    private UILabel toTopRewardText;
    [SerializeField]
    private AudioSource AudioBack;
    [SerializeField]
    private UIPanel losePanel;
    [SerializeField]
    private UIImageButton strengthenRune;
    [SerializeField]
    private UIImageButton strengthenSkill;
    [SerializeField]
    private UIImageButton strengthenGun;

    /// <summary>
    /// Holds the cloned reward labels, keyed from 0 upward by InitTopText. Update walks them in key
    /// order, and OnShow destroys and clears them all.
    /// </summary>
    private Dictionary<int, UILabel> dictTopText = new Dictionary<int, UILabel>();
    /// <summary>
    /// Shared position for whichever label is rising now. It goes back to y = 0 each time a label
    /// finishes.
    /// </summary>
    private Vector3 topTextPos = new Vector3(0f, 0f, 0f);
    private PassInfo passInfo; //关卡信息
    /// <summary>
    /// Set by RefreshMediator from accompInfo, or on challenge success from InfiniteSceneRewardVO.
    /// SetAward reads it.
    /// </summary>
    private IList rewardList; //关卡奖励

    /// <summary>
    /// Comes from the last "EventReward" message and supplies the stars, times and hurt count on
    /// the PassSuccess path.
    /// </summary>
    private AccomplishInfo accompInfo;
    /// <summary>
    /// The next free key in dictTopText. It is reset to 0 together with the dictionary, so keys
    /// stay contiguous.
    /// </summary>
    private int topTextIter;
    /// <summary>
    /// Key of the label Update is animating now. Once it equals dictTopText.Count, no label is left
    /// to raise.
    /// </summary>
    private int risingTopTextIndex;

    /// <summary>
    /// These four arrays are filled in OnShow from BigPass entries 0 to 2. Only index 0 is compared
    /// with sceneProxy.StarNum[0] to trigger the mode guides. An entry the database does not return
    /// keeps its earlier value, which starts at 0.
    /// </summary>
    private int[] coinNeedStar = new int[3];
    private int[] escapeNeedStar = new int[3];
    private int[] runeNeedStar = new int[3];
    private int[] killNeedStar = new int[3];
    private SceneProxy sceneProxy;

    /// <summary>
    /// All five buttons share OnClick, which branches on the GameObject that was clicked. Close
    /// runs last, so the panel starts hidden but keeps its subscriptions.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        UIEventListener.Get(next.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(forward).RegisterClick(OnClick);
        UIEventListener.Get(strengthenRune.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(strengthenSkill.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(strengthenGun.gameObject).RegisterClick(OnClick);

        XApplication.GetInstance().RegisterMediator(this, "EventReward");
        GlobalMessageRouter.Instance.Subscribe("NPCDie_G", HandleEventGlobal);

        // The scene proxy is fetched once. OnShow and OnClick read CurrentProgressMap2 and StarNum
        // from it.
        if (null == sceneProxy)
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        Close();
    }

    protected override void OnShow()
    {
        base.OnShow();
        // A null param is allowed, because InitData checks passInfo before using it.
        passInfo = (PassInfo)param;

        if (null != toTopRewardText)
        {
            toTopRewardText.text = "";
        }

        // Destroying by index 0 to Count-1 works only because the keys are contiguous from 0. This
        // has to happen before InitData, since SetAward adds new labels starting again at key 0.
        for (int i = 0; i < dictTopText.Count; i++)
        {
            Destroy(dictTopText[i].gameObject);
        }

        dictTopText.Clear();
        topTextIter = 0;
        risingTopTextIndex = 0;
        InitData();

        // Waits one frame, then restarts the scale tween.
        StartCoroutine(playAnimation());

        // Each guide step shows UIGuide with a hand position and the button it points at. An
        // IsGuide entry of 0 means that step has not been finished yet.
        if (GuideVo.IsGuide[1] == 0)
        {
            if (2 == UITool.Instance.SmallMapLevel)
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
        }

        // An else-if chain, so only the first matching case shows a guide. Levels 0 and 1 point at
        // the next button, and the other cases point at forward.
        if (GuideVo.IsGuide[2] == 0)
        {
            if (UITool.Instance.SmallMapLevel == 0 && UITool.Instance.PassState == "PassSuccess")
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(-60f, -260f, 0f),
                    ReceiveObj = next.gameObject,
                });
            }
            else if (UITool.Instance.SmallMapLevel == 1 && UITool.Instance.PassState == "PassSuccess")
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(-60f, -260f, 0f),
                    ReceiveObj = next.gameObject,
                });
            }
            else if (UITool.Instance.SmallMapLevel == 4 && UITool.Instance.PassState == "PassSuccess")
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
            else if (UITool.Instance.SmallMapLevel == 5 && UITool.Instance.PassState == "PassSuccess")
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
            else if (UITool.Instance.SmallMapLevel == 6 && UITool.Instance.PassState == "PassSuccess")
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
            else if (sceneProxy.CurrentProgressMap2 == 29 && UITool.Instance.PassState == "PassSuccess")
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
            else if (sceneProxy.CurrentProgressMap2 == 59 && UITool.Instance.PassState == "PassSuccess")
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
            else if (sceneProxy.CurrentProgressMap2 == 89 && UITool.Instance.PassState == "PassSuccess")
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
                //引导结束
                GuideVo.IsGuide[2] = 1;
                GuideVo.Save();
            }
        }

        // Guide 11 is not marked done here.
        if (GuideVo.IsGuide[11] == 0 && UITool.Instance.SmallMapLevel == 10 && UITool.Instance.PassState == "PassSuccess")
        {
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
            {
                HandLocalpos = new Vector3(455f, 146f, 0f),
                ReceiveObj = forward,
            });
        }


        BigPass bigPass = null;
        // The star thresholds are reloaded on every show.
        for (int i = 0; i < 3; i++)
        {
            bigPass = XDB.DBFacade.Instance.BigPassDB.Get(i);
            if (bigPass != null)
            {
                coinNeedStar[i] = bigPass.CoinModeStar;
                escapeNeedStar[i] = bigPass.FightNeedStar;
                runeNeedStar[i] = bigPass.SoulNeedStar;
                killNeedStar[i] = bigPass.KillNeedStar;

            }
        }

        // Blocks 7 to 10 are separate ifs, so several can fire in one show. Each one sets its
        // UITool flag, and none of them clears the flag here.
        if (GuideVo.IsGuide[7] == 0)
        {
            if (sceneProxy.StarNum[0] >= coinNeedStar[0])
            {
                UITool.Instance.IsGuideCoinMode = true;
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
        }

        if (GuideVo.IsGuide[8] == 0)
        {
            if (sceneProxy.StarNum[0] >= escapeNeedStar[0])
            {
                UITool.Instance.IsGuideEscapeMode = true;
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
        }

        if (GuideVo.IsGuide[9] == 0)
        {
            if (sceneProxy.StarNum[0] >= runeNeedStar[0])
            {
                UITool.Instance.IsGuideRuneMode = true;
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
        }

        if (GuideVo.IsGuide[10] == 0)
        {
            if (sceneProxy.StarNum[0] >= killNeedStar[0])
            {
                UITool.Instance.IsGuideKillMode = true;
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(455f, 146f, 0f),
                    ReceiveObj = forward,
                });
            }
        }
    }

    /// <summary>
    /// Yielding once means the tween is enabled and reset after OnShow has finished setting up the
    /// panel.
    /// </summary>
    private IEnumerator playAnimation()
    {
        yield return null;
        tpPanel.enabled = true;
        tpPanel.Reset();
    }

    /// <summary>
    /// PassState goes back to "None" so the next show does not reuse this outcome, and any open
    /// guide is closed.
    /// </summary>
    protected override void OnClose()
    {
        passInfo = null;
        UIManager.Instance.CloseUI<UIGuide>();
        UITool.Instance.PassState = "None";
        base.OnClose();
    }

    /// <summary>
    /// Every frame this raises one reward label and fills the stars in sequence.
    /// </summary>
    private void Update()
    {
        if (risingTopTextIndex < dictTopText.Count)
        {
            // A label climbs 140 units per second from y = 0 until it passes 150, which takes
            // about 1.07 s. It is then blanked and hidden, and the next key starts. Three rewards
            // take about 3.2 s in all.
            if (dictTopText[risingTopTextIndex].transform.localPosition.y <= 150f)
            {
                Helper.SetActiveSelf(dictTopText[risingTopTextIndex].gameObject, true);
                topTextPos.y += Time.deltaTime * 140;
                dictTopText[risingTopTextIndex].transform.localPosition = topTextPos;
            }
            else
            {
                dictTopText[risingTopTextIndex].text = "";
                topTextPos.y = 0;
                Helper.SetActiveSelf(dictTopText[risingTopTextIndex].gameObject, false);
                risingTopTextIndex++;
            }
        }

        // Escape works only while GetPanelVis reports false. It leaves the same way as the forward
        // button's plain branch, but never shows a story.
        if (Input.GetKeyUp(KeyCode.Escape) && !UIManager.Instance.GetPanelVis())
        {
            Close();
            UIMask.Instance.ResetFirstMask(true);
            SceneWraper.Quit();
            UIManager.Instance.CloseUI<Fight>();
            UIManager.Instance.ShowUI<Main>();

            if (UITool.Instance.ByWhatInto == "BigMap")
            {
                UIManager.Instance.ShowUI<BigMap>();
            }
            else if (UITool.Instance.ByWhatInto == "SmallMap")
            {
                UIManager.Instance.ShowUI<SmallMap>();
            }
        }

        // Only the PassSuccess path shows these sliders, through SetStar, so the fill runs only on
        // that path. Each slider gains 1/0.4 per second, about 0.4 s to fill. The second starts
        // only once the first reaches 1, and the third once the second does, about 1.2 s in all.
        if (levelStar[0].gameObject.activeSelf)
        {
            levelStar[0].sliderValue += Time.deltaTime / 0.4f;

            if (levelStar[0].sliderValue >= 1.0f)
            {
                levelStar[1].sliderValue += Time.deltaTime / 0.4f;
            }

            if (levelStar[1].sliderValue >= 1.0f)
            {
                levelStar[2].sliderValue += Time.deltaTime / 0.4f;
            }
        }
    }

    #region IXMediator 成员

    /// <summary>
    /// This message has to arrive before "NPCDie_G", because the handler calls Show only when
    /// rewardList is set.
    /// </summary>
    public void RefreshMediator(string key, object param)
    {
        switch (key)
        {
            case "EventReward":
                rewardList = null;
                accompInfo = (AccomplishInfo)param;
                rewardList = accompInfo.RewardVOS;
                break;
        }
    }

    /// <summary>
    /// Handles the NPC death that ends a normal stage. It closes the fight UI and records success,
    /// so later OnShow and InitData take the PassSuccess branches.
    /// </summary>
    private void HandleEventGlobal(string key, object param)
    {
        switch (key)
        {
            case "NPCDie_G":
                UIManager.Instance.CloseUI<Fight>();
                UITool.Instance.PassState = "PassSuccess";

                // If the small pass has an after-plot (AfterPlotId is not -1), plot 2 opens
                // instead of this panel. The success music plays either way.
                if (XDB.DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).AfterPlotId != -1)
                {
                    UIManager.Instance.MutexFirstUI<Plot>(new Plot.ChoosePlot()
                    {
                        ID = 2,
                    });
                }
                else
                {
                    if (null != rewardList)
                    {
                        Show();
                    }
                }

                SetSuccessMusic(true);
                break;
        }
    }

    #endregion

    #region 自定义方法

    /// <summary>
    /// 当界面弹出时初始化
    /// </summary>
    private void InitData()
    {
        // Resets every row, star and award count, then fills the panel on one of two paths:
        // challenge ("ElseMode") or normal stage.
        Helper.SetActiveSelf(toTopRewardText.gameObject, false);

        for (int i = 0; i < levelStar.Length; i++)
        {
            levelStar[i].sliderValue = 0;
            Helper.SetActiveSelf(levelStar[i].gameObject, false);
        }

        // The loops assume at least five row labels and four award labels.
        for (int i = 0; i < 5; i++)
        {
            remarkInfo[i].text = "";
            levelInfo[i].text = "";
            Helper.SetActiveSelf(levelInfo[i].transform.parent.gameObject, true);
        }
        for (int i = 0; i < 4; i++)
        {
            awardNum[i].text = "";
            Helper.SetActiveSelf(awardNum[i].gameObject, false);
        }
        // The next button is hidden from level 89 upward, so no stage follows.
        if (UITool.Instance.SmallMapLevel >= 89)
        {
            Helper.SetActiveSelf(next.gameObject, false);
        }
        else
        {
            Helper.SetActiveSelf(next.gameObject, true);
        }
        uigrid_but.Reposition();

        if (passInfo != null && passInfo.By == "ElseMode")
        {
            // The outcome is checked twice on this path. This first check sets the music, the lose
            // panel and the title sprite, and ChallengeLose also moves the grid and the lose
            // panel.
            if (UITool.Instance.PassState == "ChallengeSuccess")
            {
                SetSuccessMusic(true);
                Helper.SetActive(losePanel.gameObject, false);
                recordName.spriteName = "Icon_tiaozhanchenggong";
            }
            else if (UITool.Instance.PassState == "ChallengeLose")
            {
                SetSuccessMusic(false);
                Helper.SetActive(losePanel.gameObject, true);
                uiGrid.transform.localPosition = new Vector3(-90f, 200f, 0f);
                losePanel.transform.localPosition = new Vector3(0f, -200f, -151f);
                recordName.spriteName = "Icon_tiaozhanshibai";
            }
			
            Helper.SetActiveSelf(elsePanel.gameObject, true);
            uigrid_but.Reposition();

            if (UITool.Instance.PassState == "ChallengeSuccess")
            {
                SetSuccessMusic(true);
                Helper.SetActive(losePanel.gameObject, false);
                // On challenge success, the rewards come from InfiniteSceneRewardVO and replace
                // any list from the mediator.
                rewardList = InfiniteSceneRewardVO.GetReward();
                SetAward();
            }
            else
            {
                Helper.SetActiveSelf(awardPanel.gameObject, false);
            }
			
            infoPanel.transform.localPosition = new Vector3(0f, -70f, -151f);
            Helper.SetActiveSelf(levelInfo[3].transform.parent.gameObject, true);
            Helper.SetActiveSelf(levelInfo[4].transform.parent.gameObject, true);

            if (remarkInfo[0] != null) //关卡信息
            {
                remarkInfo[0].text = "酷跑距离:"; //跑酷距离
            }
            if (remarkInfo[1] != null)
            {
                remarkInfo[1].text = "获得金币:"; //获得金币
            }
            if (remarkInfo[2] != null)
            {
                remarkInfo[2].text = "获得红魂:";
            }
            if (remarkInfo[3] != null)
            {
                remarkInfo[3].text = "获得蓝魂:";
            }
            if (remarkInfo[4] != null)
            {
                remarkInfo[4].text = "攻陷层数:";
            }
            // ByMode picks the visible rows: FIGHT shows red and blue souls, BATTLE adds distance,
            // COIN shows coins only, and KILL shows floors only.
            if (UITool.Instance.ByMode == SceneMode.FIGHT)
            {
                if (levelInfo[2] != null) //获取魂数值
                {
                    levelInfo[2].text = "" + passInfo.GetRedsoul; //获取红魂数量
                }
                if (levelInfo[3] != null)
                {
                    levelInfo[3].text = "" + passInfo.GetBluesoul; //获取蓝魂数量
                }

                Helper.SetActiveSelf(levelInfo[0].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[1].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[4].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[2].transform.parent.gameObject, true);
                Helper.SetActiveSelf(levelInfo[3].transform.parent.gameObject, true);
            }
            else if (UITool.Instance.ByMode == SceneMode.BATTLE)
            {
                if (levelInfo[0] != null)
                {
                    levelInfo[0].text = passInfo.GetRunDistance+"米"; //获取跑酷距离
                }
                if (levelInfo[2] != null)
                {
                    levelInfo[2].text = "" + passInfo.GetRedsoul;
                }
                if (levelInfo[3] != null)
                {
                    levelInfo[3].text = "" + passInfo.GetBluesoul;
                }
                Helper.SetActiveSelf(levelInfo[0].transform.parent.gameObject, true);
                Helper.SetActiveSelf(levelInfo[1].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[4].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[2].transform.parent.gameObject, true);
                Helper.SetActiveSelf(levelInfo[3].transform.parent.gameObject, true);
            }
            else if (UITool.Instance.ByMode == SceneMode.COIN)
            {
                if (levelInfo[1] != null)
                {
                    levelInfo[1].text = "" + passInfo.GetCoin; //获取金币数量
                }
                Helper.SetActiveSelf(levelInfo[0].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[2].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[3].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[4].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[1].transform.parent.gameObject, true);
            }
            else if (UITool.Instance.ByMode == SceneMode.KILL)
            {
                if (levelInfo[4] != null)
                {
                    levelInfo[4].text = "" + passInfo.GetLevel; //获取击杀层数
                }
                Helper.SetActiveSelf(levelInfo[0].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[2].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[3].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[1].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[4].transform.parent.gameObject, true);
            }
            // These checks run after the mode switch and can hide rows it just showed. For
            // example, BATTLE with GetRunDistance 0 still hides the distance row.
            if (passInfo.GetRunDistance <= 0)
            {
                Helper.SetActiveSelf(levelInfo[0].transform.parent.gameObject, false);
            }
            if (passInfo.GetCoin <= 0)
            {
                Helper.SetActiveSelf(levelInfo[1].transform.parent.gameObject, false);
            }
            if (passInfo.GetRedsoul <= 0)
            {
                Helper.SetActiveSelf(levelInfo[2].transform.parent.gameObject, false);
            }
            if (passInfo.GetBluesoul <= 0)
            {
                Helper.SetActiveSelf(levelInfo[3].transform.parent.gameObject, false);
            }
            if (passInfo.GetLevel <= 0)
            {
                Helper.SetActiveSelf(levelInfo[4].transform.parent.gameObject, false);
            }
            // Repositioning after the visibility changes lets the grid close the gaps left by
            // hidden rows.
            uiGrid.Reposition();
        }
        else
        {
            // A normal stage uses three rows: run time, battle time and hurt count.
            if (UITool.Instance.PassState == "PassSuccess")
            {
                Helper.SetActiveSelf(levelInfo[3].transform.parent.gameObject, false);
                Helper.SetActiveSelf(levelInfo[4].transform.parent.gameObject, false);
                SetSuccessMusic(true);
                Helper.SetActive(losePanel.gameObject, false);
                uiGrid.transform.localPosition = new Vector3(-172.5f, 145f, 0f);
                Helper.SetActiveSelf(elsePanel.gameObject, true);
                recordName.spriteName = "Icon_tongguanchenggong";

                // All award slots are hidden first, and SetAward re-shows only those that get an
                // icon.
                for (int i = 0; i < awardIcon.Length; i++)
                {
                    Helper.SetActiveSelf(awardIcon[i].transform.parent.gameObject, false);
                }
                SetAward();
                infoPanel.transform.localPosition = new Vector3(0f, -50f, -151f);

                if (remarkInfo[0] != null) //关卡信息
                {
                    remarkInfo[0].text = "酷跑时间:";
                }
                if (remarkInfo[1] != null)
                {
                    remarkInfo[1].text = "击杀时间:";
                }
                if (remarkInfo[2] != null)
                {
                    remarkInfo[2].text = "受伤次数:";
                }

                // Passes the three star flags from the accomplishment to SetStar.
                SetStar(accompInfo.Stars);

                if (accompInfo != null)
                {
                    if (levelInfo[0] != null)
                    {
                        // The int cast drops fractions, so 12.9 seconds shows as "12秒".
                        levelInfo[0].text = (int)accompInfo.RunTime + "秒";//获取酷跑时间
                    }
                    if (levelInfo[1] != null)
                    {
                        levelInfo[1].text = (int)accompInfo.BattleTime + "秒";//获取战斗时间时间
                    }
                    if (levelInfo[2] != null)
                    {
                        levelInfo[2].text = accompInfo.HurtCount + "次";//受伤次数
                    }
                }
                uiGrid.Reposition();
            }
            else if (UITool.Instance.PassState == "PassLose")
            {
                // On a loss, elsePanel is hidden, so no stats or rewards appear, and only the lose
                // panel shows.
                SetSuccessMusic(false);
                Helper.SetActive(losePanel.gameObject, true);
                losePanel.transform.localPosition = new Vector3(0f, -95f, -151f);
                Helper.SetActiveSelf(elsePanel.gameObject, false);
                recordName.spriteName = "Icon_tongguanshibai";
            }
        }
    }

    /// <summary>
    /// With fewer than three flags nothing is shown, so the sliders stay hidden and Update does not
    /// fill them. Otherwise all three sliders appear, and the filled sprite shows only where its
    /// flag is true.
    /// </summary>
    private void SetStar(params bool[] star)
    {
        if (star.Length < 3)
            return;
        for (int i = 0; i < 3; i++)
        {
            Helper.SetActiveSelf(levelStar[i].gameObject, true);
            if (star[i])
            {
                Helper.SetActiveSelf(levelStarValue[i].gameObject, true);
            }
            else
            {
                Helper.SetActiveSelf(levelStarValue[i].gameObject, false);
            }
        }
    }

    /// <summary>
    /// Forward leaves the stage. At progress 29, 59 or 89 it plays story 2, 3 or 4 once each,
    /// marked by IsGuide 12 to 14; in that case Main and the maps are not opened here.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go == forward)
        {
            Close();
            UIMask.Instance.ResetFirstMask(true);
            SceneWraper.Quit();
            UIManager.Instance.CloseUI<Fight>();

            if (sceneProxy.CurrentProgressMap2 == 29 && GuideVo.IsGuide[12] == 0)
            {
                UIManager.Instance.ShowUI<UIStory>(new UIStory.SetProperty()
                {
                    ID = 2,
                });
                GuideVo.IsGuide[12] = 1;
                GuideVo.Save();
            }
            else if (sceneProxy.CurrentProgressMap2 == 59 && GuideVo.IsGuide[13] == 0)
            {
                UIManager.Instance.ShowUI<UIStory>(new UIStory.SetProperty()
                {
                    ID = 3,
                });
                GuideVo.IsGuide[13] = 1;
                GuideVo.Save();
            }
            else if (sceneProxy.CurrentProgressMap2 == 89 && GuideVo.IsGuide[14] == 0)
            {
                UIManager.Instance.ShowUI<UIStory>(new UIStory.SetProperty()
                {
                    ID = 4,
                });
                GuideVo.IsGuide[14] = 1;
                GuideVo.Save();
            }
            else
            {
                UIManager.Instance.ShowUI<Main>();

                if (UITool.Instance.ByWhatInto == "BigMap")
                {
                    UIManager.Instance.ShowUI<BigMap>();
                }
                else if (UITool.Instance.ByWhatInto == "SmallMap")
                {
                    UIManager.Instance.ShowUI<SmallMap>();
                }
            }
        }

        // This is a separate if from the forward check, and it acts only when the stage was
        // entered from SmallMap.
        if (go == next.gameObject)
        {
            if (UITool.Instance.ByWhatInto == "SmallMap")
            {
                // The level goes up before the map reopens. Reaching 30 sets BigMapLevel 1 and
                // reaching 60 sets 2, and then FightBefore opens for the new level.
                UITool.Instance.SmallMapLevel++;
                Close();
                UIMask.Instance.ResetFirstMask(true);
                SceneWraper.Quit();
                UIManager.Instance.CloseUI<Fight>();
                if (UITool.Instance.SmallMapLevel == 30)
                {
                    UITool.Instance.BigMapLevel = 1;
                }
                else if (UITool.Instance.SmallMapLevel == 60)
                {
                    UITool.Instance.BigMapLevel = 2;
                }
                UIManager.Instance.ShowUI<Main>();
                UIManager.Instance.ShowUI<SmallMap>();
                UIManager.Instance.MutexFirstUI<FightBefore>();
            }
        }
        else if (go == strengthenRune.gameObject)
        {
            // Each upgrade button leaves the stage and opens Main, SmallMap and its own screen,
            // whatever ByWhatInto holds.
            Quit();
            UIManager.Instance.ShowUI<Main>();
            UIManager.Instance.ShowUI<SmallMap>();
            UIManager.Instance.ShowUI<Rune>();
        }
        else if (go == strengthenSkill.gameObject)
        {
            Quit();
            UIManager.Instance.ShowUI<Main>();
            UIManager.Instance.ShowUI<SmallMap>();
            UIManager.Instance.ShowUI<Skill>();
        }
        else if (go == strengthenGun.gameObject)
        {
            Quit();
            UIManager.Instance.ShowUI<Main>();
            UIManager.Instance.ShowUI<SmallMap>();
            UIManager.Instance.ShowUI<Weapon>();
        }
    }

    /// <summary>
    /// The teardown shared by the upgrade buttons. Forward, next and Escape repeat the same four
    /// steps inline.
    /// </summary>
    private void Quit()
    {
        Close();
        UIMask.Instance.ResetFirstMask(true);
        SceneWraper.Quit();
        UIManager.Instance.CloseUI<Fight>();
    }

    /// <summary>
    /// Clones the hidden template label under the same parent and scale. The clone starts at y = 0
    /// and hidden, and Update reveals it when its key comes up, so labels rise in reward order.
    /// </summary>
    private void InitTopText(string text)
    {
        GameObject go = Instantiate(toTopRewardText.gameObject) as GameObject;
        UILabel label = go.GetComponent<UILabel>();
        label.transform.parent = toTopRewardText.transform.parent;
        label.gameObject.SetActive(true);
        label.transform.localScale = toTopRewardText.transform.localScale;
        label.transform.localPosition = Vector3.zero;

        dictTopText.Add(topTextIter, label);

        if (dictTopText[topTextIter] != null)
        {
            dictTopText[topTextIter].text = text;
            topTextPos.y = 0;
            dictTopText[topTextIter].transform.localPosition = topTextPos;
            Helper.SetActiveSelf(dictTopText[topTextIter].gameObject, false);
        }

        topTextIter++;
    }

    /// <summary>
    /// Fills up to four reward slots, and for each one queues a rising "name*count" label.
    /// </summary>
    private void SetAward()
    {
        Helper.SetActiveSelf(awardPanel.gameObject, rewardList.Count == 0 ? false : true);

        Icon icon = null;
        string spriteName = string.Empty;
        if (rewardList != null)
        {
            for (int i = 0; i < rewardList.Count && i < 4; i++)
            {
                RewardVo rewardVo = (RewardVo)rewardList[i];
                icon = XDB.DBFacade.Instance.IconDB.Get(XDB.DBFacade.Instance.StuffDB.Get(rewardVo.ID).Icon);
                
                //奖励道具顶部提示
                InitTopText(XDB.DBFacade.Instance.StuffDB.Get(rewardVo.ID).Name + "*" + rewardVo.Count);
                
                if (icon != null)
                {
                    spriteName = icon.IconPath;
                    if (spriteName != string.Empty)
                    {
                        // Keeps the text after the first "/", so "a/b" becomes "b". With no "/",
                        // IndexOf gives -1, the start index is 0, and the whole path is kept.
                        spriteName = spriteName.Substring(spriteName.IndexOf("/") + 1);
                        awardIcon[i].spriteName = spriteName;
                        Helper.SetActiveSelf(awardIcon[i].gameObject.transform.parent.gameObject, true);
                    }                    
                }

                if (awardNum[i] != null)
                {
                    // The count label moves 6 units left for each extra digit: "7" sits at x = 2,
                    // "25" at -4 and "100" at -10. Six or more digits keep the previous position.
                    awardNum[i].text = "" + rewardVo.Count;
                    if (awardNum[i].text.Length == 1)
                    {
                        awardNum[i].transform.localPosition = new Vector3(2, 0, 0);
                    }
                    else if (awardNum[i].text.Length == 2)
                    {
                        awardNum[i].transform.localPosition = new Vector3(-4, 0, 0);
                    }
                    else if (awardNum[i].text.Length == 3)
                    {
                        awardNum[i].transform.localPosition = new Vector3(-10, 0, 0);
                    }
                    else if (awardNum[i].text.Length == 4)
                    {
                        awardNum[i].transform.localPosition = new Vector3(-16, 0, 0);
                    }
                    else if (awardNum[i].text.Length == 5)
                    {
                        awardNum[i].transform.localPosition = new Vector3(-22, 0, 0);
                    }
                    Helper.SetActiveSelf(awardNum[i].gameObject, true);
                }
            }
        }

        // Hides the slots past the reward count. With more than four rewards this loop does not
        // run.
        for (int i = rewardList.Count; i < 4; i++)
        {
            Helper.SetActiveSelf(awardIcon[i].gameObject.transform.parent.gameObject, false);
        }
    }

    /// <summary>
    /// Loads and plays the success or lose clip on each call. On challenge success InitData calls
    /// it twice, so the clip restarts.
    /// </summary>
    private void SetSuccessMusic(bool isSuccess)
    {
        if (AudioBack != null)
        {
            if (isSuccess)
                AudioBack.clip = ResourceWraper.Load<AudioClip>("Audio/PassSuccess");
            else
                AudioBack.clip = ResourceWraper.Load<AudioClip>("Audio/PassLose");
            AudioBack.Play();
        }
    }
    #endregion

}
