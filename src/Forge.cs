/*
 * Shows the forge panel for one weapon, which the caller passes as a ForgeWeapon in param on each
 * show. OnShow hides every missing-fragment mark, and InitData then fills in the weapon's name and
 * icon sprites, marks each of its fragments that the player's bag lacks, and enables the forge
 * button from IsForge. The exit button, the Escape key and the forge button all report back
 * through ForgeWeapon.Fun (false for leaving, true for forging), close the panel and reset the
 * second mask. While guide entry 3 is unfinished and scene progress is 4, the panel also shows a
 * guide hand on the exit button, and leaving completes that guide step.
 */
using UnityEngine;
using System.Collections.Generic;
using XDB;
using XUtility;
using XMVC;

public class Forge : UIBase
{
    /// <summary>
    /// Maps weapon ids 0 to 5 to their fragment id arrays; InitData clears it before refilling it,
    /// so the Add calls never meet a duplicate key.
    /// </summary>
    private Dictionary<int, int[]> dictWeaponFrag = new Dictionary<int, int[]>();
    [SerializeField]
    private GameObject exitUI;
    [SerializeField]
    private UIImageButton forgebut;

    [SerializeField]
    private UISprite weaponIcon;

    [SerializeField]
    private UISprite[] weaponFragIcon;
    [SerializeField]
    private UISprite[] weaponFragState;
    [SerializeField]
    private GameObject guideRemark;

    [SerializeField]
    private GameObject fragTip;
    [SerializeField]
    private UILabel tipValue;
    [SerializeField]
    private UIImageButton[] tipBox;
    [SerializeField]
    private UISprite weaponName;
    /// <summary>
    /// Replaced from param on every show; its ID picks the weapon row and fragment set, and its Fun
    /// callback receives the outcome.
    /// </summary>
    private ForgeWeapon forgeWeapon = null;

    /// <summary>
    /// Both proxies are resolved once, in InitData on the first show, and then reused.
    /// </summary>
    private PlayerInfoVO playerVO;
    private SceneProxy sceneProxy;

    /// <summary>
    /// Routes the exit and forge buttons to OnClick and every tip box to OnPress, then closes so
    /// the panel stays hidden until it is shown.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        UIEventListener listener = UIEventListener.Get(exitUI);
        listener.RegisterClick(OnClick);

        listener = UIEventListener.Get(forgebut.gameObject);
        listener.RegisterClick(OnClick);

        for (int i = 0; i < tipBox.Length; ++i)
        {
            listener = UIEventListener.Get(tipBox[i].gameObject);
            listener.RegisterPress(OnPress);
        }

        Close();
    }
    protected override void OnShow()
    {
        base.OnShow();
        // A non-null param of any other type makes this cast throw.
        forgeWeapon = (ForgeWeapon)param;

        for (int i = 0; i < weaponFragState.Length; i++)
        {
            Helper.SetActiveSelf(weaponFragState[i].gameObject, false);
        }

        // InitData has to run before the guide check, because the first show is where it resolves
        // sceneProxy.
        InitData();
        if (GuideVo.IsGuide[3] == 0 && sceneProxy.CurrentProgressMap2 == 4)
        {
            Helper.SetActiveSelf(guideRemark.gameObject, true);
            UIGuide.MoreInfo info = new UIGuide.MoreInfo();
            info.HandLocalpos = new Vector3(343, 154, 0f);
            info.ReceiveObj = exitUI;
            UIManager.Instance.ShowUI<UIGuide>(info);
        }
    }
    protected override void OnClose()
    {
        base.OnClose();
    }
    /// <summary>
    /// Escape repeats the exit button's path in OnClick, so a change to one should be made to both.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            forgeWeapon.Fun(false);
            Close();
            UIMask.Instance.ResetSecondMask();
            // Finishing the guide marks entry 3 done, saves it and switches the first-level UI to
            // Weapon.
            if (GuideVo.IsGuide[3] == 0 && sceneProxy.CurrentProgressMap2 == 4)
            {
                Helper.SetActiveSelf(guideRemark.gameObject, false);
                UIManager.Instance.CloseUI<UIGuide>();
                GuideVo.IsGuide[3] = 1;
                GuideVo.Save();
                UIManager.Instance.MutexFirstUI<Weapon>();
            }
        }
    }
    /// <summary>
    /// Resolves cached proxies, loads the fragment ids for all six weapons, then shows the
    /// missing-fragment marks, the forge button state, the weapon icon and the six fragment icons
    /// for forgeWeapon.ID.
    /// </summary>
    private void InitData()
    {
        dictWeaponFrag.Clear();

        string iconName = string.Empty;
        string fragIconName = string.Empty;
        Icon icon = null;
        Icon fragIcon = null;

        icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.WeaponDB.Get(forgeWeapon.ID).Icon);
        
        // Only IDs 0 to 5 have a name sprite; any other ID leaves the previous sprite in place.
        if (forgeWeapon.ID == 0)
        {
            weaponName.spriteName = "Text_liren";
        }
        else if (forgeWeapon.ID == 1)
        {
            weaponName.spriteName = "Text_leiqie";
        }
        else if (forgeWeapon.ID == 2)
        {
            weaponName.spriteName = "Text_shachi";
        }
        else if (forgeWeapon.ID == 3)
        {
            weaponName.spriteName = "Text_fengzhen";
        }
        else if (forgeWeapon.ID == 4)
        {
            weaponName.spriteName = "Text_juwu";
        }
        else if (forgeWeapon.ID == 5)
        {
            weaponName.spriteName = "Text_beiming";
        }

        if (sceneProxy == null)
        {
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        }

        if (playerVO == null)
        {
            PlayerInfoProxy playerProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
            if (playerProxy != null)
            {
                playerVO = playerProxy.PlayerInfo;
            }
        }
        // Weapon rows 0 through 5 are read here, whichever weapon is being shown.
        for (int i = 0; i < 6; i++)
        {
            dictWeaponFrag.Add(i, DBFacade.Instance.WeaponDB.Get(i).WeaponFragIds);
        }
        if (forgeWeapon != null)
        {
            // The mark for slot i is shown when the bag has no entry for the i-th fragment id, so
            // the weapon's fragment array needs at least as many entries as weaponFragState.
            for (int i = 0; i < weaponFragState.Length; i++)
            {
                if (playerVO.Bags.ContainsKey(dictWeaponFrag[forgeWeapon.ID][i]))
                {
                    Helper.SetActiveSelf(weaponFragState[i].gameObject, false);
                }
                else
                {
                    Helper.SetActiveSelf(weaponFragState[i].gameObject, true);
                }
            }
            forgebut.isEnabled = forgeWeapon.IsForge;
            if (icon != null)
            {
                iconName = icon.IconPath;
                if (iconName != string.Empty)
                {
                    // Keeps the text after the first '/': for example "Atlas/Sword" becomes
                    // "Sword"; with no slash IndexOf gives -1, so the start index is 0 and the
                    // whole path is kept.
                    iconName = iconName.Substring(iconName.IndexOf("/") + 1);
                }

                if (weaponIcon != null && iconName != string.Empty)
                {
                    weaponIcon.spriteName = iconName;
                }
                iconName = string.Empty;
            }

            // Six fragment slots are filled, so weaponFragIcon needs six entries; a slot whose
            // icon is missing or has an empty path keeps its old sprite.
            for (int i = 0; i < 6; i++)
            {
                fragIcon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.StuffDB.Get(DBFacade.Instance.WeaponDB.Get(forgeWeapon.ID).WeaponFragIds[i]).Icon);

                if (fragIcon != null)
                {
                    fragIconName = fragIcon.IconPath;

                    if (fragIconName != string.Empty)
                    {
                        fragIconName = fragIconName.Substring(fragIconName.IndexOf("/") + 1);
                        weaponFragIcon[i].spriteName = fragIconName;
                        fragIconName = string.Empty;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Finds the index of the pressed tip box. On press it shows the name and remark of that
    /// index's fragment of the current weapon; on release it hides the tip.
    /// </summary>
    private void OnPress(GameObject go, bool state)
    {
        float ypos = 0f;
        for (int i = 0; i < tipBox.Length; ++i)
        {
            if (go == tipBox[i].gameObject)
            {
                if (state)
                {
                    Stuff stuff = DBFacade.Instance.StuffDB.Get(
                        DBFacade.Instance.WeaponDB.Get(forgeWeapon.ID).
                        WeaponFragIds[i]);

                    if (stuff != null)
                    {
                        tipValue.text = stuff.Name + "\n" + stuff.Remark;
                    }

                    // The tip takes the y of the box's parent, at x -53 and z -151 in either
                    // branch.
                    ypos = tipBox[i].transform.parent.localPosition.y;

                    if (i < 3)
                    {
                        fragTip.transform.localPosition = new Vector3(-53f, ypos, -151f);
                    }
                    else
                    {
                        fragTip.transform.localPosition = new Vector3(-53f, ypos, -151f);
                    }
                    Helper.SetActive(fragTip, true);
                }
                else
                {
                    Helper.SetActive(fragTip, false);
                }
            }
        }
    }
    /// <summary>
    /// Exit reports false, while forge reports true; both then close and reset the second mask, and
    /// only exit finishes the guide step.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go == this.exitUI)
        {
            forgeWeapon.Fun(false);
            Close();
            UIMask.Instance.ResetSecondMask();
            if (GuideVo.IsGuide[3] == 0 && sceneProxy.CurrentProgressMap2 == 4)
            {
                Helper.SetActiveSelf(guideRemark.gameObject, false);
                UIManager.Instance.CloseUI<UIGuide>();
                GuideVo.IsGuide[3] = 1;
                GuideVo.Save();
                UIManager.Instance.MutexFirstUI<Weapon>();
            }
        }
        else if (go == forgebut.gameObject)
        {
            forgeWeapon.Fun(true);
            Close();
            UIMask.Instance.ResetSecondMask();
        }
    }

    /// <summary>
    /// The show parameter: Fun receives true when forging and false when leaving, IsForge sets
    /// whether the forge button is enabled, and ID selects the weapon row.
    /// </summary>
    public class ForgeWeapon
    {
        public CustomerAction<bool> Fun;
        public bool IsForge;
        public int ID;
    }
}
