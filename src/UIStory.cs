/*
 * Plays a story screen chosen by SetProperty.ID. ID 1 scrolls two pages of text over two
 * backgrounds, then opens Main with SmallMap. IDs 2 and 3 fade one image in and out, then set
 * BigMapLevel to 1 or 2 and open Main with SmallMap. ID 4 fades one image, then a second one on
 * background3, then opens Main with BigMap. Each page has a slot in arrayVis, and Update moves the
 * shared effectAlpha, isVis and hideTime for whichever slot is set; a background click jumps
 * straight to the end of a fade.
 */
using UnityEngine;
using XUtility;
using XMVC;
using PureMVC.Patterns;

public class UIStory : UIBase
{
    [SerializeField]
    private UITexture background;
    [SerializeField]
    private UITexture background2;
    [SerializeField]
    private UITexture background3;
    [SerializeField]
    private AudioSource audioBack;
    [SerializeField]
    private Texture tempTexture;
    [SerializeField]
    private Texture tempTexture3;
    [SerializeField]
    private Texture tempTexture4;
    [SerializeField]
    private Texture tempTexture5;
    [SerializeField]
    private UILabel remark;

    private SetProperty property;
    /// <summary>
    /// Slots: 0 and 1 are the two pages of ID 1, 2 is ID 2, 3 is ID 3, and 4 and 5 are the two
    /// images of ID 4.
    /// </summary>
    private bool[] arrayVis = new bool[6];
    /// <summary>
    /// Start times of ID 1's first and second text pages, used by the scroll in Update.
    /// </summary>
    private float firstTime;
    private float secondTime;
    /// <summary>
    /// Text scroll position; each page restarts at y = -320.
    /// </summary>
    private Vector3 remarkPosition = new Vector3(0f, -320f, 0f);
    private bool firstPhase = true;
    private bool secondPhase = false;
    /// <summary>
    /// One alpha shared by every slot: it rises while isVis is true and falls once the slot's hold
    /// time since hideTime has passed.
    /// </summary>
    private float effectAlpha;
    private float hideTime;
    private bool isVis = true;

    /// <summary>
    /// 初始化
    /// <returns>无</returns>
    /// </summary>
    protected override void Init()
    {
        base.Init();
        UIEventListener.Get(background.gameObject).onClick = OnClick;
        UIEventListener.Get(background2.gameObject).onClick = OnClick;
        UIEventListener.Get(background3.gameObject).onClick = OnClick;
        // The second-page backgrounds start hidden and are switched on only by the page
        // transitions.
        Helper.SetActive(background2.gameObject, false);
        Helper.SetActive(background3.gameObject, false);
        Close();
    }

    /// <summary>
    /// UI页面显示，UIMask需要知道哪个UI页面是第一个显示，或者屏幕上显示的最前面的那个UI，必须实现
    /// <returns>无</returns>
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        // param must be a SetProperty or null; null makes InitData return without starting
        // anything.
        property = (SetProperty)param;
        // Resetting isVis makes the new fade begin by rising.
        isVis = true;
        InitData();
    }

    /// <summary>
    /// UI页面关闭，必须实现
    /// <returns>无</returns>
    /// </summary>
    protected override void OnClose()
    {
        property = null;
        base.OnClose();
    }

    void Update()
    {
        // Each set slot moves the same effectAlpha, so two set slots would change it twice in one
        // frame; the transitions clear the old slot when they set the new one.
        for (int i = 0; i < arrayVis.Length; i++)
        {
            if (i == 1)
            {
                if (arrayVis[i])
                {
                    if (isVis)
                    {
                        // Adds a third of deltaTime per frame, so 0 to 1 takes about 3 s. The
                        // value keeps growing until the hold time passes, and is then set to
                        // exactly 1.
                        effectAlpha += Time.deltaTime / 3f;
                        if (Time.time - hideTime >= 11.2f)
                        {
                            effectAlpha = 1f;
                            isVis = false;
                        }
                    }
                    else
                    {
                        effectAlpha -= Time.deltaTime / 3f;
                        if (effectAlpha <= 0f)
                        {
                            effectAlpha = 0f;
                        }
                        // While falling, the text label fades along with the image; while rising,
                        // its alpha is left at the value it already had.
                        remark.alpha = effectAlpha;
                    }
                    background2.alpha = effectAlpha;
                }
            }
            else if (i == 5)
            {
                if (arrayVis[i])
                {
                    if (isVis)
                    {
                        effectAlpha += Time.deltaTime / 3f;
                        // ID 4's second image holds for 4.5 s, then falls for about 3 s before
                        // SetFour. Example: shown at t, it reaches alpha 1 at t+4.5 and 0 near
                        // t+7.5.
                        if (Time.time - hideTime >= 4.5f)
                        {
                            effectAlpha = 1f;
                            isVis = false;
                        }
                    }
                    else
                    {
                        effectAlpha -= Time.deltaTime / 3f;
                        if (effectAlpha <= 0f)
                        {
                            effectAlpha = 0f;
                            SetFour();
                        }
                    }
                    background3.alpha = effectAlpha;
                }
            }
            else if (i == 0)
            {
                if (arrayVis[i])
                {
                    if (isVis)
                    {
                        effectAlpha += Time.deltaTime / 3f;
                        if (Time.time - hideTime >= 11.2f)
                        {
                            effectAlpha = 1f;
                            isVis = false;
                        }
                    }
                    else
                    {
                        effectAlpha -= Time.deltaTime / 3f;
                        if (effectAlpha <= 0f)
                        {
                            effectAlpha = 0f;
                        }
                        remark.alpha = effectAlpha;
                    }
                    background.alpha = effectAlpha;
                }
            }
            else
            {
                if (arrayVis[i])
                {
                    if (isVis)
                    {
                        effectAlpha += Time.deltaTime / 3f;
                        // Slots 2 to 4 hold for 4 s. For ID 2 that means alpha is set to 1 at 4 s
                        // and reaches 0 near 7 s, and then SetSecond runs.
                        if (Time.time - hideTime >= 4f)
                        {
                            effectAlpha = 1f;
                            isVis = false;
                        }
                    }
                    else
                    {
                        effectAlpha -= Time.deltaTime / 3f;
                        if (effectAlpha <= 0f)
                        {
                            effectAlpha = 0f;
                            if (i == 2)
                            {
                                SetSecond();
                            }
                            else if (i == 3)
                            {
                                SetThird();
                            }
                            else if (i == 4)
                            {
                                // Slot 4 hands over to slot 5 on background3 with a fresh start
                                // time and zero alpha.
                                arrayVis[5] = true;
                                arrayVis[4] = false;
                                hideTime = Time.time;
                                effectAlpha = 0f;
                                isVis = true;
                                Helper.SetActive(background.gameObject, false);
                                Helper.SetActive(background3.gameObject, true);
                            }
                        }
                    }
                    background.alpha = effectAlpha;
                }
            }
        }
        // The scroll runs only while the text label is active, which InitData arranges only for ID
        // 1.
        if (remark.gameObject.activeSelf)
        {
            if (firstPhase)
            {
                // Moves up 10 units per second: after the 13.5 s first page it is near y = -185.
                remarkPosition.y += Time.deltaTime * 10f;
                remark.transform.localPosition = remarkPosition;
                if (Time.time - firstTime >= 13.5f)
                {
                    firstPhase = false;
                    secondPhase = true;
                    secondTime = Time.time;
                    audioBack.clip = ResourceWraper.Load<AudioClip>("Audio/UI_Storybegin2");
                    if (audioBack != null)
                    {
                        audioBack.Play();
                    }
                    // Page two restarts the scroll, the fade timer and the alpha, so slot 1 fades
                    // from now.
                    remarkPosition = new Vector3(0f, -320f, 0f);
                    hideTime = Time.time;
                    effectAlpha = 0f;
                    remark.alpha = 1f;
                    isVis = true;
                    remark.text = "存活下来的人类筑起了三座名为玛利亚、露丝、希娜的巨大城墙。\n\n他们蛰居其中，终于获得了百年的安宁。然而……";
                }
            }
            if (secondPhase)
            { 
                // The first page's slot stops, so only slot 1 fades the shared alpha.
                arrayVis[0] = false;
                arrayVis[1] = true;
                Helper.SetActive(background.gameObject, false);
                Helper.SetActive(background2.gameObject, true);
                // Disabling the collider makes the second page unclickable while it scrolls.
                background2.GetComponent<Collider>().enabled = false;
                remarkPosition.y += Time.deltaTime * 10f;
                remark.transform.localPosition = remarkPosition;
                // After 13 s the phase flags, position, slot and text are set back to what the
                // next ID 1 show needs, because InitData does not reset them.
                if (Time.time - secondTime >= 13f)
                {
                    isVis = true;
                    firstPhase = true;
                    secondPhase = false;
                    remarkPosition = new Vector3(0f, -320f, 0f);
                    arrayVis[1] = false;
                    background2.alpha = 0f;
                    remark.alpha = 1f;
                    remark.text = "在距今一百年以上的过去，世界上出现了一种人类的天敌。它们同\n\n人类有着天壤之别的力量只差，人类在转瞬间就遭遇了灭绝的危机。";
                    Close();
                    UIManager.Instance.ShowUI<Main>();
                    UIManager.Instance.ShowUI<SmallMap>();
                }
            }
        }
    }

    /// <summary>
    /// Starts the story for property.ID. IDs outside 1–4 play the map music and show the
    /// background, but set no slot, so nothing fades.
    /// </summary>
    private void InitData()
    {
        if (property == null)
        {
            return;
        }
        // The text label is hidden first, then shown again only for ID 1.
        Helper.SetActive(remark.gameObject, false);
        if (property.ID == 1)
        {
            audioBack.clip = ResourceWraper.Load<AudioClip>("Audio/UI_Storybegin");
            Helper.SetActive(remark.gameObject, true);
            firstTime = Time.time;
        }
        else
        {
            audioBack.clip = ResourceWraper.Load<AudioClip>("Audio/UI_Game_music_Map");
        }
        if (audioBack != null)
        {
            audioBack.Play();
        }
        Helper.SetActive(background.gameObject, true);
        // The background stays clickable to skip ahead, except for ID 1, whose collider is
        // disabled below.
        BoxCollider backgroundCollider = background.GetComponent<Collider>() as BoxCollider;
        backgroundCollider.enabled = true;
        // The first fade's hold time is measured from this moment.
        hideTime = Time.time;
        if (property.ID == 1)
        {
            backgroundCollider.enabled = false;
            arrayVis[0] = true;
            background.mainTexture = tempTexture;
        }
        else if (property.ID == 2)
        {
            arrayVis[2] = true;
            background.mainTexture = tempTexture3;
        }
        else if (property.ID == 3)
        {
            arrayVis[3] = true;
            background.mainTexture = tempTexture4;
        }
        else if (property.ID == 4)
        {
            arrayVis[4] = true;
            // Clearing slot 5 and hiding background3 undo the state left by an earlier ID 4 run.
            arrayVis[5] = false;
            background.mainTexture = tempTexture5;
            Helper.SetActive(background3.gameObject, false);
        }
    }

    private void OnClick(GameObject go)
    {
        // Clicking the background performs the same step as the end of the current slot's fade, so
        // IDs 2–4 can be skipped.
        if (go == background.gameObject)
        {
            if (property != null)
            {
                if (property.ID == 2)
                {
                    SetSecond();
                }
                else if (property.ID == 3)
                {
                    SetThird();
                }
                else if (property.ID == 4)
                {
                    // Switches to slot 5 as the end of slot 4's fade does, with its timing reset.
                    arrayVis[5] = true;
                    arrayVis[4] = false;
                    hideTime = Time.time;
                    effectAlpha = 0f;
                    isVis = true;
                    Helper.SetActive(background.gameObject, false);
                    Helper.SetActive(background3.gameObject, true);
                }
            }
        }
        else if (go == background2.gameObject)
        {
            if (property.ID == 1)
            {
                Helper.SetActive(background.gameObject, true);
                Helper.SetActive(background2.gameObject, false);
                Close();
                //请求签到领奖
                if (GuideVo.IsGuide[0] == 1)
                {
                    XApplication.GetInstance().SendNotification("CommandGetSignin");
                }
                UIManager.Instance.CloseUI<Login>();
                UIManager.Instance.ShowUI<Main>();
                UIManager.Instance.ShowUI<BigMap>();
            }
        }
        else if (go == background3.gameObject)
        {
            if (property.ID == 4)
            {
                SetFour();
            }
        }
    }

    /// <summary>
    /// SetSecond and SetThird differ only in the BigMapLevel they set, 1 or 2, before opening Main
    /// with SmallMap.
    /// </summary>
    private void SetSecond()
    {
        Close();
        UITool.Instance.BigMapLevel = 1;
        UIManager.Instance.ShowUI<Main>();
        UIManager.Instance.ShowUI<SmallMap>();
    }

    private void SetThird()
    {
        Close();
        UITool.Instance.BigMapLevel = 2;
        UIManager.Instance.ShowUI<Main>();
        UIManager.Instance.ShowUI<SmallMap>();
    }

    /// <summary>
    /// Opens BigMap instead of SmallMap and leaves BigMapLevel unchanged.
    /// </summary>
    private void SetFour()
    {
        Close();
        UIManager.Instance.ShowUI<Main>();
        UIManager.Instance.ShowUI<BigMap>();
    }

    /// <summary>
    /// Parameter passed when the story is shown; ID selects the story 1–4.
    /// </summary>
    public class SetProperty
    {
        public int ID;
    }
}
