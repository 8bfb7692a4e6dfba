/*
 * Drives a daily sign-in reward panel with eight gift slots. Init wires every receive button to
 * OnClick, subscribes the panel to the "EventSigninResult" and "EventGetSigin" notifications, then
 * hides it. When "EventGetSigin" arrives while the panel is hidden, RefreshMediator shows the
 * panel and fills each slot from the SiginInfoVO: its icon, its count, and a claimed, claimable or
 * locked state. Clicking a button sends "CommandSignin", closes the panel and shows UIToTop with
 * the stored reward name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XUtility;
using XDB;
using XMVC;
using PureMVC.Patterns;
using PureMVC.Interfaces;

public class DailyAward : UIBase, IXMediator
{

    [SerializeField]
    private UISprite[] awardState;
    [SerializeField]
    private UISprite[] awardIcon;
    [SerializeField]
    private UIImageButton[] awardReceive;
    [SerializeField]
    private UILabel[] awardNum;
    [SerializeField]
    private UISprite[] awardNumBox;
    [SerializeField]
    private UIButtonSound[] receiveSound;

    /// <summary>
    /// Indexed by gift ID, not by slot, so each gift ID must be between 0 and 4.
    /// </summary>
    private string[] awardSound = { "UI_BuyCoin", "ChiJiSu", "ChiJiSu", "UI_BuyGem", "ChiJiSu" };
    private static Dictionary<string, int> am;
    /// <summary>
    /// Base size of a count's background box; its width grows by 7 for each digit after the first.
    /// </summary>
    private Vector3 numboxScale = new Vector3(25f, 22f, 1f);
    private int currentSign = -1;
    /// <summary>
    /// Set while filling the claimable slot and passed to UIToTop on click; OnShow clears it.
    /// </summary>
    private string rewardName = string.Empty;

	protected override void Init()
    {
        base.Init();

        // Assumes awardReceive holds at least eight buttons.
        for (int i = 0; i < 8; i++)
        {
            UIEventListener listener = UIEventListener.Get(awardReceive[i].gameObject);
            listener.RegisterClick(OnClick);
        }
        XApplication.GetInstance().RegisterMediator(this, "EventSigninResult");
        XApplication.GetInstance().RegisterMediator(this, "EventGetSigin");
        Close();

	}

    protected override void OnShow()
    {
        base.OnShow();
        numboxScale = new Vector3(25f, 22f, 1f);
        rewardName = string.Empty;
        InitData();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    private void Update()
    {

    }

    public void RefreshMediator(string key, object go)
    {
        Icon icon = null;
        string awardIconName = string.Empty;
        // Events that arrive while the panel is already showing are ignored, so the slots are
        // filled once per showing.
        if (!this.IsShowing)
        {
            switch (key)
            {
                case "EventGetSigin":
                    base.Show();
                    SiginInfoVO info = (SiginInfoVO)go;
                    if (info != null)
                    {
                        for (int i = 0; i < info.Gifts.Length; i++)
                        {
                            icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.StuffDB.Get(info.Gifts[i].ID).Icon);
                            if (icon != null)
                            {
                                awardIconName = icon.IconPath;
                                // Drops everything up to the first slash, so "a/b" becomes "b"; a
                                // path without a slash is kept whole because IndexOf returns -1.
                                awardIconName = awardIconName.Substring(awardIconName.IndexOf("/") + 1);
                                awardIcon[i].spriteName = awardIconName;
                                awardIconName = string.Empty;
                                awardNum[i].text = string.Empty + info.Gifts[i].Count;
                                // A count of 150 has three digits, giving two passes and a width
                                // of 39; the width is reset to 25 afterwards for the next slot.
                                for (int j = 1; j < awardNum[i].text.Length; j++)
                                {
                                    numboxScale.x += 7;
                                }
                                awardNumBox[i].transform.localScale = numboxScale;
                                numboxScale.x = 25f;
                                
                            }
                            //已领取
                            if (i < info.Count)
                            {
                                awardState[i].spriteName = "Icon_yilingqu";
                                awardState[i].transform.localPosition = new Vector3(0.5f, 0.5f, 0f);
                                awardState[i].transform.localScale = new Vector3(63f, 63f, 1f);
                            }
                            //正可以领取
                           else if (i == info.Count)
                            {
                                // Only the slot whose index equals info.Count gets an enabled
                                // button. If its icon is missing, rewardName keeps its cleared
                                // value.
                                Helper.SetActiveSelf(awardState[i].gameObject, false);
                                awardReceive[i].isEnabled = true;
                                if (icon != null)
                                {
                                    rewardName = icon.Name + info.Gifts[i].Count;
                                }
                            }
                            //可领取不到
                            else if (i > info.Count)
                            {
                                // Slots past info.Count show a smaller lock sprite, offset toward
                                // the corner.
                                awardState[i].spriteName = "Icon_suo";
                                awardState[i].transform.localPosition = new Vector3(-18f, 15f, 0f);
                                awardState[i].transform.localScale = new Vector3(29f, 30f, 1f);
                                
                            }
                            // The clip loads only while the slot has none, so it is kept across
                            // later showings.
                            if (receiveSound[i].audioClip == null)
                            {
                                receiveSound[i].audioClip = ResourceWraper.Load<AudioClip>("Audio/" + awardSound[info.Gifts[i].ID]);
                            }
                        }
                        
                    }
                    break;

            }
        }
    }

    //初始化数据
    private void InitData()
    {
        // Loops by awardState's length but also indexes awardReceive, so that array must be at
        // least as long.
        for (int i = 0; i < awardState.Length; i++)
        {
            Helper.SetActiveSelf(awardState[i].gameObject, true);
            this.awardReceive[i].isEnabled = false;
        }
    }

    //领取
    private void OnClick(GameObject go)
    {
        // Finds the slot of the clicked button. Only the claimable slot's button is enabled, which
        // keeps rewardName matched to the click.
        for (int i = 0; i < 8; i++)
        {
            if (go == awardReceive[i].gameObject)
            {
                this.currentSign = i;
                XApplication.GetInstance().SendNotification("CommandSignin");
                Close();
                UIManager.Instance.ShowUI<UIToTop>(new UIToTop.ReceiveInfo() { Name = rewardName });
            }
        }
    }

}
