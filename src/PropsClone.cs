/*
 * Drives one purchasable item cell. A caller sets its sprite, label and item id, and a click on
 * the execute button opens the BuyRune dialog with BuyItem as its callback. BuyItem turns the
 * chosen currency and quantity into a CommandBuy notification.
 */
using UnityEngine;
using XDB;
using XMVC;
using XUtility;
using PureMVC.Patterns;

public class PropsClone : MonoBehaviour
{
    #region [Field]
    [SerializeField]
    private UISprite imgRune;
    [SerializeField]
    private UILabel labName;
    [SerializeField]
    private GameObject execute;
    [SerializeField]
    private UIGrid uiGrid;
    [SerializeField]
    private GameObject SuccesEffect;

    GameObject tempObj = null;
    int stuffID = -1;
    Vector3 tempPos = Vector3.zero;
    #endregion

    #region [MonoBehaviour]

    /// <summary>
    /// An empty sprite name leaves the whole cell unchanged, including stuffID, which keeps its
    /// previous value, or -1 if no call has succeeded yet.
    /// </summary>
    public void SetAttribute(string imgName, string text, int itemID)
    {
        if (string.IsNullOrEmpty(imgName))
        {
            return;
        }
        imgRune.spriteName = imgName;
        labName.text = text;

        stuffID = itemID;
    }

    public void SetGrid()
    {
        if (null == uiGrid)
        {
            return;
        }

        uiGrid.Reposition();
    }

    /// <summary>
    /// Assigning onClick replaces any handler already on execute; the success effect starts hidden.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(execute).onClick = OnClick;
        Helper.SetActive(SuccesEffect, false);
    }
    #endregion

    #region Utility Function

    private void OnClick(GameObject go)
    {
        if (execute == go)
        {
            tempObj = execute;
            // The button's world position is recorded in UITool before BuyRune opens.
            UITool.Instance.Pos = execute.transform.position;
            UIManager.Instance.MutexSecondUI<BuyRune>(new BuyRune.BuyInfo()
                                                                      {
                                                                          Fun = BuyItem,
                                                                          By = "FightBefore",
                                                                          ID = stuffID,
                                                                      });
        }
    }

    /// <summary>
    /// Called back by the dialog with the currency choice and quantity. A quantity of 0 or an unset
    /// item id sends nothing; otherwise gem picks MoneyType.GEM and false picks COIN, and the
    /// quantity travels in param.
    /// </summary>
    private void BuyItem(bool gem, int num)
    {
        if(0 == num)
        {
            return;
        }
        if (-1 != stuffID)
        {
            if (gem)
            {
                XApplication.GetInstance().SendNotification("CommandBuy", new ConsumeVO()
                {
                    ID = stuffID,
                    Money = MoneyType.GEM,
                    param = num
                });
            }
            else
            {
                XApplication.GetInstance().SendNotification("CommandBuy", new ConsumeVO()
                {
                    ID = stuffID,
                    Money = MoneyType.COIN,
                    param = num
                });
            }
        }
    }
    #endregion
}
