/*
 * Tells the player they lack gems or coins and offers to open the mall at the matching page.
 * OnShow takes a ConfirmOrCancel from param, and RefreshData sets the message from its By. Both
 * buttons and Escape act only while that param is set, and each closes the panel and resets the
 * second mask.
 */
using UnityEngine;
using XMVC;
using XUtility;

public class ConfirmTip : UIBase
{
    public class ConfirmOrCancel
    {
        public string By;
    }
    #region 成员变量
    [SerializeField]
    private GameObject goMall;
    [SerializeField]
    private GameObject closeUI;
    [SerializeField]
    private UILabel tipText;
    private ConfirmOrCancel confirmOrCancel;
    #endregion

    #region 覆写方法
    protected override void Init()
    {
        base.Init();
        UIEventListener.Get(goMall).RegisterClick(OnClick);
        UIEventListener.Get(closeUI).RegisterClick(OnClick);
        Close();
    }
    protected override void OnShow()
    {
        base.OnShow();
        confirmOrCancel = (ConfirmOrCancel)param;
        RefreshData();
    }
    protected override void OnClose()
    {
        confirmOrCancel = null;
        base.OnClose();
    }
    #endregion

    #region 顶级方法
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)&&confirmOrCancel!=null)
        {
            Close();
            UIMask.Instance.ResetSecondMask();
        }
    }
    #endregion

    #region 私有方法
    private void RefreshData()
    {
        if(confirmOrCancel!=null)
        {
            // Only "Gem" and "Coin" set a message; any other value keeps the previous text.
            if(confirmOrCancel.By=="Gem")
            {
                if(tipText!=null)
                {
                    tipText.text = "宝石不足,去商城吧";
                }
            }
            else if(confirmOrCancel.By=="Coin")
            {
                tipText.text = "金币不足,去商城吧";
            }
        }
    }
    private void OnClick(GameObject go)
    {
        if(go==goMall)
        {
            if (confirmOrCancel != null)
            {
                // Coins open the mall with ID 1; gems open it with a default MallInfo.
                if (confirmOrCancel.By == "Coin")
                {
                    UIManager.Instance.MutexFirstUI<Mall>(new Mall.MallInfo { ID = 1 });
                }
                else if (confirmOrCancel.By == "Gem")
                {
                    UIManager.Instance.MutexFirstUI<Mall>(new Mall.MallInfo());
                }
                Close();
                UIMask.Instance.ResetSecondMask();
            }
        }
        else if(go==closeUI)
        {
            if (confirmOrCancel != null)
            {
                Close();
                UIMask.Instance.ResetSecondMask();
            }
        }
    }

    #endregion
}
