/*
 * Runs a level-select map that shows 30 of 90 level buttons at a time, one region per index 0 to 2
 * taken from UITool.Instance.BigMapLevel. Init clones one level widget per mapLevel marker, links
 * each level index to its path-dot sprites, registers press and click handlers and the
 * purchase-result key, then closes the panel. Each OnShow loads star thresholds, activates the
 * matching region panel and has InitData fill icons, locks, labels, stars, guide prompts and the
 * reward chest through UpdateAward. Releasing a level opens FightBefore, or a purchase prompt for
 * level 11; that purchase result comes back through RefreshMediator. ShowLevel and ShowPath share
 * pathByLevel and pathCursor to light a level's path dot by dot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PureMVC.Patterns;
using System.Diagnostics;
using XGame;
using XMVC;
using XDB;
using XUtility;

public class SmallMap : UIBase, IXMediator {

    /// <summary>
    /// One panel per region, indexed like BigMapLevel (0 to 2). SwitchLevel activates only the
    /// matching panel, and OnDrag scrolls it.
    /// </summary>
    [SerializeField]
    private UIPanel[] mapPanel;

    /// <summary>
    /// Paired by index with mapPanel: OnDrag moves the panel whose background matches the dragged
    /// object.
    /// </summary>
    [SerializeField]
    private GameObject[] background;

    [SerializeField]
    private GameObject forward;

    /// <summary>
    /// Needs at least 90 entries, because Init places level widget i under the parent of
    /// mapLevel[i] and at its position.
    /// </summary>
    [SerializeField]
    private GameObject[] mapLevel;

    [SerializeField]
    private UILabel haveStar;

    [SerializeField]
    private UIImageButton reward;

    /// <summary>
    /// The firstLevelPath1 to 29 arrays hold the dot sprites of the path to level index 1 to 29.
    /// InitDictionary links each array to that index.
    /// </summary>
    [SerializeField]
    private UISprite[] firstLevelPath1;
    [SerializeField]
    private UISprite[] firstLevelPath2;
    [SerializeField]
    private UISprite[] firstLevelPath3;
    [SerializeField]
    private UISprite[] firstLevelPath4;
    [SerializeField]
    private UISprite[] firstLevelPath5;
    [SerializeField]
    private UISprite[] firstLevelPath6;
    [SerializeField]
    private UISprite[] firstLevelPath7;
    [SerializeField]
    private UISprite[] firstLevelPath8;
    [SerializeField]
    private UISprite[] firstLevelPath9;
    [SerializeField]
    private UISprite[] firstLevelPath10;
    [SerializeField]
    private UISprite[] firstLevelPath11;
    [SerializeField]
    private UISprite[] firstLevelPath12;
    [SerializeField]
    private UISprite[] firstLevelPath13;
    [SerializeField]
    private UISprite[] firstLevelPath14;
    [SerializeField]
    private UISprite[] firstLevelPath15;
    [SerializeField]
    private UISprite[] firstLevelPath16;
    [SerializeField]
    private UISprite[] firstLevelPath17;
    [SerializeField]
    private UISprite[] firstLevelPath18;
    [SerializeField]
    private UISprite[] firstLevelPath19;
    [SerializeField]
    private UISprite[] firstLevelPath20;
    [SerializeField]
    private UISprite[] firstLevelPath21;
    [SerializeField]
    private UISprite[] firstLevelPath22;
    [SerializeField]
    private UISprite[] firstLevelPath23;
    [SerializeField]
    private UISprite[] firstLevelPath24;
    [SerializeField]
    private UISprite[] firstLevelPath25;
    [SerializeField]
    private UISprite[] firstLevelPath26;
    [SerializeField]
    private UISprite[] firstLevelPath27;
    [SerializeField]
    private UISprite[] firstLevelPath28;
    [SerializeField]
    private UISprite[] firstLevelPath29;

    /// <summary>
    /// The secondLevelPath1 to 29 arrays map to level indices 31 to 59 in InitDictionary.
    /// </summary>
    [SerializeField]
    private UISprite[] secondLevelPath1;
    [SerializeField]
    private UISprite[] secondLevelPath2;
    [SerializeField]
    private UISprite[] secondLevelPath3;
    [SerializeField]
    private UISprite[] secondLevelPath4;
    [SerializeField]
    private UISprite[] secondLevelPath5;
    [SerializeField]
    private UISprite[] secondLevelPath6;
    [SerializeField]
    private UISprite[] secondLevelPath7;
    [SerializeField]
    private UISprite[] secondLevelPath8;
    [SerializeField]
    private UISprite[] secondLevelPath9;
    [SerializeField]
    private UISprite[] secondLevelPath10;
    [SerializeField]
    private UISprite[] secondLevelPath11;
    [SerializeField]
    private UISprite[] secondLevelPath12;
    [SerializeField]
    private UISprite[] secondLevelPath13;
    [SerializeField]
    private UISprite[] secondLevelPath14;
    [SerializeField]
    private UISprite[] secondLevelPath15;
    [SerializeField]
    private UISprite[] secondLevelPath16;
    [SerializeField]
    private UISprite[] secondLevelPath17;
    [SerializeField]
    private UISprite[] secondLevelPath18;
    [SerializeField]
    private UISprite[] secondLevelPath19;
    [SerializeField]
    private UISprite[] secondLevelPath20;
    [SerializeField]
    private UISprite[] secondLevelPath21;
    [SerializeField]
    private UISprite[] secondLevelPath22;
    [SerializeField]
    private UISprite[] secondLevelPath23;
    [SerializeField]
    private UISprite[] secondLevelPath24;
    [SerializeField]
    private UISprite[] secondLevelPath25;
    [SerializeField]
    private UISprite[] secondLevelPath26;
    [SerializeField]
    private UISprite[] secondLevelPath27;
    [SerializeField]
    private UISprite[] secondLevelPath28;
    [SerializeField]
    private UISprite[] secondLevelPath29;

    /// <summary>
    /// The thirdLevelPath1 to 29 arrays map to level indices 61 to 89 in InitDictionary.
    /// </summary>
    [SerializeField]
    private UISprite[] thirdLevelPath1;
    [SerializeField]
    private UISprite[] thirdLevelPath2;
    [SerializeField]
    private UISprite[] thirdLevelPath3;
    [SerializeField]
    private UISprite[] thirdLevelPath4;
    [SerializeField]
    private UISprite[] thirdLevelPath5;
    [SerializeField]
    private UISprite[] thirdLevelPath6;
    [SerializeField]
    private UISprite[] thirdLevelPath7;
    [SerializeField]
    private UISprite[] thirdLevelPath8;
    [SerializeField]
    private UISprite[] thirdLevelPath9;
    [SerializeField]
    private UISprite[] thirdLevelPath10;
    [SerializeField]
    private UISprite[] thirdLevelPath11;
    [SerializeField]
    private UISprite[] thirdLevelPath12;
    [SerializeField]
    private UISprite[] thirdLevelPath13;
    [SerializeField]
    private UISprite[] thirdLevelPath14;
    [SerializeField]
    private UISprite[] thirdLevelPath15;
    [SerializeField]
    private UISprite[] thirdLevelPath16;
    [SerializeField]
    private UISprite[] thirdLevelPath17;
    [SerializeField]
    private UISprite[] thirdLevelPath18;
    [SerializeField]
    private UISprite[] thirdLevelPath19;
    [SerializeField]
    private UISprite[] thirdLevelPath20;
    [SerializeField]
    private UISprite[] thirdLevelPath21;
    [SerializeField]
    private UISprite[] thirdLevelPath22;
    [SerializeField]
    private UISprite[] thirdLevelPath23;
    [SerializeField]
    private UISprite[] thirdLevelPath24;
    [SerializeField]
    private UISprite[] thirdLevelPath25;
    [SerializeField]
    private UISprite[] thirdLevelPath26;
    [SerializeField]
    private UISprite[] thirdLevelPath27;
    [SerializeField]
    private UISprite[] thirdLevelPath28;
    [SerializeField]
    private UISprite[] thirdLevelPath29;

    /// <summary>
    /// Template cloned 90 times in Init and hidden afterwards.
    /// </summary>
    [SerializeField]
    private LevelInfo levelPrefab;
    /// <summary>
    /// A single selection marker, moved under whichever level is selected.
    /// </summary>
    [SerializeField]
    private GameObject levelEffect;

    [SerializeField]
    private UISprite awardItem;
    [SerializeField]
    private UILabel awardNum;
    [SerializeField]
    private UISprite awardState;

    /// <summary>
    /// InitData sets its sprite when a mode guide fires and shows its parent. Leaving the screen by
    /// button or Escape hides the parent again.
    /// </summary>
    [SerializeField]
    private UISprite guideRemark;

    /// <summary>
    /// Scratch vector for OnDrag. Its x and z stay 0, so assigning it as localPosition also resets
    /// the panel's x and z to 0.
    /// </summary>
    private Vector3 panelPos = new Vector3(0, 0, 0);

    /// <summary>
    /// Keyed by global level index 0 to 89. Keys 0, 30 and 60 hold null because the first level of
    /// a region has no path.
    /// </summary>
    private Dictionary<int, UISprite[]> dictLevelPath = new Dictionary<int, UISprite[]>();
    /// <summary>
    /// Keyed by global level index 0 to 89, filled once in Init.
    /// </summary>
    private Dictionary<int, LevelInfo> levels = new Dictionary<int, LevelInfo>();

    private int preLevel;
    /// <summary>
    /// The level whose path ShowPath is animating. It stays -1 until ShowLevel starts an animation,
    /// and being a single field it tracks one animation at a time.
    /// </summary>
    private int pathByLevel = -1;

    /// <summary>
    /// Per level, the index of the next path dot ShowPath lights. Init sets 0 for every level
    /// except level 0, which has no path and gets -1.
    /// </summary>
    private int[] pathCursor = new int[90];

    private SceneProxy sceneProxy;

    /// <summary>
    /// Star thresholds per region from BigPassDB, one array per mode. InitData compares only the
    /// entry for region 0.
    /// </summary>
    private int[] coinNeedStar = new int[3];
    private int[] escapeNeedStar = new int[3];
    private int[] runeNeedStar = new int[3];
    private int[] killNeedStar = new int[3];

    /// <summary>
    /// Built by UpdateAward and shown by UIToTop after a reward click.
    /// </summary>
    private string tempRewardName = string.Empty;
    private int tempAwardStar = -1;
    private int tempAwardID = -1;
    private int tempAwardNum = -1;
    private int tempAwardFly = -1;
    /// <summary>
    /// Created the first time the reward button becomes enabled, then reused and only toggled.
    /// </summary>
    private GameObject rewardEffect;

    protected override void Init() {
        base.Init();

        // dictLevelPath must be filled before ShowLevel or ShowPath index into it.
        InitDictionary();
        UIEventListener listener = UIEventListener.Get(this.forward);
        listener.RegisterClick(OnClick);

        listener = UIEventListener.Get(this.reward.gameObject);
        listener.RegisterClick(OnClick);

        // Clearing first keeps Add from throwing on duplicate keys if Init runs again.
        levels.Clear();
        for (int i = 0; i < 90; i++) {
            // Each clone sits under the marker's parent at the marker's world position, with scale
            // reset to 1.
            GameObject go = Instantiate(levelPrefab.gameObject) as GameObject;
            go.transform.parent = mapLevel[i].transform.parent;
            go.transform.position = mapLevel[i].transform.position;
            go.transform.localScale = Vector3.one;

            LevelInfo level = go.GetComponent<LevelInfo>();
            levels.Add(i, level);
        }
        // The template is hidden only after all 90 clones exist, so the clones are copied from an
        // active object.
        Helper.SetActiveSelf(levelPrefab.gameObject, false);
        for (int i = 0; i < 90; i++) {
            listener = UIEventListener.Get(levels[i].ButtonGame);
            listener.RegisterPress(OnPress);

            if (i == 0) {
                pathCursor[i] = -1;
            }
            else {
                pathCursor[i] = 0;
            }
        }

        // Results of the purchase command arrive under this key and are handled in
        // RefreshMediator.
        XApplication.GetInstance().RegisterMediator(this, "EventBuyByRMBResult");

        // The screen starts hidden. All data is filled later, in OnShow.
        Close();
    }

    protected override void OnShow() {
        base.OnShow();

        // The "not yet reachable" state is hidden and the reward name cleared, so a name from an
        // earlier visit cannot reach UIToTop.
        Helper.SetActiveSelf(awardState.gameObject, false);
        tempRewardName = string.Empty;
        // The proxy is looked up once and cached for later shows.
        if (sceneProxy == null) {
            sceneProxy = (XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy);
        }

        BigPass bigPass = null;
        // Thresholds are read for all three regions. A missing row leaves that entry unchanged,
        // which is 0 on the first show and so passes every star check.
        for (int i = 0; i < 3; i++) {
            bigPass = DBFacade.Instance.BigPassDB.Get(i);
            if (bigPass != null) {
                coinNeedStar[i] = bigPass.CoinModeStar;
                escapeNeedStar[i] = bigPass.FightNeedStar;
                runeNeedStar[i] = bigPass.SoulNeedStar;
                killNeedStar[i] = bigPass.KillNeedStar;
            }
        }

        UITool.Instance.BigOrSmall = "SmallMap";

        // SwitchLevel runs before InitData and does nothing unless IsShowing is already true.
        SwitchLevel();

        InitData();
    }

    private void Update() {
        // Escape goes back to BigMap only when no panel is visible and no first or second panel is
        // open. It performs the same steps as the forward button in OnClick.
        if (Input.GetKeyUp(KeyCode.Escape) && !UIManager.Instance.GetPanelVis() && UIManager.Instance.CurrentFirstPanel == "None" && UIManager.Instance.CurrentSecondPanel == "None") {
            Helper.SetActive(guideRemark.transform.parent.gameObject, false);
            UIManager.Instance.CloseUI<SmallMap>();
            UIManager.Instance.ShowUI<BigMap>();
        }
    }

    public void RefreshMediator(string key, object param) {
        switch (key) {
            case "EventBuyByRMBResult":
                // param is unboxed as int, so the cast throws for any other type. A value of -1,
                // the same value BuyResult sends, unlocks level index 11.
                int res = (int)param;
                if (res == -1) {
                    levels[11].SetLock(false);
                }
                break;
        }
    }

    private void InitData() {
        string iconStr = string.Empty;
        int slashIndex = -1;
        Icon icon = null;

        // BigMapLevel 0, 1 or 2 gives curMaxLevel 30, 60 or 90. The region then spans curMaxLevel
        // - 30 to curMaxLevel - 1; for example, region 1 covers indices 30 to 59.
        int curMaxLevel = -1;
        if (UITool.Instance.BigMapLevel == 0) {
            curMaxLevel = 30;
        }
        else if (UITool.Instance.BigMapLevel == 1) {
            curMaxLevel = 60;
        }
        else if (UITool.Instance.BigMapLevel == 2) {
            curMaxLevel = 90;
        }

        SmallPass smallPass = null;
        for (int i = curMaxLevel - 30; i < curMaxLevel; i++) {
            smallPass = DBFacade.Instance.SmallPassDB.Get(i);
            if (smallPass != null) {
                icon = DBFacade.Instance.IconDB.Get(smallPass.Icon);
            }
            if (icon != null) {
                iconStr = icon.IconPath;
                if (iconStr != null) {
                    // The sprite base is the text after the first '/'. With no slash, IndexOf
                    // gives -1, the +1 makes it 0, and the whole path is kept. For example,
                    // "Level/L5" yields "L5_normal" and "L5_disable".
                    slashIndex = iconStr.IndexOf("/");
                    iconStr = iconStr.Substring(slashIndex += 1);
                    levels[i].SetIcon(iconStr + "_normal", iconStr + "_disable");
                    levels[i].SetLock(false);
                }
            }
        }

        // From progress 10 onward, level 11 stays locked until the scene purchase is recorded.
        if (sceneProxy.CurrentProgressMap2 >= 10) {
            levels[11].SetLock(!sceneProxy.IsBuyScene);
        }

        // The first-run guide points at the level 0 button, but only while level 0 is the selected
        // level.
        if (GuideVo.IsGuide[0] == 0 && UITool.Instance.SmallMapLevel == 0) {
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo(){ HandLocalpos = new Vector3(368f, -187f, 0f), ReceiveObj = levels[0].ButtonGame});
        }

        // The four mode guides below are checked in order, and each fires when its flag is 0 and
        // region 0's stars reach the mode threshold. When several fire, the last one decides the
        // remark sprite and the guide shown.
        if (GuideVo.IsGuide[7] == 0 && sceneProxy.StarNum[0] >= coinNeedStar[0]) {
            UITool.Instance.IsGuideCoinMode = true;
            guideRemark.spriteName = "Icon_jinbimoshi";
            Helper.SetActive(guideRemark.transform.parent.gameObject, true);
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo(){ HandLocalpos = new Vector3(455f, 215f, 0f), ReceiveObj = forward});
        }
        if (GuideVo.IsGuide[8] == 0 && sceneProxy.StarNum[0] >= escapeNeedStar[0]) {
            UITool.Instance.IsGuideEscapeMode = true;
            guideRemark.spriteName = "Icon_taoshengmoshi";
            Helper.SetActive(guideRemark.transform.parent.gameObject, true);
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo(){ HandLocalpos = new Vector3(455f, 215f, 0f), ReceiveObj = forward});
        }
        if (GuideVo.IsGuide[9] == 0 && sceneProxy.StarNum[0] >= runeNeedStar[0]) {
            UITool.Instance.IsGuideRuneMode = true;
            guideRemark.spriteName = "Icon_fuwenmoshi";
            Helper.SetActive(guideRemark.transform.parent.gameObject, true);
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo(){ HandLocalpos = new Vector3(455f, 215f, 0f), ReceiveObj = forward});
        }
        if (GuideVo.IsGuide[10] == 0 && sceneProxy.StarNum[0] >= killNeedStar[0]) {
            UITool.Instance.IsGuideKillMode = true;
            guideRemark.spriteName = "Icon_shalumoshi";
            Helper.SetActive(guideRemark.transform.parent.gameObject, true);
            UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo(){ HandLocalpos = new Vector3(455f, 215f, 0f), ReceiveObj = forward});
        }

        // The first level of each region is always labelled, with its 1-based number, in the
        // reachable colour, whatever the progress.
        levels[0].SetMark("1", new Color32(255, 255, 0, 125));
        levels[30].SetMark("31", new Color32(255, 255, 0, 125));
        levels[60].SetMark("61", new Color32(255, 255, 0, 125));
        // The loop starts one past the region's first level because that level has no path. Levels
        // beyond progress + 1 are greyed and disabled, and the rest go through ShowLevel. For
        // example, with progress 5, indices up to 5 appear at once, index 6 animates its path, and
        // index 7 onward is disabled.
        for (int i = curMaxLevel - 29; i < curMaxLevel; i++) {
            if (i > sceneProxy.CurrentProgressMap2 + 1) {
                levels[i].SetMark((string.Empty + (i + 1)), new Color32(105, 105, 105, 255));
                levels[i].SetEnable(false);
            }
            else {
                ShowLevel(i, 0.3f);
                levels[i].SetMark((string.Empty + (i + 1)), new Color32(255, 255, 0, 125));
            }
        }
        // Stars are set only for levels that have an entry in scenes. Other levels keep what the
        // widget already shows.
        for (int i = curMaxLevel - 30; i < curMaxLevel; i++) {
            if (sceneProxy.scenes.ContainsKey(i)) {
                levels[i].SetStar(sceneProxy.scenes[i].Stars);
            }
        }

        // The marker is placed even when the selected level belongs to another region. It sits
        // 0.04 world units above the level, and values of 90 or more hide it.
        if (UITool.Instance.SmallMapLevel < 90) {
            levelEffect.transform.parent = levels[UITool.Instance.SmallMapLevel].transform.parent;
            Vector3 pos = levels[UITool.Instance.SmallMapLevel].transform.position;
            pos.y += 0.04f;
            levelEffect.transform.position = pos;
            Helper.SetActiveSelf(levelEffect, true);
        }
        else {
            Helper.SetActiveSelf(levelEffect, false);
        }

        UpdateAward();
    }

    private void OnDrag(GameObject go, Vector2 delta) {
        for (int i = 0; i < 3; i++) {
            if (go == background[i]) {
                // Adds the vertical drag delta, then clamps localPosition.y to the range -940 to
                // 0. For example, y = -930 with a delta of -20 gives -950, which is set to -940.
                panelPos.y = delta.y;
                mapPanel[i].transform.localPosition += panelPos;
                if (mapPanel[i].transform.localPosition.y >= 0) {
                    panelPos.y = 0f;
                    mapPanel[i].transform.localPosition = panelPos;
                }
                else if (mapPanel[i].transform.localPosition.y <= -940f) {
                    panelPos.y = -940f;
                    mapPanel[i].transform.localPosition = panelPos;
                }
            }
        }
    }

    private void SwitchLevel() {
        // Panels are toggled only while the screen is showing.
        if (!IsShowing) {
            return;
        }
        for (int i = 0; i < 3; i++) {
            if (i == UITool.Instance.BigMapLevel) {
                Helper.SetActiveSelf(mapPanel[i].gameObject, true);
            } else {
                Helper.SetActiveSelf(mapPanel[i].gameObject, false);
            }
        }
    }

    private void ShowLevel(int level, float time) {
        // A negative time is ignored. In InitData only the single level at progress + 1 meets the
        // animate branch, so one animation starts per call.
        if (time < 0) {
            return;
        }
        if (level > sceneProxy.CurrentProgressMap2) {
            pathByLevel = level;
            // The first ShowPath call comes after 0.1 s, then one call every time seconds until
            // ShowPath cancels itself.
            InvokeRepeating("ShowPath", 0.1f, time);
        } else {
            // Levels at or below progress get every path dot lit at once and are enabled
            // immediately.
            for (int i = 0; i < dictLevelPath[level].Length; i++) {
                dictLevelPath[level][i].spriteName = "Icon_point_normal";
            }
            levels[level].SetEnable(true);
            preLevel = level;
        }
    }

    private void ShowPath() {
        // Each tick lights the dot at the cursor and advances it. After the last dot, the cursor
        // resets to 0, the level is enabled and the repeat stops. For example, 3 dots take three
        // ticks, lighting dots 0, 1 and 2, and the third tick also finishes the animation.
        dictLevelPath[pathByLevel][pathCursor[pathByLevel]].spriteName = "Icon_point_normal";
        if (pathCursor[pathByLevel] < dictLevelPath[pathByLevel].Length - 1) {
            pathCursor[pathByLevel] += 1;
        }
        else {
            pathCursor[pathByLevel] = 0;
            levels[pathByLevel].SetEnable(true);
            CancelInvoke("ShowPath");
        }
    }

    private void InitDictionary() {
        // Clearing first lets InitDictionary run again without duplicate-key exceptions. Each
        // region uses 30 keys, with null at the region's first level.
        dictLevelPath.Clear();
        dictLevelPath.Add(0, null); 
        dictLevelPath.Add(1, firstLevelPath1); 
        dictLevelPath.Add(2, firstLevelPath2);
        dictLevelPath.Add(3, firstLevelPath3);
        dictLevelPath.Add(4, firstLevelPath4);
        dictLevelPath.Add(5, firstLevelPath5);
        dictLevelPath.Add(6, firstLevelPath6);
        dictLevelPath.Add(7, firstLevelPath7);
        dictLevelPath.Add(8, firstLevelPath8);
        dictLevelPath.Add(9, firstLevelPath9);
        dictLevelPath.Add(10, firstLevelPath10);
        dictLevelPath.Add(11, firstLevelPath11);
        dictLevelPath.Add(12, firstLevelPath12);
        dictLevelPath.Add(13, firstLevelPath13);
        dictLevelPath.Add(14, firstLevelPath14);
        dictLevelPath.Add(15, firstLevelPath15);
        dictLevelPath.Add(16, firstLevelPath16);
        dictLevelPath.Add(17, firstLevelPath17);
        dictLevelPath.Add(18, firstLevelPath18);
        dictLevelPath.Add(19, firstLevelPath19);
        dictLevelPath.Add(20, firstLevelPath20);
        dictLevelPath.Add(21, firstLevelPath21);
        dictLevelPath.Add(22, firstLevelPath22);
        dictLevelPath.Add(23, firstLevelPath23);
        dictLevelPath.Add(24, firstLevelPath24);
        dictLevelPath.Add(25, firstLevelPath25);
        dictLevelPath.Add(26, firstLevelPath26);
        dictLevelPath.Add(27, firstLevelPath27);
        dictLevelPath.Add(28, firstLevelPath28);
        dictLevelPath.Add(29, firstLevelPath29);
        dictLevelPath.Add(30, null);
        dictLevelPath.Add(31, secondLevelPath1);
        dictLevelPath.Add(32, secondLevelPath2);
        dictLevelPath.Add(33, secondLevelPath3);
        dictLevelPath.Add(34, secondLevelPath4);
        dictLevelPath.Add(35, secondLevelPath5);
        dictLevelPath.Add(36, secondLevelPath6);
        dictLevelPath.Add(37, secondLevelPath7);
        dictLevelPath.Add(38, secondLevelPath8);
        dictLevelPath.Add(39, secondLevelPath9);
        dictLevelPath.Add(40, secondLevelPath10);
        dictLevelPath.Add(41, secondLevelPath11);
        dictLevelPath.Add(42, secondLevelPath12);
        dictLevelPath.Add(43, secondLevelPath13);
        dictLevelPath.Add(44, secondLevelPath14);
        dictLevelPath.Add(45, secondLevelPath15);
        dictLevelPath.Add(46, secondLevelPath16);
        dictLevelPath.Add(47, secondLevelPath17);
        dictLevelPath.Add(48, secondLevelPath18);
        dictLevelPath.Add(49, secondLevelPath19);
        dictLevelPath.Add(50, secondLevelPath20);
        dictLevelPath.Add(51, secondLevelPath21);
        dictLevelPath.Add(52, secondLevelPath22);
        dictLevelPath.Add(53, secondLevelPath23);
        dictLevelPath.Add(54, secondLevelPath24);
        dictLevelPath.Add(55, secondLevelPath25);
        dictLevelPath.Add(56, secondLevelPath26);
        dictLevelPath.Add(57, secondLevelPath27);
        dictLevelPath.Add(58, secondLevelPath28);
        dictLevelPath.Add(59, secondLevelPath29);
        dictLevelPath.Add(60, null);
        dictLevelPath.Add(61, thirdLevelPath1);
        dictLevelPath.Add(62, thirdLevelPath2);
        dictLevelPath.Add(63, thirdLevelPath3);
        dictLevelPath.Add(64, thirdLevelPath4);
        dictLevelPath.Add(65, thirdLevelPath5);
        dictLevelPath.Add(66, thirdLevelPath6);
        dictLevelPath.Add(67, thirdLevelPath7);
        dictLevelPath.Add(68, thirdLevelPath8);
        dictLevelPath.Add(69, thirdLevelPath9);
        dictLevelPath.Add(70, thirdLevelPath10);
        dictLevelPath.Add(71, thirdLevelPath11);
        dictLevelPath.Add(72, thirdLevelPath12);
        dictLevelPath.Add(73, thirdLevelPath13);
        dictLevelPath.Add(74, thirdLevelPath14);
        dictLevelPath.Add(75, thirdLevelPath15);
        dictLevelPath.Add(76, thirdLevelPath16);
        dictLevelPath.Add(77, thirdLevelPath17);
        dictLevelPath.Add(78, thirdLevelPath18);
        dictLevelPath.Add(79, thirdLevelPath19);
        dictLevelPath.Add(80, thirdLevelPath20);
        dictLevelPath.Add(81, thirdLevelPath21);
        dictLevelPath.Add(82, thirdLevelPath22);
        dictLevelPath.Add(83, thirdLevelPath23);
        dictLevelPath.Add(84, thirdLevelPath24);
        dictLevelPath.Add(85, thirdLevelPath25);
        dictLevelPath.Add(86, thirdLevelPath26);
        dictLevelPath.Add(87, thirdLevelPath27);
        dictLevelPath.Add(88, thirdLevelPath28);
        dictLevelPath.Add(89, thirdLevelPath29);
    }

    private void OnPress(GameObject go, bool state) {
        // Finds the pressed button among all 90 widgets and stops at the first match.
        for (int i = 0; i < 90; i++) {
            if (go == levels[i].ButtonGame) {
                if (state) {
                    // On press down, the choice is stored in UITool for the screens that follow,
                    // and the marker moves to the level.
                    UITool.Instance.SmallMapLevel = i;
                    UITool.Instance.ByWhatInto = "SmallMap";
                    levelEffect.transform.parent = levels[UITool.Instance.SmallMapLevel].transform.parent;
                    Vector3 pos = levels[UITool.Instance.SmallMapLevel].transform.position;
                    pos.y += 0.04f;
                    levelEffect.transform.position = pos;
                    // Deactivating and reactivating the marker makes Unity run its disable and
                    // enable handling again, even when it was already active.
                    Helper.SetActiveSelf(levelEffect, false);
                    Helper.SetActiveSelf(levelEffect, true);
                }
                else {
                    // On release, level 11 without a purchase opens a purchase prompt with
                    // BuyResult as its callback. Any other level closes the guide and opens
                    // FightBefore.
                    if (i ==  11 && !sceneProxy.IsBuyScene) {
                        UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo(){ Fun = BuyResult, By = "BuyLevel", Value = 1});
                    }
                    else {
                        UIManager.Instance.CloseUI<UIGuide>();
                        UIManager.Instance.MutexFirstUI<FightBefore>();
                    }
                }
                break;
            }
        }
    }

    private void BuyResult(bool isBuy) {
        if (isBuy) {
            // Only a confirmed prompt sends the purchase command, and its outcome returns through
            // RefreshMediator.
            XApplication.GetInstance().SendNotification("CommandBuyByRMB", -1);
        }
    }

    /// <summary>
    /// Shows the next unclaimed star milestone of the current region. RewardRecord is the index of
    /// that milestone; once every milestone is claimed the chest is off and the notice names the
    /// last reward. Example:
    /// with AwardStars {10, 20, 30}, a record of 1 and 25 stars, the button is enabled for the
    /// 20-star reward.
    /// </summary>
    private void UpdateAward() {
        BigPass bigPass = DBFacade.Instance.BigPassDB.Get(UITool.Instance.BigMapLevel);
        // With no row for the region, the chest keeps whatever state it last showed.
        if (bigPass == null) {
            return;
        }

        // The claim record is kept per region and indexes into the AwardIDs, AwardNums and
        // AwardStars arrays.
        int rewardIndex = sceneProxy.RewardRecord[UITool.Instance.BigMapLevel];
        if (rewardIndex >= bigPass.AwardIDs.Length) {
            reward.isEnabled = false;
            Helper.SetActive(rewardEffect, false);
            // With every milestone claimed, the name is built from the last entry, so UIToTop
            // still names the final reward.
            tempRewardName = DBFacade.Instance.IconDB.Get(DBFacade.Instance.StuffDB.Get(bigPass.AwardIDs[rewardIndex - 1]).Icon).Name + "*" + bigPass.AwardNums[rewardIndex - 1];
            return;
        }
        reward.isEnabled = sceneProxy.StarNum[UITool.Instance.BigMapLevel] >= bigPass.AwardStars[rewardIndex];

        // The reachability marker shows exactly when the button is disabled.
        Helper.SetActiveSelf(awardState.gameObject, !reward.isEnabled);

        if (reward.isEnabled) {
            if (rewardEffect == null) {
                rewardEffect = Instantiate(Resources.Load<GameObject>("Effects/Fight/Effect_Icon_Attack")) as GameObject;
                rewardEffect.transform.parent = reward.transform.parent;
                rewardEffect.transform.position = reward.transform.position;
            }
            Helper.SetActive(rewardEffect, true);
        } else {
            if (rewardEffect != null) {
                Helper.SetActive(rewardEffect, false);
            }
        }

        // These values describe the milestone that is currently open.
        tempAwardStar = bigPass.AwardStars[rewardIndex];
        tempAwardID = bigPass.AwardIDs[rewardIndex];
        tempAwardNum = bigPass.AwardNums[rewardIndex];
        // tempAwardFly is the count of the milestone before the current one. After a claim
        // advances the record, this is the count of the reward just taken, and it is used with
        // that reward's icon in the reward name.
        if (rewardIndex != 0) {
            tempAwardFly = bigPass.AwardNums[rewardIndex - 1];
            tempRewardName = DBFacade.Instance.IconDB.Get(DBFacade.Instance.StuffDB.Get(bigPass.AwardIDs[rewardIndex - 1]).Icon).Name + "*" + tempAwardFly;
        }

        if (haveStar != null) {
            // The label shows the required star count of the open milestone, not the stars the
            // player holds.
            haveStar.text = string.Empty + bigPass.AwardStars[rewardIndex];
        }

        Stuff stuff = DBFacade.Instance.StuffDB.Get(tempAwardID);
        Icon icon = DBFacade.Instance.IconDB.Get(stuff.Icon);
        string imgStr = string.Empty;
        if (icon != null) {
            imgStr = icon.IconPath;
            if (imgStr != string.Empty) {
                // The sprite name is the icon path after the first '/'. The name is left unchanged
                // when the path is empty.
                imgStr = imgStr.Substring(imgStr.IndexOf('/') + 1);
                awardItem.spriteName = imgStr;
            }
        }

        // A count of 0 hides the number label.
        if (tempAwardNum == 0) {
            Helper.SetActiveSelf(awardNum.gameObject, false);
        } else {
            awardNum.text = string.Empty + tempAwardNum;
            Helper.SetActiveSelf(awardNum.gameObject, true);
        }
    }

    private void OnClick(GameObject go) {
        if (go == this.forward) {
            Helper.SetActive(guideRemark.transform.parent.gameObject, false);
            UIManager.Instance.CloseUI<SmallMap>();
            UIManager.Instance.ShowUI<BigMap>();
        }

        if (go == this.reward.gameObject) {
            // The region index is sent with the claim. UpdateAward then runs before UIToTop, so
            // the name shown is the one UpdateAward just rebuilt from the current record.
            XApplication.GetInstance().SendNotification("CommandGetRewardBigMap", UITool.Instance.BigMapLevel);
            UpdateAward();
            UIManager.Instance.ShowUI<UIToTop>(new UIToTop.ReceiveInfo(){ Name = tempRewardName });
        }
    }
}
