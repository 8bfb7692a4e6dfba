/*
 * Shows the pre-battle screen for the level in UITool.Instance.SmallMapLevel. On each show,
 * InitData reads the player, record and scene data and fills labels for runes, the level, its
 * conditions or best records, pass time and monster type. It builds the buyable item slots once
 * and spawns a hero model that can be rotated by dragging. Clicking a slot finds the stuff index
 * by icon name and opens BuyRune, whose callback BuyItem sends "CommandBuy". The
 * "EventCommandResult" reply reaches RefreshMediator, which plays an effect on the clicked slot or
 * asks for more gems or coins. currentClickItem and currentItemID carry the chosen slot from
 * OnClick to BuyItem and RefreshMediator.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using UnityEngine;
using PureMVC.Patterns;
using XMVC;
using XUtility;
using XDB;

public class FightBefore : UIBase, IXMediator
{

    #region Filed

    [SerializeField]
    UILabel levelName;

    [SerializeField]
    UILabel levelRemark;

    /// <summary>
    /// Value labels. Indexes 0-4 are used for BigMap records and 0-2 for SmallMap conditions. Each
    /// label's parent is the row that gets shown or hidden.
    /// </summary>
    [SerializeField]
    UILabel[] infoValue;

    /// <summary>
    /// Caption labels, paired by index with infoValue.
    /// </summary>
    [SerializeField]
    UILabel[] remarkValue;

    /// <summary>
    /// The rune label arrays are indexed by RuneDB id 0-5, and an entry may be null.
    /// </summary>
    [SerializeField]
    UILabel[] runeName;

    [SerializeField]
    UILabel[] runeTime;

    [SerializeField]
    UILabel[] runNum;

    [SerializeField]
    UIImageButton startFight;

    [SerializeField]
    UIImageButton strengthen;

    [SerializeField]
    TweenPosition tpPanel;

    [SerializeField]
    UIImageButton leftMove;

    [SerializeField]
    UIImageButton rightMove;

    [SerializeField]
    UIDraggablePanel uiDragablePanel;

    [SerializeField]
    UISprite levelIcon;

    [SerializeField]
    UIPanel tipPanel;

    [SerializeField]
    UILabel passTime;

    [SerializeField]
    UILabel giantType;

    [SerializeField]
    GameObject heroObj;

    [SerializeField]
    UISprite[] levelStar;

    [SerializeField]
    UIGrid uiGridinfo;

    [SerializeField]
    GameObject SuccesEffect;

    /// <summary>
    /// Template that InitStuff clones into slots under the same parent; the template is hidden
    /// afterwards.
    /// </summary>
    [SerializeField]
    ItemPrefab itemPrefab;

    [SerializeField]
    UILabel tagRecord;

    [SerializeField]
    GameObject closeUI;

    /// <summary>
    /// Placeholder shown in BigMap mode while every record value is zero.
    /// </summary>
    [SerializeField]
    UISprite nullBj;

    /// <summary>
    /// The current hero instance. InitData destroys it before making a new one, so only one exists
    /// at a time.
    /// </summary>
    GameObject heroModel;

    /// <summary>
    /// Number of sellable stuff entries that have an icon row, counted on the first show. It stays
    /// fixed after the slots are built.
    /// </summary>
    int itemCount;

    /// <summary>
    /// Slot index to icon path (the text after the first slash). It is refilled on every show and
    /// gives each slot its icon.
    /// </summary>
    Dictionary<int, string> dictStuffIcon = new Dictionary<int, string>();

    /// <summary>
    /// Stuff table index to icon path. OnClick uses it to map a slot back to its stuff index by
    /// comparing icon names.
    /// </summary>
    Dictionary<int, string> dictStuffID = new Dictionary<int, string>();

    /// <summary>
    /// Slot index to the cloned ItemPrefab. It is filled only by InitStuff.
    /// </summary>
    Dictionary<int, ItemPrefab> dictItemPrefab = new Dictionary<int, ItemPrefab>();

    /// <summary>
    /// One arrow-click scroll step of 76 units. Right moves the panel toward negative x, left
    /// toward positive x.
    /// </summary>
    Vector3 dragRightOffset = new Vector3(-76, 0, 0);

    Vector3 dragLeftOffset = new Vector3(76, 0, 0);

    /// <summary>
    /// Per-frame offset for the auto-slide in Update. It grows more negative each frame and is
    /// zeroed when the slide ends.
    /// </summary>
    Vector3 dragMovePos = new Vector3(0, 0, 0);

    bool isMovePanel = false;

    PlayerInfoVO playVO;

    PlayerInfoProxy playerInfo;

    SceneProxy sceneProxy;

    /// <summary>
    /// Stuff table index of the last clicked slot. It stays -1 until a slot is matched, and BuyItem
    /// sends nothing while it is -1.
    /// </summary>
    int currentItemID = -1;

    /// <summary>
    /// Slot index of the last click, used to place the purchase success effect.
    /// </summary>
    int currentClickItem = -1;

    /// <summary>
    /// Guards InitStuff so the slots are cloned only on the first show.
    /// </summary>
    bool areSlotsBuilt = false;
    
    float rotateSpeed = 100;

    /// <summary>
    /// All false, so a level with no scene record shows three empty stars.
    /// </summary>
    bool[] defaultStars = new bool[3];
    #endregion

    #region Init

    /// <summary>
    /// Registers the button clicks, a press on the level icon for the tooltip and a drag on the
    /// hero area for rotation. It then subscribes to "EventCommandResult" and calls Close, so the
    /// screen starts hidden until shown.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        UIEventListener.Get(startFight.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(strengthen.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(leftMove.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(rightMove.gameObject).RegisterClick(OnClick);
        UIEventListener.Get(closeUI).RegisterClick(OnClick);
        UIEventListener.Get(levelIcon.gameObject).RegisterPress(OnPress);
        UIEventListener.Get(heroObj).RegisterDrag(OnDrag);
        XApplication.GetInstance().RegisterMediator(this, "EventCommandResult");

        Close();
    }

    protected override void OnShow()
    {
        base.OnShow();

        if (nullBj != null)
        {
            Helper.SetActiveSelf(nullBj.gameObject, false);
        }

        UITool.Instance.HeroActive = true;

        Helper.SetActive(SuccesEffect, false);

        // InitData refills both dictionaries with Add, which would throw on duplicate keys if they
        // were not cleared first.
        dictStuffIcon.Clear();

        dictStuffID.Clear();

        InitData();

        // Places the panel 200 units above the tween start and disables the tween. playAnimation
        // re-enables it a frame later, so the panel slides in from its from position.
        tpPanel.position = tpPanel.from + new Vector3(0, 200, 0);

        tpPanel.enabled = false;

        StartCoroutine(playAnimation());

        // SetGuide first runs after 0.4 s; with a 999999 s repeat it effectively runs once per
        // show.
        InvokeRepeating("SetGuide", 0.4f, 999999f);
    }

    protected override void OnClose()
    {
        // Clearing HeroActive makes Update move the hero model to z 300.
        UITool.Instance.HeroActive = false;

        base.OnClose();
    }

    IEnumerator playAnimation()
    {
        // Waits one frame so the position set in OnShow applies before the tween restarts.
        yield return null;

        tpPanel.enabled = true;
        tpPanel.Reset();
    }

    void SetGuide()
    {
        // Each guide step (flags 0, 7, 8, 9, 10) still at 0 shows a guide hand when its mode
        // condition holds. Step 0 points at the first slot; the others point at the start button.
        if (GuideVo.IsGuide[0] == 0)
        {
            if (UITool.Instance.SmallMapLevel == 0)
            {
                // Uses slot 0, so at least one slot must exist; InitStuff builds none when no
                // sellable stuff is found.
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = dictItemPrefab[0].transform.position,
                    ReceiveObj = dictItemPrefab[0].gameObject
                });
            }
        }
        else
        {
            CancelInvoke("CountDown");
        }

        if (GuideVo.IsGuide[7] == 0)
        {
            if (UITool.Instance.IsGuideCoinMode)
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(314, -240, 0),
                    ReceiveObj = startFight.gameObject
                });
            }
        }
        else
        {
            CancelInvoke("CountDown");
        }

        if (GuideVo.IsGuide[8] == 0)
        {
            if (UITool.Instance.IsGuideEscapeMode)
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(314, -240, 0),
                    ReceiveObj = startFight.gameObject
                });
            }
        }
        else
        {
            CancelInvoke("CountDown");
        }

        if (GuideVo.IsGuide[9] == 0)
        {
            if (UITool.Instance.IsGuideRuneMode)
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(314, -240, 0),
                    ReceiveObj = startFight.gameObject
                });
            }
        }
        else
        {
            CancelInvoke("CountDown");
        }

        if (GuideVo.IsGuide[10] == 0)
        {
            if (UITool.Instance.IsGuideKillMode)
            {
                UIManager.Instance.ShowUI<UIGuide>(new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(314, -240, 0),
                    ReceiveObj = startFight.gameObject
                });
            }
        }
        else
        {
            CancelInvoke("CountDown");
        }
    }

    #endregion

    protected void Update()
    {

        #region Move Panel

        // Auto-slide, started by an arrow click when there are three or fewer items. The offset
        // grows by -0.3 each frame, so frame n moves -0.3n. The total reaches about -100 after
        // roughly 26 frames, then ResetPosition snaps the panel back and the slide stops.
        if (isMovePanel)
        {
            dragMovePos.x -= 0.3f;
            uiDragablePanel.MoveRelative(dragMovePos);
            Vector3 panelPos = uiDragablePanel.transform.localPosition;
            if (panelPos.x <= -100)
            {
                uiDragablePanel.ResetPosition();
                dragMovePos.x = 0;
                isMovePanel = false;
            }
        }

        #endregion

        // Every frame, the hero sits at z -100 while HeroActive is set and at z 300 otherwise.
        // OnShow and OnClose toggle the flag.
        if (heroModel != null)
        {
            if (!UITool.Instance.HeroActive)
            {
                heroModel.transform.localPosition = new Vector3(290, -104, 300);
            }
            else
            {
                heroModel.transform.localPosition = new Vector3(290, -104, -100);
            }
        }

        // While guide step 0 is pending on level 0 in buy-relive guide mode, the start-button hint
        // is requested every frame, not just once as in SetGuide.
        if (GuideVo.IsGuide[0] == 0 && UITool.Instance.SmallMapLevel == 0 && UITool.Instance.IsGuideBuyRelive)
        {
            UIManager.Instance.ShowUI<UIGuide>(
                new UIGuide.MoreInfo()
                {
                    HandLocalpos = new Vector3(314, -240, 0),
                    ReceiveObj = startFight.gameObject
                });
        }

        //按esc退出
        if (Input.GetKeyUp(KeyCode.Escape) && !UIManager.Instance.GetPanelVis())
        {
            // Esc closes the screen only when GetPanelVis reports false, and resets the mask the
            // same way the close button does.
            UIMask.Instance.ResetFirstMask(true);
            Close();
        }

    }

    #region Interface
    //请求成功返回
    public void RefreshMediator(string key, object go)
    {
        // Replies that arrive while the screen is hidden are ignored.
        if (IsShowing)
        {
            switch (key)
            {
                //购买响应
                case "EventCommandResult":

                    CommandResultVo resultVO = (CommandResultVo)go;

                    if (resultVO.Result == CommandResoultCode.SUCCESS)
                    {
                        // currentClickItem must already hold a slot index from OnClick. While it
                        // is -1 the dictionary lookup throws KeyNotFoundException.
                        Vector3 effectPos = dictItemPrefab[currentClickItem].transform.position;
                        effectPos.z = 0;
                        SuccesEffect.transform.position = effectPos;

                        // Deactivating before activating restarts the effect even if it is still
                        // active from an earlier purchase.
                        Helper.SetActive(SuccesEffect, false);
                        Helper.SetActive(SuccesEffect, true);

                        // Only runes found in the bag get their counts refreshed here. Labels for
                        // runes not in the bag keep their previous text and color.
                        for (int i = 0; i < 6; i++)
                        {
                            if (playVO.Bags.ContainsKey(DBFacade.Instance.RuneDB.Get(i).ItemId) && runNum[i] != null)
                            {
                                runNum[i].text = string.Empty + playVO.Bags[DBFacade.Instance.RuneDB.Get(i).ItemId].Count;
                            }
                        }

                    }
                    else if (resultVO.Result == CommandResoultCode.NO_GEM)
                    {
                        UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel()
                        {
                            By = "Gem"
                        });
                    }
                    else if (resultVO.Result == CommandResoultCode.NO_COIN)
                    {
                        UIManager.Instance.MutexSecondUI<ConfirmTip>(new ConfirmTip.ConfirmOrCancel()
                        {
                            By = "Coin"
                        });
                    }
                    break;
            }
        }
    }

    void InitData()
    {
        #region Model

        if (playerInfo == null)
        {
            // Proxies and the player VO are fetched once and cached for later shows.
            playerInfo = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
        }

        if (playVO == null && playerInfo != null)
        {
            playVO = playerInfo.PlayerInfo;
        }
        if (sceneProxy == null)
        {
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        }
        #endregion

        // The start button is re-enabled on every show. In BigMap mode, a record level above 50
        // disables it again further down.
        startFight.isEnabled = true;

        int itemIndex = 0;

        string iconPath = string.Empty;

        string levelIconPath = string.Empty;

        int slashIndex = -1;

        int levelSlashIndex = -1;

        // Grey is used for runes the player does not own; gold for owned counts.
        Color colorBj = new Color32(135, 135, 135, 255);

        Color colorInfo = new Color32(206, 176, 116, 255); 

        #region Icon
        Icon stuffIcon = null;
        Icon levelIconData = null;
        XDB.Rune rune = null;

        //符文
        for (int i = 0; i < 6; i++)
        {
            // A missing rune row returns from InitData at once. The slots, level info, records and
            // hero model are then not refreshed on this show.
            rune = DBFacade.Instance.RuneDB.Get(i);
            if (rune == null)
            {
                return;
            }

            if (runeName[i] != null)
            {
                runeName[i].text = rune.Name;
            }

            if (runeTime[i] != null)
            {
                // Rune duration comes from the buff at index level-1; an unlearned rune uses the
                // first buff. For example, level 3 reads BuffIds[2].
                if(!playVO.Runes.ContainsKey(i))
                {
                    runeTime[i].text = DBFacade.Instance.BuffDB.Get(rune.BuffIds[0]).ContinuousTime.ToString() + "s";
                }
                else
                {
                    runeTime[i].text = DBFacade.Instance.BuffDB.Get(rune.BuffIds[playVO.Runes[i].Level - 1]).ContinuousTime.ToString() + "s";
                }
            }

            if (runNum[i] != null)
            {
                if (playVO.Bags.ContainsKey(rune.ItemId))
                {
                    runNum[i].text = string.Empty + playVO.Bags[rune.ItemId].Count;
                    runNum[i].color = colorInfo;
                }
                else
                {
                    runNum[i].text = "0";
                    runNum[i].color = colorBj;
                }
            }
        }

        //道具
        Stuff stuff = null;
        for (int j = 0; j < DBFacade.Instance.StuffDB.Count; j++)
        {
            stuff = DBFacade.Instance.StuffDB.Get(j);
            if (stuff == null)
            {
                continue;
            }
            // Only stuff with IsAllowSell == 1 and an icon row gets a slot.
            if (DBFacade.Instance.StuffDB.Get(j).IsAllowSell == 1)
            {
                stuffIcon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.StuffDB.Get(j).Icon);
                if (stuffIcon != null)
                {
                    iconPath = stuffIcon.IconPath;

                    if (iconPath != string.Empty)
                    {
                        // Drops everything up to and including the first slash, so "a/b/c" becomes
                        // "b/c". With no slash, IndexOf gives -1, the increment makes it 0 and the
                        // whole path is kept.
                        slashIndex = iconPath.IndexOf("/");
                        iconPath = iconPath.Substring(++slashIndex);

                        dictStuffIcon.Add(itemIndex, iconPath);

                        dictStuffID.Add(j, iconPath);
                    }

                    // itemIndex advances for every sellable stuff with an icon row, including ones
                    // whose path is empty.
                    itemIndex++;
                }
            }
        }      
        #endregion

        // Slots are built only once. Later shows refresh the dictionaries, but itemCount and the
        // slot icons stay as first set.
        if (!areSlotsBuilt)
        {
            itemCount = itemIndex;

            InitStuff(itemCount);

            areSlotsBuilt = true;
        }


        #region Info

        //关卡
        if (levelName != null)
        {
            levelName.text = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).Name;
        }

        //长度调整
        if (levelName.text.Length > 4)
        {
            levelName.transform.localPosition = new Vector3(-385, 224, 0);
        }
        else
        {
            levelName.transform.localPosition = new Vector3(-350, 224, 0);
        }

        //关卡描述
        if (levelRemark != null)
        {
            levelRemark.text = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).Remark;
        }

        //关卡图标
        levelIconData = DBFacade.Instance.IconDB.Get(DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).Icon);
        if (levelIconData != null)
        {
            levelIconPath = levelIconData.IconPath;

            if (levelIconPath != null)
            {
                levelSlashIndex = levelIconPath.IndexOf("/");
                levelIconPath = levelIconPath.Substring(++levelSlashIndex);
                if (levelIcon != null)
                {
                    // The sprite name is the trimmed icon path plus "_normal".
                    levelIcon.spriteName = levelIconPath + "_normal";
                }
            }
        }

        // The record tag starts hidden. In BigMap mode it appears once any record value is
        // nonzero.
        Helper.SetActiveSelf(tagRecord.gameObject, false);

        //记录
        if (UITool.Instance.ByWhatInto == "BigMap")
        {
            //星级
            for (int i = 0; i < 3; i++)
            {
                Helper.SetActiveSelf(levelStar[i].gameObject, false);
            }

            // BigMap entry: shows the player's best record for UITool.Instance.ByMode in five
            // rows, and stars are hidden. A row and the tag appear only when that value is
            // nonzero.
            if (remarkValue[0] != null)
            {
                remarkValue[0].text = "酷跑距离:";
            }
            if (remarkValue[1] != null)
            {
                remarkValue[1].text = "获得金币:";
            }
            if (remarkValue[2] != null)
            {
                remarkValue[2].text = "获得红魂:";
            }
            if (remarkValue[3] != null)
            {
                remarkValue[3].text = "获得蓝魂:";
            }
            if (remarkValue[4] != null)
            {
                remarkValue[4].text = "攻陷层数:";
            }

            for (int i = 0; i < 5; i++)
            {
                // Every row is hidden and nullBj is shown first. Each nonzero value below re-shows
                // its row and hides nullBj.
                Helper.SetActiveSelf(infoValue[i].transform.parent.gameObject, false);

                Helper.SetActiveSelf(nullBj.gameObject, true);
            }


            if ((int)playerInfo.RecordVO[UITool.Instance.ByMode].MaxDis != 0)
            {
                // The distance is truncated to int before both the zero check and display, so 0.7
                // counts as no record.
                infoValue[0].text = ((int)playerInfo.RecordVO[UITool.Instance.ByMode].MaxDis) + "米";
                Helper.SetActiveSelf(infoValue[0].transform.parent.gameObject, true);

                Helper.SetActiveSelf(tagRecord.gameObject, true);

                Helper.SetActiveSelf(nullBj.gameObject, false);
            }
            if (playerInfo.RecordVO[UITool.Instance.ByMode].MaxCoinNum != 0)
            {
                infoValue[1].text = playerInfo.RecordVO[UITool.Instance.ByMode].MaxCoinNum + string.Empty;
                Helper.SetActiveSelf(infoValue[1].transform.parent.gameObject, true);

                Helper.SetActiveSelf(tagRecord.gameObject, true);

                Helper.SetActiveSelf(nullBj.gameObject, false);
            }
            if (playerInfo.RecordVO[UITool.Instance.ByMode].MaxRedSoulNum != 0)
            {
                infoValue[2].text = playerInfo.RecordVO[UITool.Instance.ByMode].MaxRedSoulNum + string.Empty;
                Helper.SetActiveSelf(infoValue[2].transform.parent.gameObject, true);

                Helper.SetActiveSelf(tagRecord.gameObject, true);

                Helper.SetActiveSelf(nullBj.gameObject, false);
            }
            if (playerInfo.RecordVO[UITool.Instance.ByMode].MaxBlueSoulNum != 0)
            {
                infoValue[3].text = playerInfo.RecordVO[UITool.Instance.ByMode].MaxBlueSoulNum + string.Empty;
                Helper.SetActiveSelf(infoValue[3].transform.parent.gameObject, true);

                Helper.SetActiveSelf(tagRecord.gameObject, true);

                Helper.SetActiveSelf(nullBj.gameObject, false);
            }
            if (playerInfo.RecordVO[UITool.Instance.ByMode].CurrentLevel != 0)
            {
                infoValue[4].text = playerInfo.RecordVO[UITool.Instance.ByMode].CurrentLevel + string.Empty;
                Helper.SetActiveSelf(infoValue[4].transform.parent.gameObject, true);

                Helper.SetActiveSelf(tagRecord.gameObject, true);

                Helper.SetActiveSelf(nullBj.gameObject, false);

                // A record level above 50 shows "已通过" in place of the number and disables the
                // start button.
                if (playerInfo.RecordVO[UITool.Instance.ByMode].CurrentLevel > 50)
                {
                    startFight.isEnabled = false;

                    infoValue[4].text = "已通过";
                }
            }

            // Colors and positions are reset because the SmallMap branch changes them (grey
            // colors, value x 155).
            for (int j = 0; j < 5; j++)
            {
                infoValue[j].color = new Color32(206, 176, 116, 255);
                remarkValue[j].color = new Color32(206, 176, 116, 255);
                infoValue[j].transform.localPosition = new Vector3(100, 0, 0);
                remarkValue[j].transform.localPosition = new Vector3(15, 0, 0);
            }

            // BigMap rows use a 40-unit cell height, against 52 in SmallMap mode.
            uiGridinfo.transform.localPosition = new Vector3(-361.15f, -98, 0);
            uiGridinfo.cellHeight = 40;
            uiGridinfo.Reposition();

        }
        else if (UITool.Instance.ByWhatInto == "SmallMap")//小关卡
        {
            // SmallMap entry: stars come from the scene proxy record for the level. A level
            // without a record gets three empty stars and grey labels.
            if (sceneProxy.scenes.ContainsKey(UITool.Instance.SmallMapLevel))
            {
                SetStar(sceneProxy.scenes[UITool.Instance.SmallMapLevel].Stars);

                for (int i = 0; i < 3; i++)
                {
                    infoValue[i].color = new Color32(206, 176, 116, 255);
                    remarkValue[i].color = new Color32(206, 176, 116, 255);
                }
            }
            else
            {
                SetStar(defaultStars);

                for (int i = 0; i < 3; i++)
                {
                    infoValue[i].color = new Color32(128, 128, 128, 255);
                    remarkValue[i].color = new Color32(128, 128, 128, 255);
                }
            }

            if (remarkValue[0] != null)
            {
                remarkValue[0].text = "受伤次数不超过:";
            }
            if (remarkValue[1] != null)
            {
                remarkValue[1].text = "跑酷时间不超过:";
            }
            if (remarkValue[2] != null)
            {
                remarkValue[2].text = "击杀时间不超过:";
            }
            if (infoValue[0] != null)
            {
                // The three pass conditions come from the SmallPassDB row, with units appended
                // ("次" or "秒").
                infoValue[0].text = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).Condition + "次";
            }
            if (infoValue[1] != null)
            {
                infoValue[1].text = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).Condition2 + "秒";
            }
            if (infoValue[2] != null)
            {
                infoValue[2].text = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).Condition3 + "秒";
            }

            for (int i = 0; i < 3; i++)
            {
                infoValue[i].transform.localPosition = new Vector3(155, 0, 0);
                remarkValue[i].transform.localPosition = new Vector3(15, 0, 0);
            }

            // Rows 0-2 are shown for the three conditions, and rows 3-4 left over from BigMap are
            // hidden.
            for (int i = 0; i < 5; i++)
            {
                if (i < 3)
                {
                    infoValue[i].transform.localPosition = new Vector3(155, 0, 0);
                    remarkValue[i].transform.localPosition = new Vector3(15, 0, 0);
                    Helper.SetActiveSelf(infoValue[i].transform.parent.gameObject, true);
                }
                else
                {
                    Helper.SetActiveSelf(infoValue[i].transform.parent.gameObject, false);
                }
            }


            Helper.SetActiveSelf(tagRecord.gameObject, false);


            uiGridinfo.transform.localPosition = new Vector3(-361.65f, -80, 0);
            uiGridinfo.cellHeight = 52;
            uiGridinfo.Reposition();

        }

        #endregion

        #region Stage

        Scene sceneData = null;

        Scene monsterData = null;

        if (sceneData == null)
        {
            // Pass time uses the level id as the SceneDB key. The monster comes from the scene
            // named by the pass's FightId.
            sceneData = DBFacade.Instance.SceneDB.Get(UITool.Instance.SmallMapLevel);
        }

        if(monsterData == null)
        {
            monsterData = DBFacade.Instance.SceneDB.Get(DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel).FightId);
        }

        if (sceneData != null && passTime != null)
        {
            passTime.text = sceneData.PassTime + "秒";
        }

        if (monsterData != null && giantType != null)
        {
            // The monster type name comes from the scene's MonsterId, then MonsterDB's
            // MonsterTypeId, then MonsterTypeDB.
            giantType.text = DBFacade.Instance.MonsterTypeDB.Get(DBFacade.Instance.MonsterDB.Get(monsterData.MonsterId).MonsterTypeId).Name;
        }
        #endregion

        #region Hero

        if (heroModel != null)
        {
            // The previous model is destroyed so repeated shows do not stack models.
            Destroy(heroModel);
        }
        // The model is loaded by player id and parented two levels above heroObj. It is scaled by
        // 200, put on layer 8 and turned 180 degrees about y.
        GameObject model = Instantiate(ResourceWraper.LoadModel(playerInfo.ID)) as GameObject;
        model.transform.parent = heroObj.transform.parent.parent;
        model.transform.localPosition = new Vector3(290, -104, -100);
        model.transform.localScale = new Vector3(200, 200, 200);

        // The added controller plays Idle by default with nothing queued after it.
        AnimationController animationController = model.AddComponent<AnimationController>();

        animationController.DefaultAnimation = AnimationController.AnimationKey.Idle;

        animationController.DefaultAnimationQueued = AnimationController.AnimationKey.None;

        NGUITools.SetLayer(model, 8);//Layers.UI

        model.transform.Rotate(new Vector3(0, 180, 0));

        heroModel = model;
        #endregion
    }

    /// <summary>
    /// 设置每个关卡的星星
    /// </summary>
    void SetStar(params bool[] star)
    {
        // Arrays shorter than three leave the stars as they were. Otherwise each of the first
        // three stars is shown as filled (true) or empty (false).
        if (star.Length < 3)
        {
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            if (star[i])
            {
                levelStar[i].spriteName = "Icon_star1";
            }
            else
            {
                levelStar[i].spriteName = "Icon_star2";
            }
            Helper.SetActiveSelf(levelStar[i].gameObject, true);
        }
    }

    void InitStuff(int amount)
    {
        // Zero or negative amounts build no slots and keep the template visible.
        if (amount <= 0)
        {
            return;
        }

        dictItemPrefab.Clear();

        GameObject go = null;
        ItemPrefab item = null;

        for (int i = 0; i < amount; i++)
        {
            // Each clone takes the template's parent, position and unit scale, and is stored under
            // its slot index.
            go = Instantiate(itemPrefab.gameObject) as GameObject;
            go.transform.parent = itemPrefab.transform.parent;
            go.transform.position = itemPrefab.transform.position;
            go.transform.localScale = Vector3.one;
            item = go.GetComponent<ItemPrefab>();
            dictItemPrefab.Add(i, item);
        }

        Helper.SetActiveSelf(itemPrefab.gameObject, false);

        UIEventListener listener;
        for (int i = 0; i < amount; i++)
        {
            // Slot i shows the icon of the i-th sellable stuff, in table order. dictStuffIcon
            // uses the same counter, so the slot index and the icon index line up.
            dictItemPrefab[i].SetIcon(dictStuffIcon[i]);
            listener = UIEventListener.Get(dictItemPrefab[i].gameObject);
            // Slot clicks go to OnClick, which matches them against dictItemPrefab.
            listener.RegisterClick(OnClick);
        }
    }

    /// <summary>
    /// Purchase callback given to BuyRune. gem picks the currency and num is the quantity. A
    /// quantity of 0 returns before the guide is closed.
    /// </summary>
    void BuyItem(bool gem, int num)
    {
        if (num == 0)
        {
            return;
        }

        if (gem)
        {
            if (currentItemID != -1)
            {
                XApplication.GetInstance().SendNotification("CommandBuy", new ConsumeVO()
                {
                    ID = currentItemID,
                    Money = MoneyType.Gem,
                    param = num
                });
            }
        }
        else
        {
            if (currentItemID != -1)
            {
                XApplication.GetInstance().SendNotification("CommandBuy", new ConsumeVO()
                {
                    ID = currentItemID,
                    Money = MoneyType.Coin,
                    param = num
                });
            }
        }

        // The guide closes after the buy request, and also when currentItemID is -1 and nothing
        // was sent.
        UIManager.Instance.CloseUI<UIGuide>();
    }

    #endregion

    #region Event
    
    void OnPress(GameObject go, bool state)
    {
        // The tooltip shows on press only outside BigMap mode and always hides on release.
        if (go == levelIcon.gameObject)
        {
            if (state)
            {
                if (UITool.Instance.ByWhatInto != "BigMap")
                {
                    Helper.SetActiveSelf(tipPanel.gameObject, true);
                }
            }
            else
            {
                Helper.SetActiveSelf(tipPanel.gameObject, false);
            }
        }
    }

    void OnDrag(GameObject go, Vector2 delta)
    {
        if (go == heroObj)
        {
           
            // The rotation angle is delta.x × 100 × deltaTime. For example, a 10-pixel drag in a
            // 0.02 s frame turns the model 20 degrees.
            heroModel.transform.Rotate(new Vector3(0, delta.x * rotateSpeed * Time.deltaTime, 0));
        }
    }

    void OnClick(GameObject go)
    {
        #region 按钮

        if (go == startFight.gameObject)
        {

            #region 引导
            // Starting the fight marks each pending guide step as done for its active mode and
            // saves. Step 0 also sends "CommandGetSignin".
            if (GuideVo.IsGuide[0] == 0 && UITool.Instance.SmallMapLevel == 0 && UITool.Instance.IsGuideBuyRelive)
            {
                XApplication.GetInstance().SendNotification("CommandGetSignin");
                GuideVo.IsGuide[0] = 1;
                GuideVo.Save();
            }

            if (GuideVo.IsGuide[7] == 0 && UITool.Instance.IsGuideCoinMode)
            {
                GuideVo.IsGuide[7] = 1;
                GuideVo.Save();
            }
            if (GuideVo.IsGuide[8] == 0 && UITool.Instance.IsGuideEscapeMode)
            {
                GuideVo.IsGuide[8] = 1;
                GuideVo.Save();
            }
            if (GuideVo.IsGuide[9] == 0 && UITool.Instance.IsGuideRuneMode)
            {
                GuideVo.IsGuide[9] = 1;
                GuideVo.Save();
            }
            if (GuideVo.IsGuide[10] == 0 && UITool.Instance.IsGuideKillMode)
            {
                GuideVo.IsGuide[10] = 1;
                GuideVo.Save();
            }
            UIManager.Instance.CloseUI<UIGuide>();
            #endregion

            SmallPass smallPass = null;

            smallPass = DBFacade.Instance.SmallPassDB.Get(UITool.Instance.SmallMapLevel);

            // With no pass row for the level, nothing further happens and the screen stays open.
            if (smallPass == null)
            {
                return;
            }

            //小关卡进入时的剧情
            if (smallPass.BeforePlotId != -1)
            {
                // When the pass has a plot before it, the Plot UI opens (with ID 1) in place of
                // starting the level, and this screen stays open.
                UIManager.Instance.MutexFirstUI<Plot>(new Plot.ChoosePlot()
                {
                    ID = 1
                });
            }
            else
            {
                // Level ids of 200 and up close BigMap; lower ids close SmallMap.
                if (UITool.Instance.SmallMapLevel >= 200)
                {
                    UIManager.Instance.CloseUI<BigMap>();
                }
                else
                {
                    UIManager.Instance.CloseUI<SmallMap>();
                }

                // The level is chosen before Main and this screen close, and the mask is reset
                // with false, unlike the plain close path.
                XApplication.GetInstance().SendNotification("CommandChooseLevel", UITool.Instance.SmallMapLevel);
                UIManager.Instance.CloseUI<Main>();
                UIMask.Instance.ResetFirstMask(false);
                Close();
            }
        }
        else if (go == strengthen.gameObject)
        {
            UIManager.Instance.MutexFirstUI<Rune>();
        }
        else if (go == leftMove.gameObject)
        {
            // With more than three items, each click scrolls 76 units. With three or fewer, Update
            // runs the auto-slide.
            if (itemCount > 3)
            {
                Vector3 pos = uiDragablePanel.transform.localPosition;
                // Left scrolling stops once the panel is back at 0. Each step moves 76 units.
                if (pos.x <= -76)
                {
                    uiDragablePanel.MoveRelative(dragLeftOffset);
                }
            }
            else
            {
                isMovePanel = true;
            }

        }
        else if (go == rightMove.gameObject)
        {
            if (itemCount > 3)
            {
                Vector3 pos = uiDragablePanel.transform.localPosition;

                // Right scrolling continues while x ≥ -(itemCount-3)×80. With 5 items the limit is
                // -160, so the panel steps 0, -76, -152, -228 and then stops.
                if (pos.x >= -((itemCount - 3) * 80))
                {
                    uiDragablePanel.MoveRelative(dragRightOffset);
                }
            }
            else
            {
                isMovePanel = true;
            }
        }
        else if (go == closeUI)
        {
            UIMask.Instance.ResetFirstMask(true);
            Close();
        }

        #endregion

        #region 按钮2

        // Runs on every click, including button clicks; those simply match no slot.
        for (int i = 0; i < itemCount; i++)
        {
            if (go == dictItemPrefab[i].gameObject)
            {
                currentClickItem = i;

                // Scans stuff indices 0-41 for an entry whose icon name equals the slot's
                // IconName, and the last match wins. With no match, currentItemID keeps its
                // previous value.
                for (int j = 0; j < 42; j++)
                {
                    if (dictStuffID.ContainsKey(j) && dictStuffID[j] == dictItemPrefab[i].IconName)
                    {
                        currentItemID = j;
                    }
                }

                // BuyRune gets BuyItem as its callback, so the purchase uses currentItemID as it
                // stands when the player confirms.
                UIManager.Instance.MutexSecondUI<BuyRune>(new BuyRune.BuyInfo()
                {
                    Fun = BuyItem,
                    By = "FightBefore",
                    ID = currentItemID
                });
            }
        }

        #endregion
    }
    #endregion
}
