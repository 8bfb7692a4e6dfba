/*
 * Shows one shared dialog for many situations. The OneOrTwo passed in param names the situation in
 * By, and SwitchState uses it to pick the prompt text, button sprites and which panel is active.
 * OnClick then acts on the same By value: some kinds navigate or quit, and others hand the choice
 * to Fun as true or false before closing. Each path also resets either the first or the second UI
 * mask. OnClose clears the parameter and the flag and sets CurrentSecondPanel to "None", and the
 * Escape key is handled only for ExitGame and Fight.
 */
using UnityEngine;
using XUtility;
using XMVC;
using PureMVC.Patterns;
using XDB;

public class GameMessage : UIBase
{
    /// <summary>
    /// By selects the situation. Value splits Fight into 0 and 1, GoValue is the Mall id for
    /// BuyHero and BuyPet, gala is the text for Integration, and Fun receives the answer for the
    /// callback-driven kinds.
    /// </summary>
    public class OneOrTwo
    {
        public string By;
        public int Value;
        public CustomerAction<bool> Fun;
        public int GoValue;
        public string gala;
    }

    [SerializeField]
    private UIImageButton confirm;
    [SerializeField]
    private UIPanel diePanel;
    [SerializeField]
    private UIPanel pausePanel;
    [SerializeField]
    private UIImageButton confirm2;
    [SerializeField]
    private UIImageButton cancel;
    [SerializeField]
    private UILabel textTip;
    [SerializeField]
    private UIImageButton closeUI;

    [SerializeField]
    private UISprite imgOk;
    [SerializeField]
    private UISprite imgOk2;
    [SerializeField]
    private UISprite imgCancel;

    private OneOrTwo oneOrTwo;

    /// <summary>
    /// Set once a param with a non-empty By is shown, and reset in OnClose so each show starts
    /// fresh.
    /// </summary>
    private bool isDo = false;

    private PlayerInfoProxy playerProxy;
    private PlayerInfoVO playVO;

    /// <summary>
    /// All four buttons share OnClick, which tells them apart by GameObject; the dialog then closes
    /// until it is shown.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        UIEventListener listener = UIEventListener.Get(confirm.gameObject);
        listener.onClick = OnClick;
        listener = UIEventListener.Get(confirm2.gameObject);
        listener.onClick = OnClick;
        listener = UIEventListener.Get(cancel.gameObject);
        listener.onClick = OnClick;
        listener = UIEventListener.Get(closeUI.gameObject);
        listener.onClick = OnClick;
        Close();
    }
    protected override void OnShow()
    {
        base.OnShow();

        // The proxy is cached, but playVO is re-read on each show; the Relive and BuyRelive
        // prompts use it.
        if (playerProxy == null)
        {
            playerProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
        }
        if (playerProxy != null)
        {
            playVO = playerProxy.PlayerInfo;
        }

        oneOrTwo = (OneOrTwo)param;
        SwitchState();
    }
    protected override void OnClose()
    {
        // Clears the current parameter and flag before the base close so the next show cannot
        // reuse them.
        this.oneOrTwo = null;
        isDo = false;
        UIManager.Instance.CurrentSecondPanel = "None";
        base.OnClose();
    }
    private void Update()
    {
        // Reacts only while UIManager reports GetPanelVis as false, and only for ExitGame and
        // Fight; the Fight path also sends an unpause and resets both masks.
        if (Input.GetKeyUp(KeyCode.Escape) && !UIManager.Instance.GetPanelVis())
        {
            if (oneOrTwo.By == "ExitGame")
            {
                Close();
                UIMask.Instance.ResetFirstMask(false);
            }
            else if (oneOrTwo.By == "Fight")
            {
                XApplication.GetInstance().SendNotification("CommandGamePause", false);
                Close();
                UIMask.Instance.ResetSecondMask();
                UIMask.Instance.ResetFirstMask(false);
            }
        }
    }
    /// <summary>
    /// closeUI is hidden first and shown again only for Fight with Value 1, and the button sprites
    /// are reset to their defaults so one situation's sprites never carry into the next. Example:
    /// Fight with Value 1 swaps both confirm sprites and the cancel sprite and selects panel 1,
    /// while Fight with Value 0 keeps the defaults on panel 0.
    /// </summary>
    private void SwitchState()
    {
        if (oneOrTwo != null && oneOrTwo.By != string.Empty)
        {
            isDo = true;
        }

        Helper.SetActive(closeUI.gameObject, false);
        if (isDo)
        {
            UISprite confirmimg = confirm.GetComponentInChildren<UISprite>();
            UISprite confirmimg2 = confirm2.GetComponentInChildren<UISprite>();
            UISprite cancelimg = cancel.GetComponentInChildren<UISprite>();

            imgOk.spriteName = "But_queding_normal";
            imgOk2.spriteName = "But_queding_normal";
            imgCancel.spriteName = "But_quxiao_normal";

            if (oneOrTwo.By == "Fight")
            {
                if (oneOrTwo.Value == 0)
                {
                    SwitchPanel(0);
                    if (textTip != null)
                    {
                        textTip.text = "不会跑快点呀,你看都没时间了";
                    }
                }
                else if (oneOrTwo.Value == 1)
                {
                    Helper.SetActive(closeUI.gameObject, true);
                    imgOk.spriteName = "But_chonglai_normal";
                    imgOk2.spriteName = "But_chonglai_normal";
                    imgCancel.spriteName = "But_tuichu_normal";
                    SwitchPanel(1);
                    if (textTip.text != null)
                    {
                        textTip.text = "是否退出";
                    }
                }
            }
            else if (oneOrTwo.By == "DisableForge")
            {
                SwitchPanel(0);
                if (textTip != null)
                {
                    textTip.text = "不可锻造";
                }
            }
            else if (oneOrTwo.By == "BuyHero" || oneOrTwo.By == "BuyPet")
            {
                SwitchPanel(0);
                if (textTip != null)
                {
                    textTip.text = "目前没有足够的货币，是否去商店购买？";
                }
            }
            else if (oneOrTwo.By == "EquipWeapon")
            {
                SwitchPanel(1);
                if (textTip != null)
                {
                    textTip.text = "要装备吗?";
                }
            }
            else if (oneOrTwo.By == "Relive")
            {
                SwitchPanel(1);
                if (textTip != null)
                {
                    // The count shown comes from the bag entry with key 4.
                    textTip.text = "嘿, 想活吗?(尚有" + playVO.Bags[4].Count + "个复活水晶)";
                }
            }
            else if (oneOrTwo.By == "BuyRelive")
            {
                SwitchPanel(1);
                if (textTip != null)
                {
                    textTip.text = "是否购买复活水晶以得重生?(宝石:" + playVO.Crystal + "个)";
                }
            }
            else if (oneOrTwo.By == "MallTip")
            {
                SwitchPanel(1);
                if (textTip != null)
                {
                    textTip.text = "确定要购买吗?";
                }
            }
            else if (oneOrTwo.By == "ExitGame")
            {
                SwitchPanel(1);
                if (textTip != null)
                {
                    textTip.text = "确认退出吗?";
                }
            }
            else if (oneOrTwo.By == "MallContectServer")
            {
                SwitchPanel(0);
                if (textTip != null)
                {
                    textTip.text = "请连接网络";
                }
            }
            else if (oneOrTwo.By == "BuyLevel")
            {
                SwitchPanel(1);
                if (textTip != null)
                {
                    textTip.text = "充值6人民币可解锁全部关卡，并获得\n6种符文×2（数量），是否充值？";
                }
            }
            else if (oneOrTwo.By == "BuyMsg")
            {
                SwitchPanel(1);
                if (textTip != null)
                {
                    textTip.text = "是否使用短信复活？";
                }
            }
            else if (oneOrTwo.By == "BuyGift")
            {
                SwitchPanel(1);
                if (textTip != null)
                {
                    textTip.text = "花费0.1元可以购买新手礼包（钻石*10 / 金币*1000 / 复活水晶*1）？";
                }
            }
            else if (oneOrTwo.By == "Integration")
            { 
                SwitchPanel(0);
                if (textTip != null)
                {
                    // Integration shows whatever text the caller put in gala.
                    textTip.text = oneOrTwo.gala;
                }
            }
        }
    }
    /// <summary>
    /// Key 0 shows diePanel and 1 shows pausePanel, each hiding the other; any other key leaves
    /// both as they are.
    /// </summary>
    private void SwitchPanel(int key)
    {
        if (key == 0)
        {
            Helper.SetActiveSelf(diePanel.gameObject, true);
            Helper.SetActiveSelf(pausePanel.gameObject, false);
        }
        else if (key == 1)
        {
            Helper.SetActiveSelf(diePanel.gameObject, false);
            Helper.SetActiveSelf(pausePanel.gameObject, true);
        }
    }
    /// <summary>
    /// Both confirm buttons behave the same. Kinds opened over a second-level UI reset the second
    /// mask; the rest reset the first mask, with Integration passing true.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go == confirm.gameObject || go == confirm2.gameObject)
        {
            if (oneOrTwo.By == "Fight")
            {
                Close();
                UIMask.Instance.ResetFirstMask(false);
                // Closes and sends CommandChooseLevel with the small-map level from UITool.
                XApplication.GetInstance().SendNotification("CommandChooseLevel", UITool.Instance.SmallMapLevel);
            }
            else if (oneOrTwo.By == "DisableForge")
            {
                Close();
                UIMask.Instance.ResetSecondMask();
            }
            else if (oneOrTwo.By == "BuyHero" || oneOrTwo.By == "BuyPet")
            {
                UIManager.Instance.MutexFirstUI<Mall>(new Mall.MallInfo()
                {
                    ID = oneOrTwo.GoValue
                });
                Close();
                UIMask.Instance.ResetSecondMask();
            }
            else if (oneOrTwo.By == "EquipWeapon" || oneOrTwo.By == "MallTip")
            {
                oneOrTwo.Fun(true);
                Close();
                UIMask.Instance.ResetSecondMask();
            }
            else if (oneOrTwo.By == "Relive" || oneOrTwo.By == "BuyRelive" || oneOrTwo.By == "BuyLevel" || oneOrTwo.By == "BuyMsg" || oneOrTwo.By == "BuyGift")
            {
                oneOrTwo.Fun(true);
                Close();
                UIMask.Instance.ResetFirstMask(false);
            }
            else if (oneOrTwo.By == "ExitGame")
            {
                // Quits the application without closing the dialog.
                Application.Quit();
            }
            else if (oneOrTwo.By == "MallContectServer")
            {
                Close();
                UIMask.Instance.ResetFirstMask(false);
            }
            else if (oneOrTwo.By == "Integration")
            {
                Close();
                UIMask.Instance.ResetFirstMask(true);
            }
        }
        else if (go == cancel.gameObject)
        {
            // Cancel during Fight unpauses, quits the scene, closes Fight, shows Main, and reopens
            // BigMap or SmallMap according to UITool.ByWhatInto. Kinds not listed in this branch
            // ignore cancel.
            if (oneOrTwo.By == "Fight")
            {
                XApplication.GetInstance().SendNotification("CommandGamePause", false);
                SceneWraper.Quit();
                Close();
                UIMask.Instance.ResetFirstMask(true);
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
            else if (oneOrTwo.By == "EquipWeapon" || oneOrTwo.By == "MallTip")
            {
                oneOrTwo.Fun(false);
                Close();
                UIMask.Instance.ResetSecondMask();
            }
            else if (oneOrTwo.By == "Relive" || oneOrTwo.By == "BuyRelive" || oneOrTwo.By == "BuyLevel" || oneOrTwo.By == "BuyMsg" || oneOrTwo.By == "BuyGift")
            {
                oneOrTwo.Fun(false);
                Close();
                UIMask.Instance.ResetFirstMask(false);
            }
            else if (oneOrTwo.By == "ExitGame")
            {
                Close();
                UIMask.Instance.ResetFirstMask(false);
            }
        }
        else if (go == closeUI.gameObject)
        {
            // Same steps as the Fight path of the Escape key: unpause, close, and reset both
            // masks.
            XApplication.GetInstance().SendNotification("CommandGamePause", false);
            Close();
            UIMask.Instance.ResetSecondMask();
            UIMask.Instance.ResetFirstMask(false);
        }
    }
}
