/*
 * Drives one weapon entry with a weapon image, a name image and a row of fragment slots. SetGroup
 * supplies the slot sprites, labels and stuff ids. Clicking a slot whose stuff the bag lacks opens
 * BuyRune with BuyItem as its callback, and BuyItem then sends a CommandBuy notification paid in
 * gems or gold. Holding the tip button shows the remark of the weapon whose ImgName matches one of
 * the button's sprites.
 */
using UnityEngine;
using XUtility;
using XDB;
using XMVC;

public class FragmentClone : MonoBehaviour
{
    [SerializeField]
    private UISprite imgWeapon;
    [SerializeField]
    private UISprite imgName;
    [SerializeField]
    private UISprite[] imgMents;
    [SerializeField]
    private UILabel[] labName;
    [SerializeField]
    private GameObject[] execute;
    [SerializeField]
    private UIGrid uiGrid;
    [SerializeField]
    private GameObject SuccesEffect;
    [SerializeField]
    private UIPanel tipPanel;
    [SerializeField]
    private UILabel tipValue;
    [SerializeField]
    private GameObject btnTip;

    private PlayerInfoVO playerVO;

    private UISprite weaponImg;
    private XDB.Weapon weapon;

    /// <summary>
    /// Stuff id per slot, indexed the same way as execute; it stays empty until SetGroup runs.
    /// </summary>
    private int[] stuffID = new int[0];
    private int[] weaponID = new int[0];

    Vector3 tempPos = Vector3.zero;
    /// <summary>
    /// Slot of the last click. BuyItem reads it, so OnClick must set it before the purchase
    /// callback fires.
    /// </summary>
    int currentID = -1;
    /// <summary>
    /// 设置属性
    /// </summary>
    /// <param name="name1">武器图片名字</param>
    /// <param name="name2">武器名字图片名字</param>
    public void SetAttribute(string name1, string name2)
    {
        imgWeapon.spriteName = name1;
        imgName.spriteName = name2;
    }
    public void SetTip(string value)
    {

    }
    /// <summary>
    /// The loop runs over imgMents.Length, so mentsImg and mentsName need at least that many
    /// entries; ids is kept as given and later indexed by execute slot.
    /// </summary>
    public void SetGroup(string[] mentsImg, string[] mentsName, int[] ids)
    {
        for (int i = 0; i < imgMents.Length; i++)
        {
            imgMents[i].spriteName = mentsImg[i];
            labName[i].text = mentsName[i];
        }
        stuffID = ids;
    }
    public void SetGrid()
    {
        if (uiGrid == null)
        {
            return;
        }
        uiGrid.Reposition();
    }
    /// <summary>
    /// Hooks the slot clicks and the tip press, hides the success effect and tip panel, and caches
    /// the player info that OnClick reads.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < execute.Length; ++i)
        {
            UIEventListener.Get(execute[i]).onClick = OnClick;
        }

        UIEventListener.Get(btnTip).onPress = OnPress;
        Helper.SetActive(SuccesEffect, false);

        Helper.SetActiveSelf(tipPanel.gameObject, false);

        if (playerVO == null)
        {
            PlayerInfoProxy playerProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            if (playerProxy != null)
            {
                playerVO = playerProxy.PlayerInfo;
            }
        }
    }
    private void OnClick(GameObject go)
    {
        for (int i = 0; i < execute.Length; ++i)
        {
            if (go == execute[i])
            {
                currentID = i;
                // Records the clicked slot's world position in UITool before any buy panel opens.
                UITool.Instance.Pos = execute[i].transform.position;

                // Only a missing stuff opens BuyRune; clicking an owned one does nothing.
                if (!playerVO.Bags.ContainsKey(stuffID[currentID]))
                {
                    UIManager.Instance.MutexSecondUI<BuyRune>(new BuyRune.BuyInfo()
                    {
                        Fun = BuyItem,
                        ID = stuffID[i],
                        By = "FightBefore"
                    });
                }
            }
        }
    }

    private void OnPress(GameObject go, bool state)
    {
        if (go == btnTip)
        {
            if (state)
            {
                // Takes the sprite at index 2 among those that GetComponentsInChildren returns for
                // btnTip and its children.
                weaponImg = btnTip.GetComponentsInChildren<UISprite>()[2];
                // Every weapon row is checked, so the last match sets the text; with no match the
                // previous text stays.
                for (int i = 0; i < DBFacade.Instance.WeaponDB.Count; i++)
                {
                    weapon = DBFacade.Instance.WeaponDB.Get(i);

                    if (weapon.ImgName == weaponImg.spriteName)
                    {
                        tipValue.text = weapon.Remark;
                    }
                }
                Helper.SetActiveSelf(tipPanel.gameObject, true);
            }
            else
            {
                Helper.SetActiveSelf(tipPanel.gameObject, false);
            }
        }
    }
    /// <summary>
    /// A quantity of 0 or a slot id of -1 sends nothing. Otherwise gem picks GEM over GOLD, and num
    /// is passed as the quantity.
    /// </summary>
    private void BuyItem(bool gem, int num)
    {
        if (num == 0)
        {
            return;
        }

        if (stuffID[currentID] != -1)
        {
            if (gem)
            {
                ConsumeVO consume = new ConsumeVO();
                consume.ID = stuffID[currentID];
                consume.Money = MoneyType.GEM;
                consume.param = num;
                XApplication.GetInstance().SendNotification("CommandBuy", consume);
            }
            else
            {
                ConsumeVO consume = new ConsumeVO();
                consume.ID = stuffID[currentID];
                consume.Money = MoneyType.GOLD;
                consume.param = num;
                XApplication.GetInstance().SendNotification("CommandBuy", consume);
            }
        }
    }
}
