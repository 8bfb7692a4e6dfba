/*
 * Shows a plot of up to twelve lines as a dialogue that alternates between two panels, then hands
 * control back to the level flow. OnShow resets every counter and flag and calls InitData.
 * InitData packs the plot's talk lines, speaker-name sprites and head textures into three
 * dictionaries keyed from zero, then fills the begin panel with entry 0. Each click on the
 * background or a panel back advances iter and writes the next entry into the other panel, so
 * begin and next take turns. When Update sees iter reach talkMax, ID 1 calls Over and ID 2 raises
 * UITool's IsAfterPlotOver flag, which Update turns into the PassLevel screen.
 */
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using XDB;
using XMVC;
using XSocketClient;
using XUtility;

public class Plot : UIBase
{
    /// <summary>
    /// Passed as the show parameter: ID 1 plays the level's BeforePlotId and leads to Over, while
    /// ID 2 plays its AfterPlotId and leads to PassLevel.
    /// </summary>
    public class ChoosePlot
    {
        public int ID;
    }
    #region [Field]

    #region [Add UI Object Here]
    [SerializeField]
    private UITexture beginHead;
    [SerializeField]
    private UITexture nextHead;
    [SerializeField]
    private UISprite beginName;
    [SerializeField]
    private UISprite nextName;
    [SerializeField]
    private UILabel beginTalk;
    [SerializeField]
    private UILabel nextTalk;
    [SerializeField]
    private UIPanel nextPanel;
    [SerializeField]
    private UISprite beginBack;
    [SerializeField]
    private UISprite nextBack;
    [SerializeField]
    private GameObject skip;
    [SerializeField]
    private GameObject background;
    #endregion

    /// <summary>
    /// Talk lines keyed 0 to talkMax-1 in slot order; empty slots add nothing, so the keys stay
    /// contiguous.
    /// </summary>
    private Dictionary<int, string> dictTalk;
    /// <summary>
    /// Speaker sprite names ("Name_" plus the table name) and head paths are keyed contiguously
    /// like dictTalk but counted separately. An index can therefore meet a different talk line when
    /// a slot has no icon row or no name.
    /// </summary>
    private Dictionary<int, string> dictName;
    private Dictionary<int, string> dictHead;
    /// <summary>
    /// True only from InitData until the first advancing click, and only that click makes the next
    /// panel visible.
    /// </summary>
    private bool isStart = false;
    /// <summary>
    /// Gates Update. InitData sets it, and the skip and level-83 paths set it too so an after-plot
    /// can end.
    /// </summary>
    private bool isInitOver = false;
    /// <summary>
    /// Turn flags: isNextTalkOver means the next panel holds the latest line, so the following odd
    /// click writes to begin; isBeginTalkOver is the reverse case for even clicks.
    /// </summary>
    private bool isBeginTalkOver = false;
    private bool isNextTalkOver = false;
    private int talkMax = 0;
    /// <summary>
    /// Index of the line last shown. It rises by one per advancing click, and reaching talkMax ends
    /// the plot.
    /// </summary>
    private int iter = 0;
    private int iterName = 0;
    private int iterHead = 0;
    /// <summary>
    /// Its parity picks the panel: even counts write into the next panel, odd counts into the begin
    /// panel.
    /// </summary>
    private int clickCount = 0;
    PlayerInfoVO playVO = null;
    private int nameCount = 0;

    private ChoosePlot choosePlot = null;

    #region key Dic
    /// <summary>
    /// Mediator Key
    /// </summary>
    private static Dictionary<string, int> mediatorKeyDic;
    #endregion //key Dic

    #endregion //Field

    #region [Init UI Event]

    /// <summary>
    /// Runs once: builds the dictionaries, routes clicks from all four targets to the one OnClick,
    /// subscribes to scene-load start and hides the panel until it is shown.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        #region [Init Data]
        dictTalk = new Dictionary<int, string>();
        dictName = new Dictionary<int, string>();
        dictHead = new Dictionary<int, string>();
        #endregion

        UIEventListener.Get(skip).RegisterClick(OnClick);
        UIEventListener.Get(background).RegisterClick(OnClick);
        UIEventListener.Get(beginBack.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(nextBack.gameObject).RegisterClick(OnClick);

        #region[Global UI Message registration Add UI Handle Here]
        GlobalMessageRouter.Instance.Subscribe("Load_Scene_Start_G", HandleEventGlobal);
        #endregion

        this.Close();
    }
    #endregion

    #region [Show\Close UI Event]

    protected override void OnShow()
    {
        base.OnShow();
        // A null param leaves choosePlot null, so no plot id is chosen and neither ending path
        // runs.
        choosePlot = (ChoosePlot)this.param;

        if (null != nextPanel)
        {
            nextPanel.alpha = 0;
        }

        // All state from the previous showing is cleared first, because InitData uses Add and
        // would collide with old keys.
        dictTalk.Clear();
        dictHead.Clear();
        dictName.Clear();
        isStart = false;
        isInitOver = false;
        isBeginTalkOver = false;
        isNextTalkOver = false;
        iter = 0;
        talkMax = 0;
        iterName = 0;
        iterHead = 0;
        nameCount = 0;
        clickCount = 0;

        //init data
        InitData();
    }
    protected override void OnClose()
    {
        choosePlot = null;

        base.OnClose();
    }

    #endregion

    #region [Update UI Event]

    void Update()
    {
        if (false == isInitOver)
        {
            return;
        }

        // A talkMax of 0 never ends here. Example: three lines give talkMax 3, and the third
        // advancing click makes iter 3 and ends the plot while the last line is still on screen.
        if (0 != talkMax && iter == talkMax)
        {
            if (null != choosePlot)
            {
                if (choosePlot.ID == 1)
                {
                    Over();
                }
                else if (choosePlot.ID == 2)
                {
                    UITool.Instance.IsAfterPlotOver = true;
                }
            }
        }

        // The flag is handled in the same frame for ID 2, and also when skip or the level-83
        // shortcut set it; it is cleared first so PassLevel opens once.
        if (UITool.Instance.IsAfterPlotOver)
        {
            UITool.Instance.IsAfterPlotOver = false;
            UITool.Instance.PassState = "PassSuccess";
            Close();
            UIManager.Instance.ShowUI<PassLevel>();
        }
    }
    #endregion

    #region Internal UI Event
    /// <summary>
    /// On scene-load start it closes Main and SmallMap; every other key is ignored.
    /// </summary>
    private void HandleEventGlobal(string key, object param)
    {
        switch (key)
        {
            case "Load_Scene_Start_G":
                {
                    UIManager.Instance.CloseUI<Main>();
                    UIManager.Instance.CloseUI<SmallMap>();
                }
                break;
            default:
                break;
        }
    }
    #endregion

    #region Private Function

    /// <summary>
    /// 读取剧情对话内容
    /// </summary>
    private void InitData()
    {
        // The player info is fetched once and kept across showings.
        if (null == playVO)
        {
            PlayerInfoProxy playerProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            if (null != playerProxy)
            {
                playVO = playerProxy.PlayerInfo;
            }
        }

        int slashIndex = -1;
        Icon icon = null;
        string talk = string.Empty;
        string speakerName = string.Empty;
        string headPath = string.Empty;
        int headCount = 0;
        int id = -1;

        //choose id
        if (null != choosePlot)
        {
            // Both ids come from the SmallPassDB row for the current SmallMapLevel; id stays -1
            // for any other case, and then the slot loop reads nothing.
            if (choosePlot.ID == 1)
            {
                id = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).BeforePlotId;
            }
            else if (choosePlot.ID == 2)
            {
                id = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).AfterPlotId;
            }
        }

        // Reads twelve fixed slots of the plot row. While id is set, each slot reassigns talk,
        // name and icon, so nothing carries over between slots.
        for (int i = 0; i < 12; i++)
        {
            if (-1 != id)
            {
                talk = DBFacade.Instance.PlotDB.Get(id).Contentss[i];
                speakerName = DBFacade.Instance.PlotDB.Get(id).Names[i];
                icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.PlotDB.Get(id).HeadIds[i]);
            }

            if (null != icon)
            {
                headPath = icon.IconPath;

                if (headPath != string.Empty)
                {
                    // Keeps the part after the first slash, e.g. "Icon/Hero01" gives "Hero01".
                    // With no slash, IndexOf gives -1, the start becomes 0 and the whole path is
                    // kept.
                    slashIndex = headPath.IndexOf("/");
                    headPath = headPath.Substring(slashIndex += 1);
                    dictHead.Add(headCount, headPath);
                    headCount++;
                }

                // Names, like heads, are collected only for slots that have an icon row.
                if (speakerName != string.Empty)
                {
                    dictName.Add(nameCount, "Name_" + speakerName);
                    nameCount++;
                }

                headPath = string.Empty;
                speakerName = string.Empty;
            }

            // Empty slots add no talk line, so talkMax counts only non-empty lines.
            if (false == string.IsNullOrEmpty(talk))
            {
                dictTalk.Add(talkMax, talk);
                talkMax++;
                talk = string.Empty;
            }
        }

        if (null != beginTalk)
        {
            beginTalk.text = dictTalk[0];
        }

        if (null != beginName) {
            if (dictName.ContainsKey(0))
            {
                beginName.spriteName = dictName[0];
            }    
        }

        if (null != beginHead)
        {
            beginHead.mainTexture = ResourceWraper.Load<Texture>("HeadImage/" + dictHead[0]);
        }

        // Both flags are set last, so Update and the first click act only after the maps are
        // complete.
        isStart = true;
        isInitOver = true;
    }

    /// <summary>
    /// Ends a before-plot only when the level row exists: it resets the first mask, closes the
    /// panel and sends CommandChooseLevel with the level number.
    /// </summary>
    private void Over()
    {
        SmallPass smallPass = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel);
        if (null != smallPass)
        {
            UIMask.Instance.ResetFirstMask(false);
            Close();
            XApplication.GetInstance().SendNotification("CommandChooseLevel", UITool.Instance.SmallMapLevel);
        }
    }
    #endregion

    #region [Internal Self Event]
    private void OnClick(GameObject go)
    {
        // Skip ends at once. ID 1 goes through Over. ID 2 sets isInitOver, which Update needs
        // before it runs, and raises the flag that Update turns into PassLevel.
        if (skip == go)
        {
            if (null != choosePlot)
            {
                if (choosePlot.ID == 1)
                {
                    Over();
                }
                else if (choosePlot.ID == 2)
                {
                    isInitOver = true;
                    UITool.Instance.IsAfterPlotOver = true;
                }
            }
        }
        else if (background == go || beginBack.gameObject == go || nextBack.gameObject == go)
        {
            #region [! Just For Plot !]
            // For SmallMapLevel 83, an after-plot ends on any background or panel click without
            // showing further lines.
            if (83 == UITool.Instance.SmallMapLevel && 2 == choosePlot.ID)
            {
                isInitOver = true;
                UITool.Instance.IsAfterPlotOver = true;
                return;
            }
            #endregion

            if (0 == clickCount % 2)
            {
                // The first click fills the next panel from index 1 of each map that has one, so a
                // plot of a single line, name or head still reaches its end.
                if (isStart)
                {
                    nextPanel.alpha = 1;
                    if (++iter < dictTalk.Count)
                    {
                        nextTalk.text = dictTalk[iter];
                    }
                    if (++iterName < dictName.Count)
                    {
                        nextName.spriteName = dictName[iterName];
                    }
                    if (++iterHead < dictHead.Count)
                    {
                        nextHead.mainTexture = ResourceWraper.Load<Texture>("HeadImage/" + dictHead[iterHead]);
                    }
                    isStart = false;
                    isNextTalkOver = true;
                }
                else
                {
                    // Writes only when the begin panel took the last line, which keeps the two
                    // panels in turn.
                    if (isBeginTalkOver)
                    {
                        // Each map advances its own index. Once an index passes its last entry,
                        // the panel keeps its old content for that map.
                        if (++iter < dictTalk.Count)
                        {
                            nextTalk.text = dictTalk[iter];
                        }

                        //切换下一个角色
                        if (++iterName < dictName.Count)
                        {
                            nextName.spriteName = dictName[iterName];
                        }

                        //切换下一个角色头像
                        if (++iterHead < dictHead.Count)
                        {
                            nextHead.mainTexture = ResourceWraper.Load<Texture>("HeadImage/" + dictHead[iterHead]);
                        }

                        isBeginTalkOver = false;
                        isNextTalkOver = true;
                    }
                }
            }
            else
            {
                // The odd click writes into the begin panel only after the next panel took the
                // previous line.
                if (isNextTalkOver)
                {
                    if (++iter < dictTalk.Count)
                    {
                        beginTalk.text = dictTalk[iter];
                    }

                    //切换下一个角色
                    if (++iterName < dictName.Count)
                    {
                        beginName.spriteName = dictName[iterName];
                    }

                    //切换下一个角色头像
                    if (++iterHead < dictHead.Count)
                    {
                        beginHead.mainTexture = ResourceWraper.Load<Texture>("HeadImage/" + dictHead[iterHead]);
                    }

                    isNextTalkOver = false;
                    isBeginTalkOver = true;

                }
            }
            // Counts every background or panel click that gets past the level-83 check, whether or
            // not a panel changed.
            clickCount++;
        }
    }
    #endregion
}
