/*
 * Shows one hero or pet passed in as a HeroInfo, lets the player buy it with gems or coins or
 * equip it, and lets them spin its 3D model by dragging. OnShow takes the HeroInfo from param, and
 * InitData checks the player's owned roles or pets to choose between the owned and not-owned
 * panels, then builds the model and fills the labels from one RoleInitDB row. Each button click
 * becomes an XApplication notification carrying the ID, after which the panel closes and the first
 * mask is reset. The model stays alive between showings and is destroyed only when InitData builds
 * the next one.
 */
using System;
using UnityEngine;
using XMVC;
using XDB;
using XUtility;

/// <summary>
/// 英雄购买界面
/// </summary>
public class BuyHero : UIBase, IXMediator
{
    /// <summary>
    /// Parameter handed to the panel on show. Type is compared with RoleType.Role and RoleType.Pet,
    /// and ID is the RoleInitDB row; an ID of -1 skips the model and labels, and an ID of 0 counts
    /// as owned whenever the owned list has any entry.
    /// </summary>
    public class HeroInfo
    {
        public int ID;
        public int Type;
     }

    #region 成员变量
    [SerializeField]
    private GameObject exitUI;
    [SerializeField]
    private UILabel heroName;
    [SerializeField]
    private UILabel heroRemark;
    [SerializeField]
    private UILabel attackValue;
    [SerializeField]
    private UILabel gasValue;
    [SerializeField]
    private UILabel lifeValue;
    [SerializeField]
    private UILabel speedValue;
    [SerializeField]
    private UIPanel existPanel;
    [SerializeField]
    private GameObject equip;
    [SerializeField]
    private UIPanel notexistPanel;
    [SerializeField]
    private GameObject gem;
    [SerializeField]
    private GameObject coin;
    [SerializeField]
    private UILabel heroCoinWorth;
    [SerializeField]
    private UILabel heroGemWorth;
    [SerializeField]
    private GameObject heroObj;
    [SerializeField]
    private GameObject propertyGroup;
    
    /// <summary>
    /// Set from param in each OnShow and cleared in OnClose; the click handlers read it, so they
    /// rely on the panel being shown.
    /// </summary>
    private HeroInfo heroInfo;
    /// <summary>
    /// Fetched on the first InitData and kept for later showings.
    /// </summary>
    private PlayerInfoProxy playerInfo;
    private int doCount;
    /// <summary>
    /// Also fetched lazily in InitData; the guide check in OnShow and the equip click both read it
    /// after that first call.
    /// </summary>
    private SceneProxy sceneProxy;
    /// <summary>
    /// Model instance for the current hero, kept across showings and replaced in InitData.
    /// </summary>
    private GameObject heroModel;
    #endregion

    #region 覆写方法
    /// <summary>
    /// Wires every button and the drag area to the shared handlers, then closes so the panel starts
    /// hidden until shown.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        UIEventListener.Get(exitUI).RegisterClick(OnClick);
        UIEventListener.Get(gem).RegisterClick(OnClick);
        UIEventListener.Get(coin).RegisterClick(OnClick);
        UIEventListener.Get(equip).RegisterClick(OnClick);
        UIEventListener.Get(heroObj).RegisterDrag(OnDrag);

        Close();
    }
    protected override void OnShow()
    {
        base.OnShow();
        // The cast must come before InitData, which reads heroInfo, and InitData must run before
        // the guide check because it is what fetches sceneProxy.
        heroInfo = (HeroInfo)param;
        InitData();
        // Guide step 11 runs only while unfinished and when map-2 progress is exactly 10; the hand
        // points at the equip button, whose click marks the step done.
        if (GuideVo.IsGuide[11] == 0 && sceneProxy.CurrentProgressMap2 == 10)
        {
            UIGuide.MoreInfo moreInfo = new UIGuide.MoreInfo();
            moreInfo.HandLocalpos = new Vector3(455, 146, 0);
            moreInfo.ReceiveObj = equip;
            UIManager.Instance.ShowUI<UIGuide>(moreInfo);
        }
    }
    protected override void OnClose()
    {
        heroInfo = null;
        base.OnClose();
    }
    #endregion

    #region 顶级方法
    void Update()
    {
        // Escape behaves like the exit button.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Close();
            UIMask.Instance.ResetFirstMask(true);
        }
    }
    /// <summary>
    /// Returns at once while the panel is hidden; the switch handles no key beyond the default.
    /// </summary>
    public void RefreshMediator(string key, object go)
    {
        if (IsShowing == false)
        {
            return;
        }
        switch (key)
        {
            default:
                break;
        }
    }
    #endregion

    #region 私有方法

    /// <summary>
    /// 数据初始化
    /// </summary>
    private void InitData()
    {
        if (playerInfo == null)
        {
            playerInfo = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
        }
        if (sceneProxy == null)
        {
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        }

        // Default state is properties shown and the not-owned panel up; the loop below switches to
        // the owned panel on a match.
        Helper.SetActiveSelf(this.propertyGroup, true);
        Helper.SetActiveSelf(this.existPanel.gameObject, false);
        Helper.SetActiveSelf(this.notexistPanel.gameObject, true);

        int[] roles;
        // Any Type other than Role is checked against the pet list.
        if (heroInfo.Type == (int)RoleType.Role)
        {
            roles = playerInfo.Roles();
        }
        else
        {
            roles = playerInfo.Pets();
        }
        for (int i = 0; i < roles.Length; i++)
        {
            // For ID 0 the first element flips to the owned panel without comparing; an empty list
            // leaves the not-owned panel in either case.
            if (heroInfo.ID != 0)
            {
                if (roles[i] == heroInfo.ID)
                {
                    Helper.SetActiveSelf(this.existPanel.gameObject, true);
                    Helper.SetActiveSelf(this.notexistPanel.gameObject, false);
                    break;
                }
            }
            else
            {
                Helper.SetActiveSelf(this.existPanel.gameObject, true);
                Helper.SetActiveSelf(this.notexistPanel.gameObject, false);
            }
        }

        //防止重复详情
        if (heroInfo != null && heroInfo.ID != -1)
        {
            if (heroModel != null)
            {
                //把前一个英雄的模型删掉
                GameObject.Destroy(heroModel);
            }
            //把英雄模型实例化
            heroModel = GameObject.Instantiate(ResourceWraper.LoadModel(heroInfo.ID)) as GameObject;
            // Parented to the drag area's grandparent, so the localPosition and localScale below
            // are in that space; SetLayer puts the model and all its children on layer 8.
            heroModel.transform.parent = heroObj.transform.parent.parent;
            NGUITools.SetLayer(heroModel, 8);
            // Roles get an AnimationController idling in the attack pose with attack-run queued;
            // pets get PetBehaviour, their own placement and scale, and the property group hidden.
            // A Type that is neither keeps its default placement and gets no component.
            if (heroInfo.Type == (int)RoleType.Role)
            {
                Helper.SetActiveSelf(this.propertyGroup, true);

                AnimationController controller = heroModel.AddComponent<AnimationController>();
                controller.DefaultAnimation = AnimationController.AnimationKey.AttackIdle;
                controller.DefaultAnimationQueued = AnimationController.AnimationKey.AttackRun;
                heroModel.transform.localPosition = new Vector3(-166, -83, -100);
                heroModel.transform.localScale = new Vector3(180, 180, 180);
            }
            else if (heroInfo.Type == (int)RoleType.Pet)
            {
                Helper.SetActiveSelf(this.propertyGroup, false);

                PetBehaviour petBehaviour = heroModel.AddComponent<PetBehaviour>();
                heroModel.transform.localPosition = new Vector3(-180, 40, -100);
                heroModel.transform.localScale = new Vector3(600, 600, 600);
            }
            // A half turn about Y after placement; drags then add to this rotation.
            heroModel.transform.Rotate(new Vector3(0, 180, 0));

            // Every label reads the same RoleInitDB row by ID, and any label left unassigned is
            // skipped.
            if(heroName!=null)
            {
                heroName.text = DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).Name;
            }
            if(heroRemark!=null)
            {
                heroRemark.text = DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).Remark;
            }
            if(attackValue!=null)
            {
                attackValue.text = DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).InitAp.ToString();
            }
            if(gasValue!=null)
            {
                gasValue.text = DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).InitMp.ToString();
            }
            if(lifeValue!=null)
            {
                lifeValue.text = DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).InitHp.ToString();
            }
            if(speedValue!=null)
            {
                speedValue.text = DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).InitSp.ToString();
            }
            // A price of -1 means the item is not sold for that currency: the label is left blank.
            if (heroCoinWorth!=null)
            {
                heroCoinWorth.text= DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).CoinMoney != -1 ? DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).CoinMoney+"" : "";
            }
            if (heroGemWorth!=null)
            {
                heroGemWorth.text = DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).GemMoney != -1 ? DBFacade.Instance.RoleInitDB.Get(heroInfo.ID).GemMoney+"" : "";
            }
        }
    }
    float rotateSpeed = 100.0f;
    /// <summary>
    /// Turns the model by delta.x × 100 × deltaTime degrees about Y: a 5-pixel drag at 0.02 s per
    /// frame gives 10 degrees.
    /// </summary>
    private void OnDrag(GameObject go,Vector2 delta)
    {
        if (go == heroObj)
        {
            heroModel.transform.Rotate(new Vector3(0, delta.x * rotateSpeed * Time.deltaTime, 0));
        }
    }
    private void OnClick(GameObject go)
    {
        if (go == exitUI)
        {
            Close();
            UIMask.Instance.ResetFirstMask(true);
        }
        else if(go==gem)
        {
            // The gem and coin branches differ only in MoneyType; Type picks the notification, and
            // a Type that is neither sends nothing but still closes.
            if (heroInfo.Type == (int)RoleType.Role)
            {
                XApplication.GetInstance().SendNotification("CommandBuyPlayer", new ConsumeVO { ID = heroInfo.ID, Money = MoneyType.Gem});
            }
            else if (heroInfo.Type == (int)RoleType.Pet)
            {
                XApplication.GetInstance().SendNotification("CommandBuyPet", new ConsumeVO { ID = heroInfo.ID, Money = MoneyType.Gem });
            }
            Close();
            UIMask.Instance.ResetFirstMask(true);
        }
        else if(go==coin)
        {
            if (heroInfo.Type == (int)RoleType.Role)
            {
                XApplication.GetInstance().SendNotification("CommandBuyPlayer", new ConsumeVO { ID = heroInfo.ID, Money = MoneyType.Coin });
            }
            else if (heroInfo.Type == (int)RoleType.Pet)
            {
                XApplication.GetInstance().SendNotification("CommandBuyPet", new ConsumeVO { ID = heroInfo.ID, Money = MoneyType.Coin });
            }
            Close();
            UIMask.Instance.ResetFirstMask(true);
        }
        else if(go==equip)
        {
            // Guide step 11 is saved as done before the change notification is sent, so OnShow
            // will not show the hint again.
            if (GuideVo.IsGuide[11] == 0 && sceneProxy.CurrentProgressMap2 == 10)
            {
                GuideVo.IsGuide[11] = 1;
                GuideVo.Save();
                UIManager.Instance.CloseUI<UIGuide>();
            }
            if (heroInfo.Type == (int)RoleType.Role)
            {
                XApplication.GetInstance().SendNotification("CommandChangePlayer", heroInfo.ID);
            }
            else if (heroInfo.Type == (int)RoleType.Pet)
            {
                XApplication.GetInstance().SendNotification("CommandChangePet", heroInfo.ID);
            }
            Close();
            UIMask.Instance.ResetFirstMask(true);
        }
    }

    #endregion
}
