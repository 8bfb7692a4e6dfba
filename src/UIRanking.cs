/*
 * Shows a leaderboard panel with four tabs: fight, star, level and distance. Showing it sends
 * "CommandGetRank" for the current tab. The reply comes back as "EvnetGetRank" through
 * RefreshMediator, which stores the RankVO and fills the player's own row and a pool of cloned row
 * prefabs. A tab click changes rankType, requests that ranking and restyles the tab sprites. The
 * mask, the close button and Escape return to the screen named by the ByRank parameter, then close
 * the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XUtility;
using XMVC;
using XGame;
using XEditor;
using PureMVC.Patterns;
using SocketClient;
using XDB;

public class UIRanking : UIBase, IXMediator
{
    [SerializeField]
    private UISprite byFight;//按战斗力排行
    [SerializeField]
    private UISprite byStar;//按星数排行
    [SerializeField]
    private UISprite byLevel;//按通过关卡数排行
    [SerializeField]
    private UISprite byDistance;//按行走距离排行
    /// <summary>
    /// Four header sprites in tab order fight, star, level, distance; SwitchState swaps their
    /// active and inactive sprite names.
    /// </summary>
    [SerializeField]
    private UISprite[] itemLayer;
    [SerializeField]
    private UIFont fontYahei;
    [SerializeField]
    private UIFont fontRank;
    /// <summary>
    /// Row template that CreateInstantiate clones; it is hidden after every resize.
    /// </summary>
    [SerializeField]
    private RankPrefab rankPrefab;
    /// <summary>
    /// Labels of the player's own row: index 0 is the rank, 1 the name and 2 the score, as SetOwn
    /// writes them.
    /// </summary>
    [SerializeField]
    private UILabel[] itemOwn;
    [SerializeField]
    private UISprite mask;
    [SerializeField]
    private TweenPosition tpPanel;
    [SerializeField]
    private GameObject closeUI;

    /// <summary>
    /// Cloned rows keyed by their index 0..n-1 in the last Ranks array; CreateInstantiate keeps the
    /// keys contiguous so InitData can look up dictRanks[i] directly.
    /// </summary>
    private Dictionary<int, RankPrefab> dictRanks = new Dictionary<int, RankPrefab>();
    /// <summary>
    /// Set to Fight only in Init, so the tab chosen last is kept between showings and requested
    /// again by OnShow.
    /// </summary>
    private RankType rankType;
    private RankProxy rankProxy;
    private RankVO rankVO;
    /// <summary>
    /// Screen that opened the panel; cleared in OnClose, so a null value makes every back action
    /// just close.
    /// </summary>
    private ByRank byRank;

    /// <summary>
    /// 初始化
    /// <returns>无</returns>
    /// </summary>
    protected override void Init()
    {
        base.Init();
        // All six clickable objects share one OnClick, which tells them apart by comparing
        // GameObject references.
        UIEventListener.Get(byFight.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(byStar.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(byLevel.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(byDistance.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(mask.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(closeUI).RegisterClick(OnClick);
        rankType = RankType.Fight;
        // The key is spelled exactly as the case in RefreshMediator matches it; both must change
        // together.
        XApplication.GetInstance().RegisterMediator(this, "EvnetGetRank");
        // Hidden right after setup; the panel appears only when shown through UIManager.
        Close();
    }

    /// <summary>
    /// UI页面显示，UIMask需要知道哪个UI页面是第一个显示，或者屏幕上显示的最前面的那个UI，必须实现
    /// <returns>无</returns>
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        // param must be a ByRank or null; any other type throws InvalidCastException here.
        byRank = (ByRank)param;
        // The request only starts the fetch; rows are redrawn later when the reply reaches
        // RefreshMediator, so until then the previous list stays visible.
        XApplication.GetInstance().SendNotification("CommandGetRank", rankType);
        SwitchState();
        // The panel is parked 200 units above the tween's start and the tween is disabled;
        // playAnimation enables it and calls Reset a frame later, so the slide starts fresh on
        // each show.
        tpPanel.position = tpPanel.from + new Vector3(0f, 200f, 0f);
        tpPanel.enabled = false;
        StartCoroutine(playAnimation());
    }

    protected override void OnClose()
    {
        byRank = null;
        base.OnClose();
    }

    private IEnumerator playAnimation()
    {
        // Waits one frame before restarting the tween.
        yield return null;
        tpPanel.enabled = true;
        tpPanel.Reset();
    }

    void Update()
    {
        // Escape runs the same back navigation as the mask and close clicks in OnClick.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (byRank != null)
            {
                // Only "Login" and "Main" are recognised; any other value shows no screen, and the
                // panel still closes.
                if (byRank.By == "Login")
                {
                    UIManager.Instance.ShowUI<Login>();
                }
                else if (byRank.By == "Main")
                {
                    UIManager.Instance.ShowUI<Main>();
                    // Main is reopened with BigMap when BigOrSmall is "BigMap", otherwise with
                    // SmallMap.
                    if (UITool.Instance.BigOrSmall == "BigMap")
                    {
                        UIManager.Instance.ShowUI<BigMap>();
                    }
                    else
                    {
                        UIManager.Instance.ShowUI<SmallMap>();
                    }
                }
            }
            Close();
        }
    }

    /// <summary>
    /// Only "EvnetGetRank" is handled; other keys just trigger the one-time proxy lookup.
    /// </summary>
    public void RefreshMediator(string key, object param)
    {
        if (rankProxy == null)
        {
            rankProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyRank) as RankProxy;
        }
        switch (key)
        {
            case "EvnetGetRank":
                // A null param is stored as is, and InitData then leaves the old rows untouched.
                rankVO = (RankVO)param;
                InitData();
                break;
        }
    }

    /// <summary>
    /// Redraws the list from rankVO: it resizes the row pool to Ranks.Length, fills the own row,
    /// then fills each row in array order. Rank and score become text by concatenation with an
    /// empty string, so Rank 12 shows "12".
    /// </summary>
    private void InitData()
    {
        string account = string.Empty;
        if (rankVO != null)
        {
            // Resizing first guarantees keys 0..Length-1 exist, so dictRanks[i] in the loop cannot
            // miss.
            CreateInstantiate(rankVO.Ranks.Length);
            // Account names are cut to their first five characters; shorter ones are shown whole.
            // A null name still throws.
            account = rankVO.MyRank.Account;
            SetOwn(rankVO.MyRank.Rank, account.Length > 5 ? account.Substring(0, 5) : account, rankVO.MyRank.ScoreNum);
            for (int i = 0; i < rankVO.Ranks.Length; i++)
            {
                account = rankVO.Ranks[i].Account;
                account = account.Length > 5 ? account.Substring(0, 5) : account;
                // Ranks below 4 (the top three, and also 0 or negative values) get fontRank with a
                // white number; for example Rank 3 uses fontRank and Rank 4 uses fontYahei. The
                // name and score colours are the same in both branches.
                if (rankVO.Ranks[i].Rank < 4)
                {
                    dictRanks[i].SetInfo(string.Empty + rankVO.Ranks[i].Rank, fontRank, new Color32(255, 255, 255, 255),
                        account, new Color32(206, 176, 116, 255), string.Empty + rankVO.Ranks[i].ScoreNum, new Color32(255, 253, 236, 255));
                }
                else
                {
                    dictRanks[i].SetInfo(string.Empty + rankVO.Ranks[i].Rank, fontYahei, new Color32(255, 253, 236, 255),
                        account, new Color32(206, 176, 116, 255), string.Empty + rankVO.Ranks[i].ScoreNum, new Color32(255, 253, 236, 255));
                }
            }
        }
    }

    /// <summary>
    /// Resizes the pool of cloned rows to exactly max. Existing rows are reused, missing ones are
    /// cloned from the template, and surplus ones are destroyed from the highest index down.
    /// Example: with 8 rows and max = 5, rows 7, 6 and 5 are destroyed.
    /// </summary>
    private void CreateInstantiate(int max)
    {
        if (dictRanks.Count < max)
        {
            GameObject rowObject;
            RankPrefab row;
            // Starting at the current count keeps the keys contiguous: with 3 rows and max 5, the
            // clones get keys 3 and 4.
            for (int i = dictRanks.Count; i < max; i++)
            {
                rowObject = Instantiate(rankPrefab.gameObject) as GameObject;
                // Assigning transform.parent keeps the world transform, so localScale is reset to
                // one afterwards to match the template's layout.
                rowObject.transform.parent = rankPrefab.transform.parent;
                rowObject.transform.position = rankPrefab.transform.position;
                rowObject.transform.localScale = Vector3.one;
                rowObject.transform.name = string.Empty + i;
                // The template is hidden after the first list, so a later clone starts hidden too.
                Helper.SetActiveSelf(rowObject, true);
                row = rowObject.GetComponent<RankPrefab>();
                dictRanks.Add(i, row);
            }
        }
        if (dictRanks.Count > max)
        {
            for (int i = dictRanks.Count - 1; i >= max; i--)
            {
                Destroy(dictRanks[i].gameObject);
                // The entry is removed at once even though Destroy is deferred to the end of the
                // frame, so Count equals max for the next call.
                dictRanks.Remove(i);
            }
        }
        // The template row is only a source for cloning and is hidden every time, even when max is
        // 0.
        Helper.SetActiveSelf(rankPrefab.gameObject, false);
    }

    /// <summary>
    /// Writes the player's own row. A rank of 0 leaves the previous rank text, and an empty name
    /// leaves the previous name; the score is always written. Ranks 1–3 use fontRank in white, and
    /// ranks 4 and up use fontYahei in green. For example, rank 2 shows "2" in fontRank, and rank 0
    /// keeps the last shown label and font.
    /// </summary>
    private void SetOwn(int rank,string name,int value)
    {
        if (itemOwn[0] != null && rank != 0)
        {
            itemOwn[0].text = string.Empty + rank;
        }
        if (itemOwn[1] != null && name != string.Empty)
        {
            itemOwn[1].text = name;
        }
        if (itemOwn[2] != null)
        {
            itemOwn[2].text = string.Empty + value;
        }
        if (rank > 0 && rank < 4)
        {
            itemOwn[0].font = fontRank;
            itemOwn[0].color = new Color32(255, 255, 255, 255);
        }
        else if (rank >= 4)
        {
            itemOwn[0].font = fontYahei;
            itemOwn[0].color = new Color32(169, 227, 59, 255);
        }
    }

    /// <summary>
    /// Marks exactly one tab and one header sprite active for the current rankType; a value outside
    /// the four types leaves all sprites unchanged.
    /// </summary>
    private void SwitchState()
    {
        if (rankType == RankType.Fight)
        {
            byFight.spriteName = "But_yeqian_active";
            byStar.spriteName = "But_yeqian_disactive";
            byLevel.spriteName = "But_yeqian_disactive";
            byDistance.spriteName = "But_yeqian_disactive";
            itemLayer[0].spriteName = "But_zhandouli_active";
            itemLayer[1].spriteName = "But_xingshu_disactive";
            itemLayer[2].spriteName = "But_tongguan_disactive";
            itemLayer[3].spriteName = "But_juli_disactive";
        }
        else if (rankType == RankType.Star)
        {
            byFight.spriteName = "But_yeqian_disactive";
            byStar.spriteName = "But_yeqian_active";
            byLevel.spriteName = "But_yeqian_disactive";
            byDistance.spriteName = "But_yeqian_disactive";
            itemLayer[0].spriteName = "But_zhandouli_disactive";
            itemLayer[1].spriteName = "But_xingshu_active";
            itemLayer[2].spriteName = "But_tongguan_disactive";
            itemLayer[3].spriteName = "But_juli_disactive";
        }
        else if (rankType == RankType.Level)
        {
            byFight.spriteName = "But_yeqian_disactive";
            byStar.spriteName = "But_yeqian_disactive";
            byLevel.spriteName = "But_yeqian_active";
            byDistance.spriteName = "But_yeqian_disactive";
            itemLayer[0].spriteName = "But_zhandouli_disactive";
            itemLayer[1].spriteName = "But_xingshu_disactive";
            itemLayer[2].spriteName = "But_tongguan_active";
            itemLayer[3].spriteName = "But_juli_disactive";
        }
        else if (rankType == RankType.Distance)
        {
            byFight.spriteName = "But_yeqian_disactive";
            byStar.spriteName = "But_yeqian_disactive";
            byLevel.spriteName = "But_yeqian_disactive";
            byDistance.spriteName = "But_yeqian_active";
            itemLayer[0].spriteName = "But_zhandouli_disactive";
            itemLayer[1].spriteName = "But_xingshu_disactive";
            itemLayer[2].spriteName = "But_tongguan_disactive";
            itemLayer[3].spriteName = "But_juli_active";
        }
    }

    /// <summary>
    /// A tab click only stores rankType and sends the request; the list is redrawn when the reply
    /// arrives. The mask and close branches duplicate the Escape navigation in Update.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go == byFight.gameObject)
        {
            rankType = RankType.Fight;
            XApplication.GetInstance().SendNotification("CommandGetRank", RankType.Fight);
        }
        else if (go == byStar.gameObject)
        {
            rankType = RankType.Star;
            XApplication.GetInstance().SendNotification("CommandGetRank", RankType.Star);
        }
        else if (go == byLevel.gameObject)
        {
            rankType = RankType.Level;
            XApplication.GetInstance().SendNotification("CommandGetRank", RankType.Level);
        }
        else if (go == byDistance.gameObject)
        {
            rankType = RankType.Distance;
            XApplication.GetInstance().SendNotification("CommandGetRank", RankType.Distance);
        }
        else if (go == mask.gameObject)
        {
            if (byRank != null)
            {
                if (byRank.By == "Login")
                {
                    UIManager.Instance.ShowUI<Login>();
                }
                else if (byRank.By == "Main")
                {
                    UIManager.Instance.ShowUI<Main>();
                    if (UITool.Instance.BigOrSmall == "BigMap")
                    {
                        UIManager.Instance.ShowUI<BigMap>();
                    }
                    else
                    {
                        UIManager.Instance.ShowUI<SmallMap>();
                    }
                }
            }
            Close();
        }
        else if (go == closeUI)
        {
            if (byRank != null)
            {
                if (byRank.By == "Login")
                {
                    UIManager.Instance.ShowUI<Login>();
                }
                else if (byRank.By == "Main")
                {
                    UIManager.Instance.ShowUI<Main>();
                    if (UITool.Instance.BigOrSmall == "BigMap")
                    {
                        UIManager.Instance.ShowUI<BigMap>();
                    }
                    else
                    {
                        UIManager.Instance.ShowUI<SmallMap>();
                    }
                }
            }
            Close();
        }
        // Runs after every click, including mask and close, so the tabs always match rankType.
        SwitchState();
    }

    /// <summary>
    /// Parameter passed when the panel is shown; By names the screen to return to.
    /// </summary>
    public class ByRank
    {
        public string By;
    }
}
