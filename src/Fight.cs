/*
 * Runs the in-run HUD for both the running phase and the giant fight. Init wires every button,
 * subscribes to global router messages and PureMVC event keys, then closes the panel;
 * EnterBattleScene_G sets heroState and calls Show, and OnShow resets every widget, loads player
 * data through RefreshMediator, records the coin and soul baselines and starts a one-second
 * CountDown. Update animates the HUD each frame: cooldown masks, the one-second skill window,
 * swipe tracking for dodges, floating numbers, bar-end cursors, low HP and gas flashes, and rune
 * and speed buff timers. Clicks, presses, drags and swipes are turned into commands such as
 * CommandUseRunes, CommandUseSkill, CommandPlayerAvoid and CommandGamePause. Game_Over_G, or a
 * declined revive, closes the panel and opens PassLevel with gains counted from the start-of-run
 * baselines. Tutorial hints keyed to UITool.Instance.SmallMapLevel can pause the game, and
 * hideGuide dismisses them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using XDB;
using XMVC;


/// <summary>
/// In-run HUD. It listens to global router messages and PureMVC notifications and only reacts while
/// showing; the one exception is EnterBattleScene_G, which opens the panel.
/// </summary>
public class Fight : UIBase, IXMediator
{
    /// <summary>
    /// Jet button. Pressing it sets XInput.speedupStart and releasing it sets speedupEnd in
    /// OnPress. Dragging it moves it only vertically, between y -157 and 57, and feeds the drag's
    /// vertical delta to XInput.TouchDeltaPosition.
    /// </summary>
    [SerializeField]
    UIImageButton whiff;

    /// <summary>
    /// The six rune buttons from here down to addAttack all go through OnClick, which sends
    /// CommandUseRunes with a fixed index and replays a matching effect: addSpeed 0, invincible 1,
    /// addAttack 2, addRange 3, suctionGold 4 and addCoin 5.
    /// </summary>
    [SerializeField]
    GameObject addSpeed;

    [SerializeField]
    GameObject addCoin;

    [SerializeField]
    GameObject addRange;

    [SerializeField]
    GameObject suctionGold;

    [SerializeField]
    GameObject invincible;

    [SerializeField]
    GameObject addAttack;

    /// <summary>
    /// Red soul progress toward the next HP level, computed as RedSoul divided by
    /// NeedSouls[HpLevel] from upgrade table 0. It is pinned at 1 from level 8 up. Update moves
    /// redEffect to the end of the filled part.
    /// </summary>
    [SerializeField]
    UISlider redSoul;

    /// <summary>
    /// Blue soul progress toward the next MP level, computed the same way from upgrade table 1 and
    /// MpLevel.
    /// </summary>
    [SerializeField]
    UISlider blueSoul;

    /// <summary>
    /// Gas bar, set to Mp over MaxMp on every MP event. Update places gasCursor and gasEffect at
    /// its end and flashes gasLow once it is at 10% or less.
    /// </summary>
    [SerializeField]
    UISlider gas;

    /// <summary>
    /// Giant HP bar. RefreshMediator only sets giantHpTarget, and Update slides this slider toward
    /// that target.
    /// </summary>
    [SerializeField]
    UISlider giantHp;

    /// <summary>
    /// CountDown writes min here and second into secondNum once a second, before it decrements
    /// them.
    /// </summary>
    [SerializeField]
    UILabel minuteNum;

    [SerializeField]
    UILabel secondNum;

    /// <summary>
    /// HP pips. SetHpValue reads exactly 18 entries, marking the first value of them full and the
    /// rest empty.
    /// </summary>
    [SerializeField]
    UISprite[] hpValue;

    /// <summary>
    /// Skill choice panel. It opens on Show_ChooseSill_Viem_G and closes either after one second of
    /// real time in Update or when a skill is used.
    /// </summary>
    [SerializeField]
    UIPanel skillPanel;

    /// <summary>
    /// Dodge arrows, indexed 0 Up, 1 Down, 2 Left and 3 Right. The same indices are stored in
    /// currentArrow by ShowAvoidView_G.
    /// </summary>
    [SerializeField]
    GameObject[] arrowValue;

    /// <summary>
    /// skillButton, skillButtonIcon and skillmask are parallel by slot 0 to 2, in the same way as
    /// skillID, skillvo, isAllowCD and isAllowClick.
    /// </summary>
    [SerializeField]
    UIImageButton[] skillButton;

    [SerializeField]
    UISprite[] skillButtonIcon;

    [SerializeField]
    UISprite[] skillmask;

    /// <summary>
    /// Only one of parkourPanel and fightingPanel is active at a time, and SwitchState picks which
    /// one from heroState.
    /// </summary>
    [SerializeField]
    UIPanel parkourPanel;

    [SerializeField]
    UIPanel fightingPanel;

    /// <summary>
    /// Floating HP change shown over the player. UpdateHpInfo places it, and Update raises it
    /// together with addRedText.
    /// </summary>
    [SerializeField]
    UILabel hpInfo;

    /// <summary>
    /// Floating damage number over the giant. Its text is the HP difference computed in
    /// EventNPCHPChange.
    /// </summary>
    [SerializeField]
    UILabel giantHpinfo;

    /// <summary>
    /// Coins gained this run, written as Coin minus coinNumWhenEnter. It pops in scale on each coin
    /// gain.
    /// </summary>
    [SerializeField]
    UILabel coinNum;

    [SerializeField]
    GameObject pauseGame;

    [SerializeField]
    UILabel distanceValue;

    /// <summary>
    /// Marker at the end of the gas slider. Update positions it from gasBarWidth each frame and
    /// shortens it near a full bar.
    /// </summary>
    [SerializeField]
    UISprite gasCursor;

    /// <summary>
    /// Soul pickup effects for the four screen bands chosen from the hero's screen height. Parts 1
    /// to 3 each hold three variants picked with ToRandom, and part 4 is a single object.
    /// </summary>
    [SerializeField]
    GameObject[] redSoulEffectPart1;

    [SerializeField]
    GameObject[] redSoulEffectPart2;

    [SerializeField]
    GameObject[] redSoulEffectPart3;

    [SerializeField]
    GameObject redSoulEffectPart4;

    [SerializeField]
    GameObject[] blueSoulEffectPart1;

    [SerializeField]
    GameObject[] blueSoulEffectPart2;

    [SerializeField]
    GameObject[] blueSoulEffectPart3;

    [SerializeField]
    GameObject blueSoulEffectPart4;

    /// <summary>
    /// Effects replayed by OnClick for each rune: tunshi for addRange, jiasu for addSpeed, cili for
    /// suctionGold, wangcai for addCoin, wudi for invincible and gongji for addAttack. Each one is
    /// turned off and then on again so it restarts.
    /// </summary>
    [SerializeField]
    GameObject tunshiEffect;

    [SerializeField]
    GameObject jiasuEffect;

    [SerializeField]
    GameObject ciliEffect;

    [SerializeField]
    GameObject wangcaiEffect;

    [SerializeField]
    GameObject wudiEffect;

    [SerializeField]
    GameObject gongjiEffect;

    /// <summary>
    /// These three follow the ends of the gas, red and blue bars in Update, and hide while their
    /// bar is empty.
    /// </summary>
    [SerializeField]
    GameObject gasEffect;

    [SerializeField]
    GameObject redEffect;

    [SerializeField]
    GameObject blueEffect;

    /// <summary>
    /// Active only while the jet button is held down.
    /// </summary>
    [SerializeField]
    GameObject whiffEffect;

    [SerializeField]
    UIPanel distancePanel;

    /// <summary>
    /// Shown while ShowPassTime_G reports a positive time limit, and hidden otherwise.
    /// </summary>
    [SerializeField]
    UIPanel losePanel;

    /// <summary>
    /// Rune buttons, with their icon and child sprites, indexed by RuneDB entry 0 to 5. UpdateBag
    /// enables a button and lights its sprites only while the bag holds that item.
    /// </summary>
    [SerializeField]
    UIImageButton[] arrrayRune;

    [SerializeField]
    UISprite[] arrayRuneIcon;

    [SerializeField]
    UISprite[] arrrayRuneChild;

    /// <summary>
    /// Low-life overlay, flashed by GlintRed while HP is 1 or less.
    /// </summary>
    [SerializeField]
    UISprite lifeLow;

    /// <summary>
    /// Low-gas overlay, flashed by GlintYellow. UpdateGas widens it by 24 per MP level, which is
    /// twice the bar's 12.
    /// </summary>
    [SerializeField]
    UISprite gasLow;

    /// <summary>
    /// Back and fill sprites of the gas bar. UpdateGas widens both together.
    /// </summary>
    [SerializeField]
    UISprite gasBack;

    [SerializeField]
    UISprite gasFore;

    /// <summary>
    /// Dodge result badges. AvoidFail_G and AvoidOk_G show them, and Update hides each one at its
    /// own deadline.
    /// </summary>
    [SerializeField]
    UISprite avoidWrong;

    /// <summary>
    /// Plus-value texts for red and blue gains, which float up from just above the player.
    /// </summary>
    [SerializeField]
    UILabel addRedText;

    [SerializeField]
    UILabel addBlueText;

    /// <summary>
    /// Follows the finger in Update while XInput.UseTouchDelta is set, keeping the depth it had at
    /// Init.
    /// </summary>
    [SerializeField]
    GameObject touchEffect;

    /// <summary>
    /// Tutorial hand, text box and text backdrop. Each hint resets their positions before placing
    /// them.
    /// </summary>
    [SerializeField]
    GameObject guideHand;

    [SerializeField]
    UILabel guideRemark;

    [SerializeField]
    GameObject guideBack;

    /// <summary>
    /// Full-screen layer behind tutorial hints. Clicking it dismisses the hint through hideGuide,
    /// and SendDir checks whether it is active to know that a dodge hint is up.
    /// </summary>
    [SerializeField]
    GameObject backGround;

    /// <summary>
    /// Warning raised by AddRunNPC_G. Its alpha pulses in Update, and it hides about 2 seconds
    /// after it appears.
    /// </summary>
    [SerializeField]
    UISprite npcWarning;

    /// <summary>
    /// One effect per skill slot, restarted whenever that slot's icon is shown.
    /// </summary>
    [SerializeField]
    GameObject[] skillEffect;

    /// <summary>
    /// Holds the jet controls. OnShow places it at x 0 or x 800 depending on
    /// GameSettingVO.LeftHand.
    /// </summary>
    [SerializeField]
    UIPanel thumbPanel;

    [SerializeField]
    UISprite avoidPerfect;

    /// <summary>
    /// Pop tweens for the perfect badge, the wrong badge and the kill reward text. The coroutines
    /// re-enable them and reset them.
    /// </summary>
    [SerializeField]
    TweenScale scalePerfect;

    [SerializeField]
    TweenScale scaleWrong;

    [SerializeField]
    TweenScale scaleSoul;

    /// <summary>
    /// Speed buff countdown bar, 151 units wide, which Update drains over buffMax seconds.
    /// buffValue shows the current speed bonus.
    /// </summary>
    [SerializeField]
    UISlider buffCountDown;

    [SerializeField]
    UILabel buffValue;

    [SerializeField]
    UISprite buffCursor;

    /// <summary>
    /// Rune buff icons for slots 0 to 5. buffTick holds the time left on each one.
    /// </summary>
    [SerializeField]
    UISprite[] buffItem;

    [SerializeField]
    UIGrid runeGrid;

    [SerializeField]
    UILabel giantHP;

    /// <summary>
    /// Attack button for the running phase. The fill on its Icon child shows the remaining cooldown
    /// of skill 96.
    /// </summary>
    [SerializeField]
    UIImageButton Attack;

    /// <summary>
    /// Progress toward the scene's CutoverNeedCoin. Coin gains fill it, and entering or leaving the
    /// hidden scene resets it.
    /// </summary>
    [SerializeField]
    UISlider cutoverScene;

    /// <summary>
    /// Skill use progress. Each use adds 0.2.
    /// </summary>
    [SerializeField]
    UISlider skillCount;

    /// <summary>
    /// Cursors drawn at the filled end of the two progress bars, whose length is taken as 144
    /// units.
    /// </summary>
    [SerializeField]
    UISprite cursorInCutover;

    [SerializeField]
    UISprite cursorInSkillCount;

    [SerializeField]
    GameObject effectInCutover;

    [SerializeField]
    GameObject effectInSkillCount;

    /// <summary>
    /// Only x of these two vectors ever changes, set to 144 times the slider value. Their y and z
    /// stay at 0.5 and 0.
    /// </summary>
    Vector3 cursorInCutoverPos = new Vector3(4, 0.5f, 0);

    Vector3 cursorInSkillCountPos = new Vector3(4, 0.5f, 0);

    /// <summary>
    /// Gas label in the form Mp/MaxMp, with both values truncated to int.
    /// </summary>
    [SerializeField]
    UILabel gasValue;

    /// <summary>
    /// Played each time the hidden scene is entered or left.
    /// </summary>
    [SerializeField]
    AudioSource tabSceneAudio;

    /// <summary>
    /// Tutorial marker. In maps 0 to 2 it stays on until hideGuide has counted enough dismissed
    /// hints.
    /// </summary>
    [SerializeField]
    GameObject tutorialEffect;

    /// <summary>
    /// Count shown for rune slot 2 only.
    /// </summary>
    [SerializeField]
    UILabel buffCount;

    /// <summary>
    /// Kill reward text. HideSoulText raises it while isPlaySoul is set, and nowSoulTime is the
    /// real time at which it appeared.
    /// </summary>
    [SerializeField]
    GameObject soulRemark;

    float nowSoulTime;

    bool isPlaySoul;

    /// <summary>
    /// Third row of HP pips, activated once HP reaches 12.
    /// </summary>
    [SerializeField]
    GameObject thirdHP;

    /// <summary>
    /// Skill 96 from the skill proxy, fetched once. Its RemainCD divided by CD drives attackFilled.
    /// </summary>
    SkillVO attackSkillVO;

    UISprite attackFilled;

    /// <summary>
    /// touchEffectPos is reused every frame, and touchEffectZ holds the depth the effect had at
    /// Init.
    /// </summary>
    Vector3 touchEffectPos;

    float touchEffectZ;

    /// <summary>
    /// Fetched on the first RefreshMediator call made while the panel is showing.
    /// </summary>
    private XMVC.PlayerInfoProxy playerProxy;

    /// <summary>
    /// Reassigned from playerProxy on every RefreshMediator call, so it always holds the proxy's
    /// current PlayerInfo.
    /// </summary>
    private PlayerInfoVO playVO;

    /// <summary>
    /// Which phase the HUD is in. EnterBattleScene_G sets it, and SwitchState, hideGuide and Update
    /// read it.
    /// </summary>
    private enum HeroState
    {
        Parkour,
        Fighting,
    }

    [SerializeField]
    GameObject guideTouchEffect;

    /// <summary>
    /// Upgrade tables, loaded once: index 0 for HP and red souls, index 1 for MP and blue souls.
    /// </summary>
    private XDB.PropertyUpgrade[] propertyUpgrades;
    private NPCVO npcVO;
    private HeroState heroState;
    /// <summary>
    /// These arrays are indexed by skill slot 0 to 2. isAllowCD means Update is tracking that
    /// slot's cooldown, and isAllowClick becomes true when the cooldown ends.
    /// </summary>
    private SkillVO[] skillvo = new SkillVO[3];
    private bool[] isAllowCD = new bool[3];
    private bool[] isAllowClick = new bool[3];
    private int[] skillID = new int[3];
    private SkillProxy skillProxy;
    /// <summary>
    /// Remaining time shown by CountDown. ShowPassTime_G sets both values.
    /// </summary>
    private int min;
    private int second;
    /// <summary>
    /// True while the skill panel's one-second window is running. nowSkillTime is its start in real
    /// time.
    /// </summary>
    private bool isSkillVisible = false;
    /// <summary>
    /// The arrow currently shown for a dodge, or null when no dodge is pending. arrowDirection is
    /// the direction the prompt was raised for.
    /// </summary>
    private GameObject arrowGameObject;
    private DirectionEnum arrowDirection;
    private float nowSkillTime;
    private bool isUpdateHp;
    /// <summary>
    /// HP last drawn by SetHpValue. UpdateHpInfo uses it to work out the change it shows.
    /// </summary>
    private int currentHpValue = 0;
    private bool isUpdateGiant;
    /// <summary>
    /// Giant HP last shown. A value of 0 means none yet, so the next change is measured from MaxHp.
    /// </summary>
    private int preGiantHp = 0;
    private Vector3 tempHpPos = new Vector3(0, 0, 0);
    private Vector3 tempMaxHpPos = new Vector3(0, 0, 0);
    private Vector3 tempHpOripos = new Vector3(0, 0, 0);
    private Vector3 whiffPos = new Vector3(0, 0, 0);
    private Vector3 giantCursorPos = new Vector3(20, -0.5f, 0);
    private Vector3 gasCursorPos = new Vector3(132, 6.7f, 0);
    private Vector3 redCursorPos = new Vector3(0, -1, 0);
    private Vector3 blueCursorPos = new Vector3(0, 0, 0);
    private Vector3 giantHpPos = new Vector3(0, 0, 0);
    /// <summary>
    /// Value the giant bar moves toward, set to Hp over MaxHp.
    /// </summary>
    private float giantHpTarget = 1;
    /// <summary>
    /// Alpha values and direction flags for the low-life and low-gas flashes.
    /// </summary>
    private float lifeLowAlpha = 1;
    private float gasLowAlpha = 1;
    private bool isShowLife = true;
    private bool isShowGas = true;
    /// <summary>
    /// Coin count at the start of the run. It is the baseline for the coin label and for every
    /// results screen.
    /// </summary>
    private int coinNumWhenEnter = 0;
    /// <summary>
    /// Coin count at the last coin event, so each event adds only the new coins to cutoverScene.
    /// </summary>
    private int lastCoinNum = 0;
    /// <summary>
    /// Red and blue soul counts at the start of the run, subtracted from the current counts in the
    /// results.
    /// </summary>
    private int preRedSoul = 0;
    private int preBlueSoul = 0;
    /// <summary>
    /// isStartScale starts the coin pop, isScaleCoin marks its shrinking half, and coinScale is the
    /// current scale.
    /// </summary>
    private bool isStartScale = false;
    private bool isScaleCoin = false;
    private Vector3 coinScale = new Vector3(32, 32, 1);
    private MoneyType moneyType;
    /// <summary>
    /// MP level already applied to the gas bar width. Neither it nor gasBarWidth is reset in
    /// OnShow, so each level's widening is applied once.
    /// </summary>
    private int preMpLevel = 0;
    private int gasBarWidth = 130;
    /// <summary>
    /// Hide deadlines for the badges are Time.time values, and 0 means no deadline.
    /// </summary>
    private bool isShowWrong = false;
    private float showWrongTime = 0;
    /// <summary>
    /// blueTextPos is where addBlueText is now, and blueMaxTextPos.y is the height at which it
    /// hides.
    /// </summary>
    private bool isUpdateBluePos = false;
    private Vector3 blueTextPos = new Vector3(0, 0, 0);
    private Vector3 blueMaxTextPos = new Vector3(0, 0, 0);
    /// <summary>
    /// The hero's screen y and a quarter of the screen width, used together to pick a soul effect
    /// band.
    /// </summary>
    private float heroY = 0;
    private int screenPart = 0;
    private float warnAlpha = 1;
    private int currentArrow = -1;
    /// <summary>
    /// Set by the soul pickup router messages and cleared by Update once an effect has played.
    /// </summary>
    private bool isPlayRed = false;
    private bool isPlayBlue = false;
    /// <summary>
    /// isShowWarning gives the direction of the warning pulse, not whether the warning is visible.
    /// showWarnTime is when the warning appeared, and isJudgeWarnTime arms the 2-second hide.
    /// </summary>
    private bool isShowWarning;
    private float showWarnTime;
    private bool isJudgeWarnTime;
    /// <summary>
    /// Seconds left on rune buff slots 0 to 5. A value of 0 or less means the slot is idle.
    /// </summary>
    private float[] buffTick = new float[6];
    /// <summary>
    /// Speed buff state: the cursor position, the pulse direction and alpha for buffItem[0], the
    /// total duration, whether the bar is draining, and the current speed bonus.
    /// </summary>
    private Vector3 buffCursorPos = new Vector3(0, 0, 0);
    private bool isChangeBuffAlpha = true;
    private float buffAlpha = 1;
    /// <summary>
    /// MP at the last MP event. Its difference from the new MP is the gain shown on
    /// EventPlayerMPBuff.
    /// </summary>
    private int preBlueValue;
    private bool isGlintArrow = false;
    private float arrowAlpha = 0f;
    private Vector3 tempSoulPos = new Vector3(30, 0, 0);
    private float showPerfectTime = 0;
    private bool isShowPerfect = false;
    private float buffMax = 0;
    private bool isBuffDown = false;
    private int speedValue = 0;
    /// <summary>
    /// True while a tutorial hint is open that hideGuide should close.
    /// </summary>
    private bool isIntoGuide = false;
    /// <summary>
    /// Reset to all true on each OnShow. Entry 0 gates the skill choice hint in ShowSkill, and
    /// entry 2 gates the first Speed_up hint.
    /// </summary>
    private bool[] isOnce = new bool[] { true, true, true };
    /// <summary>
    /// While true, Escape and the rune and pause buttons do nothing. ShowSkill sets it, and
    /// SendUseSkill clears it in map 0.
    /// </summary>
    private bool isGuideOverSkill;
    /// <summary>
    /// Number of skill hints shown. ShowSkill adds the hand and the input lock only when it is 0,
    /// and SwitchState zeroes it in map 0 when fighting starts.
    /// </summary>
    private int skillGuideCount;
    private SceneProxy sceneProxy;
    /// <summary>
    /// Hints dismissed during this showing, counted by hideGuide.
    /// </summary>
    private int guideDismissCount;
    /// <summary>
    /// Dodge hints shown during this showing. Only the first one, in map 0, pauses the game.
    /// </summary>
    private int avoidGuideCount;
    /// <summary>
    /// Loop counter kept as a field for the buff loop in Update.
    /// </summary>
    int indexFor;

    /// <summary>
    /// Highlight frames for tutorial hints, hidden again by hideGuide. jumpEffect is shown by the
    /// first Speed_up hint.
    /// </summary>
    [SerializeField]
    GameObject corner;

    [SerializeField]
    GameObject corner2;

    [SerializeField]
    GameObject corner3;

    [SerializeField]
    GameObject jumpEffect;

    protected override void Init()
    {
        base.Init();
        // Every tap target goes to the single OnClick, which tells them apart by the GameObject
        // passed in.
        UIEventListener listener = UIEventListener.Get(addCoin);
        listener.RegisterClick(OnClick);
        listener = UIEventListener.Get(addRange);
        listener.RegisterClick(OnClick);
        listener = UIEventListener.Get(suctionGold);
        listener.RegisterClick(OnClick);
        listener = UIEventListener.Get(invincible);
        listener.RegisterClick(OnClick);
        listener = UIEventListener.Get(addAttack);
        listener.RegisterClick(OnClick);
        listener = UIEventListener.Get(addSpeed);
        listener.RegisterClick(OnClick);
        listener = UIEventListener.Get(pauseGame);
        listener.RegisterClick(OnClick);
        listener = UIEventListener.Get(backGround);
        listener.RegisterClick(OnClick);
        // Exactly three skill buttons are wired here, so skillButton needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            listener = UIEventListener.Get(skillButton[i].gameObject);
            listener.RegisterClick(OnClick);
        }
        // The jet button uses press and drag rather than click.
        listener = UIEventListener.Get(whiff.gameObject);
        listener.RegisterPress(OnPress);
        listener.RegisterDrag(OnDrag);
        if (Attack != null)
        {
            // Attack is optional at this point. Its fill sprite is the first UISprite under its
            // Icon child, and it starts full.
            attackFilled = Attack.transform.FindChild("Icon").GetComponentInChildren<UISprite>();
            attackFilled.fillAmount = 1.0f;
            listener = UIEventListener.Get(Attack.gameObject);
            listener.RegisterClick(OnClick);
        }
        // All router messages go to HandleEventGlobal, which drops them while the panel is hidden,
        // except EnterBattleScene_G.
        XUtility.GlobalMessageRouter.Instance.Subscribe("Show_ChooseSill_Viem_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("EnterBattleScene_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("Game_Over_G", HandleEventGlobal);

        XUtility.GlobalMessageRouter.Instance.Subscribe("Player_Get_RedSoul_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("Player_Get_BlueSoul_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("ShowPassTime_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("ShowAvoidView_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("AvoidFail_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("AvoidOk_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("ShowGuideView_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("AddRunNPC_G", HandleEventGlobal);
        XUtility.GlobalMessageRouter.Instance.Subscribe("KillNPCAward_G", HandleEventGlobal);
        // Each PureMVC event key registered here arrives in RefreshMediator together with its
        // payload.
        XApplication.GetInstance().RegisterMediator(this, "EventPlayerInfoChange");
        XApplication.GetInstance().RegisterMediator(this, "EventPlayerMPBuff");
        XApplication.GetInstance().RegisterMediator(this, "EventPlayerMPChange");
        XApplication.GetInstance().RegisterMediator(this, "EventNPCHPChange");
        XApplication.GetInstance().RegisterMediator(this, "EventPlayerMoneyChange");
        XApplication.GetInstance().RegisterMediator(this, "EventPlayerBagChange");
        XApplication.GetInstance().RegisterMediator(this, "EventAddSymbol");
        XApplication.GetInstance().RegisterMediator(this, "EventNPCDizzinessStateChg");
        XApplication.GetInstance().RegisterMediator(this, "EventEnterHiddenScene");
        touchEffectPos = touchEffect.transform.position;
        // The touch effect keeps its authored depth. Only x and y follow the finger.
        touchEffectZ = touchEffectPos.z;
        // The panel starts closed after wiring its listeners. OnShow is what prepares it for a
        // run.
        Close();
    }

    protected override void OnShow()
    {
        // The guard keeps a second OnShow from stacking another repeating CountDown timer.
        if (!IsShowing)
        {
            InvokeRepeating("CountDown", 0f, 1f);
        }
        base.OnShow();
        // The proxies are looked up once and then kept.
        if (skillProxy == null)
        {
            skillProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerSkills) as SkillProxy;
        }
        if (sceneProxy == null)
        {
            sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
        }
        // Resetting this lets the first dodge prompt of each showing display its hint in map 0.
        avoidGuideCount = 0;
        if (attackSkillVO == null && skillProxy != null)
        {
            attackSkillVO = skillProxy.Get(96);
        }
        // The jet controls sit on one edge, and the attack button takes the opposite side.
        if(GameSettingVO.LeftHand)
        {
            thumbPanel.transform.localPosition = new Vector3(0, 0, 0);
            Attack.transform.localPosition = new Vector3(400, -150, 0);
        }
        else
        {
            thumbPanel.transform.localPosition = new Vector3(800, 0, 0);
            Attack.transform.localPosition = new Vector3(-400, -150, 0);
        }
        // Start position of the reward text used by HideSoulText.
        tempSoulPos = new Vector3(30, 0, 0);
        XUtility.Helper.SetActiveSelf(losePanel.gameObject, false);
        // Map 0 shows neither the jet button's parent nor the attack button. Map 1 adds the jet
        // button, and map 2 and above show both. For example, level 1 keeps attack hidden from the
        // first check and only turns the jet on.
        if (UITool.Instance.SmallMapLevel == 0)//限制按钮
        {
            XUtility.Helper.SetActiveSelf(whiff.transform.parent.gameObject, false);
            XUtility.Helper.SetActiveSelf(Attack.gameObject, false);
        }
        if(UITool.Instance.SmallMapLevel >= 1)
        {
            XUtility.Helper.SetActiveSelf(whiff.transform.parent.gameObject, true);
        }
        if (UITool.Instance.SmallMapLevel >= 2)
        {
            XUtility.Helper.SetActiveSelf(Attack.gameObject, true);
        }
        // Beyond map 2 the tutorial marker is off from the start of the run.
        if (UITool.Instance.SmallMapLevel > 2)//将fight中的相关限制隐藏
        {
            XUtility.Helper.SetActive(tutorialEffect.gameObject, false);
        }
        else
        {
            XUtility.Helper.SetActive(tutorialEffect.gameObject, true);
        }
        guideDismissCount = 0;
        // In map 2 the attack button is visible but disabled until the BattleSkillOk hint enables
        // it.
        if (UITool.Instance.SmallMapLevel == 2)
        {
            Attack.isEnabled = false;
        }
        else
        {
            Attack.isEnabled = true;
        }
        for (int i = 0; i < isOnce.Length; i++)
        {
            isOnce[i] = true;
        }

        XUtility.Helper.SetActive(jumpEffect, false);
        isGuideOverSkill = false;
        if (buffCount != null)
        {
            buffCount.text = string.Empty;
        }
        isPlaySoul = false;
        nowSoulTime = 0;
        XUtility.Helper.SetActiveSelf(soulRemark.gameObject, false);
        gasValue.text = string.Empty;
        XUtility.Helper.SetActive(gasValue.gameObject, false);
        XUtility.Helper.SetActive(guideTouchEffect, false);
        XUtility.Helper.SetActive(corner, false);
        XUtility.Helper.SetActive(corner2, false);
        XUtility.Helper.SetActive(corner3, false);
        // The scene progress bar starts empty on every run.
        cutoverScene.sliderValue = 0;
        // The scene row is keyed by SmallMapLevel. If it is missing, the bar keeps its last
        // visibility and step count.
        Scene scene = DBFacade.Instance.SceneDB.Get(UITool.Instance.SmallMapLevel);
        if (scene != null)
        {
            if (scene.CutoverNeedCoin == -1)
            {
                XUtility.Helper.SetActive(cutoverScene.gameObject, false);
            }
            else
            {
                XUtility.Helper.SetActive(cutoverScene.gameObject, true);
                // CutoverNeedCoin of -1 hides the bar. A value of 0 becomes 1 so the division by
                // numberOfSteps when coins arrive never divides by zero.
                cutoverScene.numberOfSteps = scene.CutoverNeedCoin == 0 ? 1 : scene.CutoverNeedCoin;
            }
        }
        // From here on, cursors, badges, hints, panels and effects are switched off so nothing
        // from an earlier run stays visible.
        XUtility.Helper.SetActive(cursorInCutover.gameObject, false);
        skillCount.sliderValue = 0;
        XUtility.Helper.SetActive(cursorInSkillCount.gameObject, false);
        XUtility.Helper.SetActive(effectInCutover, false);
        XUtility.Helper.SetActive(effectInSkillCount, false);
        XUtility.Helper.SetActiveSelf(lifeLow.gameObject, false);
        XUtility.Helper.SetActiveSelf(gasLow.gameObject, false);
        XUtility.Helper.SetActiveSelf(avoidWrong.gameObject, false);
        XUtility.Helper.SetActiveSelf(avoidPerfect.gameObject, false);
        XUtility.Helper.SetActiveSelf(guideHand, false);
        XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, false);
        XUtility.Helper.SetActive(skillPanel.gameObject, false);
        XUtility.Helper.SetActiveSelf(backGround, false);
        XUtility.Helper.SetActiveSelf(npcWarning.gameObject, false);
        // The speed bar starts full and hidden, with its cursor at the full position of 153.
        buffCountDown.sliderValue = 1f;
        XUtility.Helper.SetActiveSelf(buffCountDown.gameObject, false);
        buffAlpha = 1f;
        buffMax = 0f;
        buffCursorPos = new Vector3(153, 7.58f, 0);
        isChangeBuffAlpha = true;
        isBuffDown = false;
        speedValue = 0;
        for (int i = 0; i < buffItem.Length; i++)
        {
            XUtility.Helper.SetActiveSelf(buffItem[i].transform.parent.gameObject, false);
        }
        for (int i = 0; i < arrowValue.Length; i++)
        {
            XUtility.Helper.SetActive(arrowValue[i], false);
        }
        XUtility.Helper.SetActive(tunshiEffect, false);
        XUtility.Helper.SetActive(jiasuEffect, false);
        XUtility.Helper.SetActive(ciliEffect, false);
        XUtility.Helper.SetActive(wangcaiEffect, false);
        XUtility.Helper.SetActive(gongjiEffect, false);
        XUtility.Helper.SetActive(wudiEffect, false);
        // Indices 0 to 2 require three entries in each band array and in skillEffect.
        for (int i = 0; i < 3; i++)
        {
            XUtility.Helper.SetActive(redSoulEffectPart1[i], false);
            XUtility.Helper.SetActive(blueSoulEffectPart1[i], false);
            XUtility.Helper.SetActive(redSoulEffectPart2[i], false);
            XUtility.Helper.SetActive(blueSoulEffectPart2[i], false);
            XUtility.Helper.SetActive(redSoulEffectPart3[i], false);
            XUtility.Helper.SetActive(blueSoulEffectPart3[i], false);
            XUtility.Helper.SetActive(skillEffect[i], false);
        }
        XUtility.Helper.SetActive(redSoulEffectPart4, false);
        XUtility.Helper.SetActive(blueSoulEffectPart4, false);
        XUtility.Helper.SetActive(gasEffect, false);
        XUtility.Helper.SetActive(redEffect, false);
        XUtility.Helper.SetActive(whiffEffect, false);
        XUtility.Helper.SetActiveSelf(addRedText.gameObject, false);
        XUtility.Helper.SetActiveSelf(addBlueText.gameObject, false);
        // The gas and giant bars both start full.
        gas.sliderValue = 1;
        giantHp.sliderValue = 1;
        giantHpTarget = 1;
        // This must run before coinNumWhenEnter is read, because it is what loads playVO and
        // propertyUpgrades. It works here only because base.OnShow has already made IsShowing
        // true.
        RefreshMediator("EventPlayerInfoChange", null);
        // This is the coin baseline for the run. The HUD counter and the results screen both show
        // Coin minus this value.
        coinNumWhenEnter = playVO.Coin;
        // Pixel size of one band. Update compares the hero's screen y with multiples of it.
        screenPart = Screen.width / 4;
        buffValue.text = string.Empty;
        // Restores full alpha on both sprites, undoing the 0.1 that a held jet button sets.
        if (whiff.GetComponentInChildren<UISprite>() != null)
        {
            whiff.GetComponentInChildren<UISprite>().alpha = 1;
        }
        if (thumbPanel.GetComponentInChildren<UISprite>() != null)
        {
            thumbPanel.GetComponentInChildren<UISprite>().alpha = 1;
        }
        // For example, HpLevel 2 with NeedSouls[2] of 50 and RedSoul 25 gives a bar of 0.5.
        PropertyUpgrade upgrade = propertyUpgrades[0];
        if (upgrade != null)
        {
            // NeedSouls is indexed by level, so levels 0 to 7 show a fraction toward the next
            // level. Level 8 and above shows a full bar.
            if (playVO.HpLevel < 8)
            {
                redSoul.sliderValue = (float)playVO.RedSoul / (float)upgrade.NeedSouls[playVO.HpLevel];
            }
            else
            {
                redSoul.sliderValue = 1;
            }
        }

        upgrade = propertyUpgrades[1];
        if (upgrade != null)
        {
            if (playVO.MpLevel < 8)
            {
                blueSoul.sliderValue = (float)playVO.BlueSoul / (float)upgrade.NeedSouls[playVO.MpLevel];
            }
            else
            {
                blueSoul.sliderValue = 1;
            }
        }
        coinNum.text = "0";
        // Baselines for the soul gains reported on the results screen.
        preRedSoul = playVO.RedSoul;
        preBlueSoul = playVO.BlueSoul;
        isUpdateBluePos = false;
        XUtility.Helper.SetActiveSelf(hpInfo.gameObject, false);
        XUtility.Helper.SetActiveSelf(giantHpinfo.gameObject, false);
        isStartScale = false;
        // Sets the rune buttons from the bag contents.
        InitData();
        // Shows the panel that matches heroState, and may raise a tutorial hint.
        SwitchState();
        // Baseline for the coin growth added to cutoverScene.
        lastCoinNum = playVO.Coin;

    }

    /// <summary>
    /// Waiting one frame lets the tweens that callers just disabled be re-enabled and reset, so the
    /// pop animation restarts from the beginning.
    /// </summary>
    IEnumerator playAnimation()
    {
        yield return null;
        scalePerfect.enabled = true;
        scalePerfect.Reset();
        scaleWrong.enabled = true;
        scaleWrong.Reset();
    }

    /// <summary>
    /// Uses the same one-frame wait as playAnimation, for the kill reward tween.
    /// </summary>
    IEnumerator playSoul()
    {
        yield return null;
        scaleSoul.enabled = true;
        scaleSoul.Reset();
    }

    /// <summary>
    /// Stops the timer so a hidden HUD does not keep counting. OnShow starts it again.
    /// </summary>
    protected override void OnClose()
    {
        CancelInvoke("CountDown");
        base.OnClose();
    }

    private void Update()
    {
        // Escape pauses the game and opens the same GameMessage as the pause button, unless a
        // skill hint has locked input.
        if (Input.GetKeyUp(KeyCode.Escape) && !isGuideOverSkill)//窗口返回键代码
        {
            XApplication.GetInstance().SendNotification("CommandGamePause", true);
            UIMask.Instance.ShowMask();
            UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo()
            {
                By = "Fight",
                Value = 1,
            });
        }
        // The attack button's fill is the remaining share of its cooldown. It reaches 0 when the
        // attack is ready, which OnClick requires.
        if (heroState == HeroState.Parkour && attackFilled != null && attackSkillVO != null)
        {
            attackFilled.fillAmount = attackSkillVO.RemainCD / attackSkillVO.CD;
        }
        for (int i = 0; i < 3; i++)
        {
            // While a skill is cooling down, its mask shrinks with the remaining CD. Clicks are
            // allowed again only once the mask reaches 0.
            if (isAllowCD[i])
            {
                if (skillmask[i] != null)
                {
                    skillmask[i].fillAmount = skillvo[i].RemainCD / skillvo[i].CD;
                    if (skillmask[i].fillAmount <= 0)
                    {
                        isAllowClick[i] = true;
                        isAllowCD[i] = false;
                    }
                }
            }
        }
        // Real time is used so the one-second skill window is measured independently of the game's
        // time scale. The check is skipped while time is frozen.
        if (isSkillVisible && Time.timeScale != 0)
        {
            if (Time.realtimeSinceStartup - nowSkillTime >= 1.0f)
            {
                if (skillPanel != null)
                {
                    XUtility.Helper.SetActive(skillPanel.gameObject, false);
                }
                isSkillVisible = false;
                nowSkillTime = 0;
            }
        }
        // While a dodge is pending, the touch effect is moved to the finger through
        // UICamera.currentCamera, keeping the depth it had at Init.
        if (XUtility.XInput.UseTouchDelta)
        {
            touchEffectPos = UICamera.currentCamera.ScreenToWorldPoint(XUtility.XInput.TouchPosition);
            touchEffectPos.z = touchEffectZ;
            touchEffect.transform.position = touchEffectPos;
        }
        // SendDir runs every frame until it sees movement, then clears UseTouchDelta, which stops
        // both of these blocks.
        if (arrowGameObject != null && XUtility.XInput.UseTouchDelta)
        {
            SendDir();
        }
        // The NPC warning alpha bounces between 0.2 and 1 at 3 units per second. Every rising
        // phase arms the check below, which hides the warning once 2 seconds have passed since it
        // appeared.
        if (isShowWarning)
        {
            warnAlpha -= Time.deltaTime * 3.0f;
            if (warnAlpha <= 0.2f)
            {
                warnAlpha = 0.2f;
                isShowWarning = false;
            }
            npcWarning.alpha = warnAlpha;
        }
        else
        {
            warnAlpha += Time.deltaTime * 3.0f;
            if (warnAlpha >= 1)
            {
                warnAlpha = 1f;
                isShowWarning = true;
            }
            npcWarning.alpha = warnAlpha;
            isJudgeWarnTime = true;
        }
        if (isJudgeWarnTime)
        {
            if (Time.time - showWarnTime > 2.0f)
            {
                XUtility.Helper.SetActiveSelf(npcWarning.gameObject, false);
                isJudgeWarnTime = false;
            }
        }
        // The wrong and perfect badges each hide once Time.time passes the deadline set from the
        // message payload.
        if (isShowWrong)
        {
            if (Time.time >= showWrongTime)
            {
                XUtility.Helper.SetActiveSelf(avoidWrong.gameObject, false);
                isShowWrong = false;
                showWrongTime = 0;
            }
        }
        if (isShowPerfect)
        {
            if (Time.time >= showPerfectTime)
            {
                XUtility.Helper.SetActiveSelf(avoidPerfect.gameObject, false);
                isShowPerfect = false;
                showPerfectTime = 0;
            }
        }
        // The HP text rises 0.5 world units at 1.5 units per second, so it stays visible for about
        // a third of a second.
        if (isUpdateHp)
        {
            tempHpPos.y = tempHpPos.y + Time.deltaTime * 1.5f;
            hpInfo.transform.position = tempHpPos;
            addRedText.transform.position = tempHpPos;
            if (tempHpPos.y >= tempMaxHpPos.y)
            {
                isUpdateHp = false;
                XUtility.Helper.SetActiveSelf(hpInfo.gameObject, false);
                XUtility.Helper.SetActiveSelf(addRedText.gameObject, false);
            }
        }

        // addBlueText rises over the same 0.5-unit distance at the same speed.
        if (isUpdateBluePos)
        {
            blueTextPos.y = blueTextPos.y + Time.deltaTime * 1.5f;
            addBlueText.transform.position = blueTextPos;
            if (blueTextPos.y >= blueMaxTextPos.y)
            {
                isUpdateBluePos = false;
                XUtility.Helper.SetActiveSelf(addBlueText.gameObject, false);
            }
        }
        // RemainDis is shown with no decimals, so 123.7 becomes 124.
        if (distanceValue != null)
        {
            distanceValue.text = (string.Empty + XApplication.GetInstance().CoreFacade.RemainDis.ToString("0"));
        }
        // The distance label is shifted left as the number of digits grows, for 1 to 5 digits.
        // Longer text keeps the last position.
        if (distanceValue.text.Length == 5)
        {
            distanceValue.transform.localPosition = new Vector3(284, 298.6f, 0);
        }
        else if (distanceValue.text.Length == 4)
        {
            distanceValue.transform.localPosition = new Vector3(290, 298.6f, 0);
        }
        else if (distanceValue.text.Length == 3)
        {
            distanceValue.transform.localPosition = new Vector3(295, 298.6f, 0);
        }
        else if (distanceValue.text.Length == 2)
        {
            distanceValue.transform.localPosition = new Vector3(305, 298.6f, 0);
        }
        else if (distanceValue.text.Length == 1)
        {
            distanceValue.transform.localPosition = new Vector3(315, 298.6f, 0);
        }

        // The giant's bar slides down at 1 full bar per second until it reaches the target. If the
        // target is above the current value, it snaps straight to it.
        if (giantHp.sliderValue != giantHpTarget)
        {
            // For example, moving from 1 toward 0.6 at 60 frames per second, the bar drops about
            // 0.017 a frame and is clamped to 0.6 after roughly 24 frames.
            giantHp.sliderValue -= Time.deltaTime;
            if (giantHpTarget > giantHp.sliderValue)
            {
                giantHp.sliderValue = giantHpTarget;
            }
        }
        if (isUpdateGiant)
        {
            giantHpPos.y += 1.5f * Time.deltaTime;
            giantHpinfo.transform.position = giantHpPos;
            // The damage number drifts up at 1.5 world units per second from y = -1 and hides once
            // it reaches y = 0.5.
            if (giantHpPos.y >= 0.5)
            {
                isUpdateGiant = false;
                XUtility.Helper.SetActiveSelf(giantHpinfo.gameObject, false);
            }
        }
        // The hero's screen height picks one of four horizontal bands of the screen. Each band has
        // its own set of soul pickup effects.
        heroY = XApplication.GetInstance().CoreFacade.WorldToScreenPoint(XApplication.GetInstance().CoreFacade.Player.position).y;
        if (heroY >= 0 && heroY < screenPart)
        {
            // ToRandom returns 0 to 2, so this early return never fires. Each call draws
            // separately, so the deactivate and activate below may hit different effects.
            if (ToRandom() == -1)
            {
                return;
            }
            if (isPlayRed)
            {
                XUtility.Helper.SetActive(redSoulEffectPart1[ToRandom()], false);
                XUtility.Helper.SetActive(redSoulEffectPart1[ToRandom()], true);
                isPlayRed = false;
            }
            if (isPlayBlue)
            {
                XUtility.Helper.SetActive(blueSoulEffectPart1[ToRandom()], false);
                XUtility.Helper.SetActive(blueSoulEffectPart1[ToRandom()], true);
                isPlayBlue = false;
            }
            HideSoulText();
        }
        else if (heroY >= screenPart && heroY < screenPart * 2)
        {
            if (ToRandom() == -1)
            {
                return;
            }
            if (isPlayRed)
            {
                XUtility.Helper.SetActive(redSoulEffectPart2[ToRandom()], false);
                XUtility.Helper.SetActive(redSoulEffectPart2[ToRandom()], true);
                isPlayRed = false;
            }
            if (isPlayBlue)
            {
                XUtility.Helper.SetActive(blueSoulEffectPart2[ToRandom()], false);
                XUtility.Helper.SetActive(blueSoulEffectPart2[ToRandom()], true);
                isPlayBlue = false;
            }
            HideSoulText();
        }
        else if (heroY >= screenPart * 2 && heroY < screenPart * 3)
        {
            if (ToRandom() == -1)
            {
                return;
            }
            if (isPlayRed)
            {
                XUtility.Helper.SetActive(redSoulEffectPart3[ToRandom()], false);
                XUtility.Helper.SetActive(redSoulEffectPart3[ToRandom()], true);
                isPlayRed = false;
            }
            if (isPlayBlue)
            {
                XUtility.Helper.SetActive(blueSoulEffectPart3[ToRandom()], false);
                XUtility.Helper.SetActive(blueSoulEffectPart3[ToRandom()], true);
                isPlayBlue = false;
            }
            HideSoulText();
        }
        else if (heroY >= screenPart * 3 && heroY <= screenPart * 4)
        {
            if (ToRandom() == -1)
            {
                return;
            }
            if (isPlayRed)
            {
                XUtility.Helper.SetActive(redSoulEffectPart4, false);
                XUtility.Helper.SetActive(redSoulEffectPart4, true);
                isPlayRed = false;
            }
            if (isPlayBlue)
            {
                XUtility.Helper.SetActive(blueSoulEffectPart4, false);
                XUtility.Helper.SetActive(blueSoulEffectPart4, true);
                isPlayBlue = false;
            }
            HideSoulText();
        }
        if (gas.sliderValue <= 0)
        {
            XUtility.Helper.SetActive(gasEffect, false);
            XUtility.Helper.SetActive(gasCursor.gameObject, false);
        }
        else
        {
            // The gas cursor rides the end of the bar. gasBarWidth starts at 130 and grows by 12 per
            // MP level, matching the widened bar.
            gasCursorPos.x = gas.sliderValue * gasBarWidth;
            gasEffect.transform.localPosition = gasCursorPos;
            XUtility.Helper.SetActive(gasEffect, true);
            gasCursor.transform.localPosition = gasCursorPos;
            XUtility.Helper.SetActive(gasCursor.gameObject, true);
            // Near a full bar the cursor is shortened, at 95% and again at 98%, so it stays inside
            // the rounded end.
            if (gas.sliderValue < 0.95)
            {
                gasCursor.transform.localScale = new Vector3(10, 36, 1);
            }
            else if (gas.sliderValue >= 0.95 && gas.sliderValue < 0.98)
            {
                gasCursor.transform.localScale = new Vector3(10, 30, 1);
            }
            else if (gas.sliderValue >= 0.98)
            {
                gasCursor.transform.localScale = new Vector3(10, 22, 1);
            }
        }
        if (redSoul.sliderValue <= 0)
        {
            XUtility.Helper.SetActive(redEffect, false);
        }
        else
        {
            // The soul bars are 218 units long. For example, a value of 0.5 puts the effect at x =
            // 109.
            redCursorPos.x = redSoul.sliderValue * 218f;
            redEffect.transform.localPosition = redCursorPos;
            XUtility.Helper.SetActive(redEffect, true);
        }
        if (blueSoul.sliderValue <= 0)
        {
            XUtility.Helper.SetActive(blueEffect, false);
        }
        else
        {
            blueCursorPos.x = blueSoul.sliderValue * 218f;
            blueEffect.transform.localPosition = blueCursorPos;
            XUtility.Helper.SetActive(blueEffect, true);
        }
        // The low-life flash starts at 1 HP or less. The low-gas flash starts at 10% gas or less.
        if ((int)playVO.Hp <= 1)
        {
            GlintRed();
        }
        else
        {
            XUtility.Helper.SetActiveSelf(lifeLow.gameObject, false);
        }

        if (gas.sliderValue <= 0.1f)
        {
            GlintYellow();
        }
        else
        {
            XUtility.Helper.SetActiveSelf(gasLow.gameObject, false);
        }

        // UpdateGas widens the gas bar once per level gained. For example, going from level 0 to
        // level 2 adds 24 units of width.
        if (preMpLevel != playVO.MpLevel)
        {
            for (int i = preMpLevel; i < playVO.MpLevel; i++)
            {
                UpdateGas();
            }
            preMpLevel = playVO.MpLevel;
        }
        // The coin counter pops from scale 32 up to 48 and back down at 70 units per second, once
        // per coin gain.
        if (coinNum != null && isStartScale)
        {
            // The pop takes about 0.23 seconds each way, since 16 units of growth at 70 units per
            // second is 16 / 70.
            if (!isScaleCoin)
            {
                coinScale.x += Time.deltaTime * 70;
                coinScale.y += Time.deltaTime * 70;
                coinNum.transform.localScale = coinScale;
                if (coinScale.x >= 48f)
                {
                    isScaleCoin = true;
                }
            }
            else
            {
                coinScale.x -= Time.deltaTime * 70;
                coinScale.y -= Time.deltaTime * 70;
                coinNum.transform.localScale = coinScale;
                if (coinScale.x <= 32f)
                {
                    isScaleCoin = false;
                    isStartScale = false;
                }
            }
        }

        // Rune buff icons hide when their timer runs out. In the last 2 seconds they flicker:
        // alpha climbs about a tenth per frame and wraps to 0 above 0.8.
        for (indexFor = 0; indexFor < buffTick.Length; indexFor++)
        {
            if (buffTick[indexFor] > 0)
            {
                buffTick[indexFor] -= Time.deltaTime;
                if (buffTick[indexFor] <= 0)
                {
                    XUtility.Helper.SetActiveSelf(buffItem[indexFor].transform.parent.gameObject, false);
                }
                else if (buffTick[indexFor] <= 2)
                {
                    if (buffItem[indexFor].alpha < 0.1f)
                    {
                        buffItem[indexFor].alpha = 0.15f;
                    }
                    else if (buffItem[indexFor].alpha < 0.2)
                    {
                        buffItem[indexFor].alpha = 0.25f;
                    }
                    else if (buffItem[indexFor].alpha < 0.3)
                    {
                        buffItem[indexFor].alpha = 0.35f;
                    }
                    else if (buffItem[indexFor].alpha < 0.4)
                    {
                        buffItem[indexFor].alpha = 0.45f;
                    }
                    else if (buffItem[indexFor].alpha < 0.5)
                    {
                        buffItem[indexFor].alpha = 0.55f;
                    }
                    else if (buffItem[indexFor].alpha < 0.6)
                    {
                        buffItem[indexFor].alpha = 0.65f;
                    }
                    else if (buffItem[indexFor].alpha < 0.7)
                    {
                        buffItem[indexFor].alpha = 0.75f;
                    }
                    else if (buffItem[indexFor].alpha < 0.8)
                    {
                        buffItem[indexFor].alpha = 0.85f;
                    }
                    else
                    {
                        buffItem[indexFor].alpha = 0;
                    }
                }
            }
        }
        // buffMax comes from the speed symbol's Timer, so for example a 10-second buff drains 0.1
        // of the bar each second.
        if (isBuffDown)
        {
            // The speed buff bar drains over buffMax seconds, and its cursor follows the 151-unit
            // width. In the last 30%, the first buff icon pulses between 0.3 and 1.
            buffCountDown.sliderValue -= Time.deltaTime / buffMax;
            buffCursorPos.x = 151 * buffCountDown.sliderValue;
            buffCursor.transform.localPosition = buffCursorPos;
            if (buffCountDown.sliderValue <= 0)
            {
                XUtility.Helper.SetActiveSelf(buffCountDown.gameObject, false);
                isBuffDown = false;
            }
            else if (buffCountDown.sliderValue > 0 && buffCountDown.sliderValue <= 0.3)
            {
                if (isChangeBuffAlpha)
                {
                    buffAlpha -= Time.deltaTime * 3.0f;
                    if (buffAlpha <= 0.3f)
                    {
                        buffAlpha = 0.3f;
                        isChangeBuffAlpha = false;
                    }
                }
                else
                {
                    buffAlpha += Time.deltaTime * 3.0f;
                    if (buffAlpha >= 1)
                    {
                        buffAlpha = 1f;
                        isChangeBuffAlpha = true;
                    }
                }
                if (buffItem[0] != null)
                {
                    buffItem[0].alpha = buffAlpha;
                }
            }
        }
    }

    /// <summary>
    /// Runs after the RefreshMediator call in OnShow, which has already loaded playVO.
    /// </summary>
    private void InitData()
    {
        UpdateBag();
    }

    /// <summary>
    /// Notifications are ignored while hidden. The player proxy and both upgrade tables are fetched
    /// lazily here on the first call.
    /// </summary>
    public void RefreshMediator(string key, object param)
    {
        // Every key refreshes playVO first, so each case below reads the player's current state.
        if (IsShowing)
        {
            PropertyUpgrade upgrade = null;
            if (playerProxy == null)
            {
                playerProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as XMVC.PlayerInfoProxy;
            }
            playVO = playerProxy.PlayerInfo;
            if (propertyUpgrades == null)
            {
                propertyUpgrades = new XDB.PropertyUpgrade[2];
                propertyUpgrades[0] = DBFacade.Instance.PropertyUpgradeDB.Get(0);
                propertyUpgrades[1] = DBFacade.Instance.PropertyUpgradeDB.Get(1);
            }
            switch (key)
            {
                case "EventPlayerMoneyChange":
                    // The payload is a flag set, so a single event may update coins and both soul
                    // bars.
                    moneyType = (MoneyType)param;
                    if ((moneyType & MoneyType.Coin) == MoneyType.Coin)
                    {
                        if (coinNum != null)
                        {
                            // For example, a run that started at 1500 coins and now has 1540 shows
                            // 40.
                            coinNum.text = (string.Empty + (playVO.Coin - coinNumWhenEnter));
                        }
                        // Every coin event restarts the counter pop and reveals the scene progress
                        // cursor and effect.
                        isStartScale = true;
                        XUtility.Helper.SetActive(cursorInCutover.gameObject, true);
                        XUtility.Helper.SetActive(effectInCutover.gameObject, true);
                        // Progress grows by the coins gained since the last event, divided by the
                        // scene's coin target. For example, with a target of 200, gaining 10 coins
                        // adds 0.05.
                        cutoverScene.sliderValue += (float)(playVO.Coin - lastCoinNum) / (float)cutoverScene.numberOfSteps;
                        cursorInCutoverPos.x = 144f * cutoverScene.sliderValue;
                        cursorInCutover.transform.localPosition = cursorInCutoverPos;
                        effectInCutover.transform.localPosition = cursorInCutoverPos;
                        lastCoinNum = playVO.Coin;
                    }
                    if ((moneyType & MoneyType.RedSoul) == MoneyType.RedSoul)
                    {
                        upgrade = propertyUpgrades[0];
                        if (upgrade != null)
                        {
                            if (playVO.HpLevel < 8)
                            {
                                redSoul.sliderValue = (float)playVO.RedSoul / (float)upgrade.NeedSouls[playVO.HpLevel];
                            }
                            else
                            {
                                redSoul.sliderValue = 1;
                            }
                        }
                    }
                    if ((moneyType & MoneyType.BlueSoul) == MoneyType.BlueSoul)
                    {
                        upgrade = propertyUpgrades[1];
                        if (upgrade != null)
                        {
                            if (playVO.MpLevel < 8)
                            {
                                blueSoul.sliderValue = (float)playVO.BlueSoul / (float)upgrade.NeedSouls[playVO.MpLevel];
                            }
                            else
                            {
                                blueSoul.sliderValue = 1;
                            }
                        }
                    }
                    break;
                case "EventPlayerInfoChange":
                    // This shows the change from the last drawn HP before the pips are redrawn,
                    // which updates currentHpValue.
                    UpdateHpInfo((int)playVO.Hp - currentHpValue);
                    // SetHpValue stores the new value as currentHpValue, which is the base for the
                    // next change.
                    SetHpValue((int)playVO.Hp);
                    break;
                case "EventPlayerMPChange":
                case "EventPlayerMPBuff":
                    // Both MP keys update the bar, the label and the cursor. They differ only in
                    // whether the gain text is shown.
                    gas.sliderValue = playVO.Mp / playVO.MaxMp;
                    gasValue.text = (string.Empty + (int)playVO.Mp + "/" + (int)playVO.MaxMp);
                    XUtility.Helper.SetActive(gasValue.gameObject, true);

                    // On the first MP event, the baseline is seeded with the current MP so no gain
                    // is shown. Only EventPlayerMPBuff shows the gain text.
                    if (preBlueValue <= 0)
                    {
                        preBlueValue = (int)playVO.Mp;
                    }
                    if (key == "EventPlayerMPBuff")
                    {
                        UpdateMpInfo((int)playVO.Mp - preBlueValue);
                    }
                    preBlueValue = (int)playVO.Mp;
                    // The cursor hides on an empty bar and shows otherwise, the same rule Update
                    // applies each frame.
                    if (gas.sliderValue <= 0)
                    {
                        XUtility.Helper.SetActiveSelf(gasCursor.gameObject, false);
                    }
                    else
                    {
                        XUtility.Helper.SetActiveSelf(gasCursor.gameObject, true);
                    }
                    break;
                case "EventNPCHPChange":
                    npcVO = param as NPCVO;
                    if (npcVO != null)
                    {
                        // For example, 300 HP out of 1000 sets a target of 0.3.
                        giantHpTarget = npcVO.Hp / npcVO.MaxHp;
                    }
                    // Before AddNPC_G the boss part has no NPC yet.
                    if (npcVO == null)
                    {
                        break;
                    }
                    giantHP.text = (string.Empty + (int)npcVO.Hp);
                    // The first hit is measured from the giant's max HP. After that, each change
                    // is measured from the last HP shown.
                    if (preGiantHp <= 0)
                    {
                        preGiantHp = (int)npcVO.MaxHp;
                    }
                    if ((int)npcVO.Hp != preGiantHp)
                    {
                        isUpdateGiant = true;
                        XUtility.Helper.SetActiveSelf(giantHpinfo.gameObject, true);
                        // For example, preGiantHp 100 and a new Hp of 85 shows -15.
                        giantHpinfo.text = (string.Empty + ((int)npcVO.Hp - preGiantHp));
                        if (XApplication.GetInstance().CoreFacade.NPC != null)
                        {
                            giantHpPos = UICamera.mainCamera.ScreenToWorldPoint(XApplication.GetInstance().CoreFacade.WorldToScreenPoint(XApplication.GetInstance().CoreFacade.NPC.position));
                        }
                        // The damage number starts at the giant's screen x but always at a fixed
                        // height of y = -1.
                        giantHpPos.y = -1.0f;
                        preGiantHp = (int)npcVO.Hp;
                    }
                    break;
                case "EventPlayerBagChange":
                    UpdateBag();
                    break;
                case "EventNPCDizzinessStateChg":
                    // Once five skill uses have filled the bar, the next dizziness event empties
                    // it. With a bar that is not yet full, the event changes nothing.
                    if (skillCount.sliderValue >= 1f)
                    {
                        skillCount.sliderValue = 0;
                        XUtility.Helper.SetActive(cursorInSkillCount.gameObject, false);
                    }
                    break;
                case "EventEnterHiddenScene":
                    // Entering the hidden scene stops the level timer. Leaving it restarts the
                    // timer after 1 second, and the scene progress bar restarts from 0 either way.
                    bool isEnterHiddenScene = (bool)param;
                    cutoverScene.sliderValue = 0;
                    if (isEnterHiddenScene) 
                    {
                        CancelInvoke("CountDown");
                        XUtility.Helper.SetActive(cutoverScene.gameObject, false);
                    }
                    else 
                    {
                        InvokeRepeating("CountDown", 1f, 1f);
                        XUtility.Helper.SetActive(cutoverScene.gameObject, true);
                    }
                    if (tabSceneAudio != null)
                    {
                        tabSceneAudio.Play();
                    }
                    break;
                case "EventAddSymbol":
                    SymbolVo symbolvo = (SymbolVo)param;
                    Icon icon = null;
                    string imagename = string.Empty;
                    int buffSlot = -1;
                    if (symbolvo != null)
                    {
                        // Symbol 301 is the speed buff, handled in the else branch. Every other
                        // symbol maps its icon ID to a rune slot: IDs 18 to 23 go to slots 0 to 5,
                        // and other IDs are skipped.
                        if (symbolvo.ID != 301)
                        {
                            // The symbol ID is a BuffDB key, and that buff's IconId selects the
                            // icon row.
                            icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.BuffDB.Get(symbolvo.ID).IconId);
                            if (icon.ID == 18)
                            {
                                buffSlot = 0;
                            }
                            else if (icon.ID == 19)
                            {
                                buffSlot = 1;
                            }
                            else if (icon.ID == 20)
                            {
                                buffSlot = 2;
                            }
                            else if (icon.ID == 21)
                            {
                                buffSlot = 3;
                            }
                            else if (icon.ID == 22)
                            {
                                buffSlot = 4;
                            }
                            else if (icon.ID == 23)
                            {
                                buffSlot = 5;
                            }
                            if (icon != null && buffSlot != -1)
                            {
                                XUtility.Helper.SetActiveSelf(buffItem[buffSlot].transform.parent.gameObject, true);
                                buffItem[buffSlot].alpha = 1;
                                imagename = icon.IconPath;
                                // The sprite name is the icon path after its first slash. A path
                                // with no slash is used whole, since IndexOf returns -1 and adding
                                // 1 gives 0.
                                imagename = imagename.Substring(imagename.IndexOf("/") + 1);
                                buffItem[buffSlot].spriteName = imagename;
                                imagename = string.Empty;
                                runeGrid.Reposition();
                                // Update counts this down and hides the slot when it reaches 0.
                                buffTick[buffSlot] = symbolvo.Timer;
                                if (symbolvo.Timer <= 0.0f)
                                {
                                    XUtility.Helper.SetActiveSelf(buffItem[buffSlot].transform.parent.gameObject, false);
                                }
                                // Only slot 2 shows a remaining count.
                                if (buffSlot == 2)
                                {
                                    buffCount.text = string.Empty + symbolvo.Count;
                                }
                                buffSlot = -1;
                            }
                        }
                        else
                        {
                            buffCursorPos.x = 153;
                            // Every speed symbol restarts the bar from full with this duration.
                            buffMax = symbolvo.Timer;
                            // A negative count subtracts from the current speed bonus, and a
                            // positive count replaces it. A zero count only restarts the timer.
                            if (symbolvo.Count < 0)
                            {
                                speedValue += symbolvo.Count;
                            }
                            else if (symbolvo.Count > 0)
                            {
                                speedValue = symbolvo.Count;
                            }
                            // For example, a Count of 5 sets the bonus to 5, and a later Count of
                            // -2 leaves 3. A further Count of -3 leaves 0, which hides the bar,
                            // although isBuffDown is still set.
                            if (speedValue > 0)
                            {
                                buffValue.text = string.Empty + speedValue;
                            }
                            buffCountDown.sliderValue = 1f;
                            isChangeBuffAlpha = true;
                            if (speedValue <= 0)
                            {
                                XUtility.Helper.SetActiveSelf(buffCountDown.gameObject, false);
                            }
                            else
                            {
                                XUtility.Helper.SetActiveSelf(buffCountDown.gameObject, true);
                            }
                            isBuffDown = true;
                        }

                    }
                    break;
            }
        }
    }

    private void HandleEventGlobal(string key, object param)
    {
        // EnterBattleScene_G is let through while hidden because it is the event that shows the
        // panel.
        if (IsShowing || key == "EnterBattleScene_G")
        {
            switch (key)
            {
                case "Show_ChooseSill_Viem_G":
                    XUtility.Helper.SetActiveSelf(skillPanel.gameObject, true);
                    // The payload is an int array of skill IDs. Each one is stored by slot and
                    // looked up in the skill proxy.
                    int[] skillIds = (int[])param;
                    // At most three skills fit, since skillID and skillvo have length 3.
                    for (int i = 0; i < skillIds.Length; i++)
                    {
                        skillID[i] = skillIds[i];
                        skillvo[i] = skillProxy.Get(skillID[i]);
                    }
                    // ShowSkill fills the icons and opens the one-second window. SetCDTime then
                    // starts the cooldown masks for the same slots.
                    ShowSkill(skillIds);
                    SetCDTime(skillvo);
                    break;
                case "ShowAvoidView_G":
                    DirectionEnum direction = (DirectionEnum)param;
                    arrowDirection = direction;
                    // Both hint positions go back to their defaults before this prompt decides
                    // whether to show a hint.
                    guideBack.transform.localPosition = Vector3.zero;
                    guideRemark.transform.parent.transform.localPosition = Vector3.zero;
                    // In the first tutorial map, the first dodge prompt of each showing pauses the
                    // game and explains the swipe.
                    if (UITool.Instance.SmallMapLevel == 0 && avoidGuideCount == 0)
                    {
                        XApplication.GetInstance().SendNotification("CommandGamePause", true);
                        XUtility.Helper.SetActiveSelf(guideHand, false);
                        XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, true);
                        XUtility.Helper.SetActiveSelf(backGround, true);
                        guideRemark.transform.parent.transform.localPosition = new Vector3(0, -195, 0);
                        guideRemark.text = "成功攻击巨人后，巨人有一定概率反击，你有[fff17e]1秒钟[-]的反应时间根据界面中弹出的划屏方向闪避该攻击";
                        avoidGuideCount++;
                    }
                    // When several direction flags are set, only one arrow is shown, checked in
                    // the order Up, Down, Left, Right.
                    if ((direction & DirectionEnum.Up) == DirectionEnum.Up)
                    {
                        XUtility.Helper.SetActive(arrowValue[0].gameObject, true);
                        arrowGameObject = arrowValue[0].gameObject;
                        currentArrow = 0;
                    }
                    else if ((direction & DirectionEnum.Down) == DirectionEnum.Down)
                    {
                        XUtility.Helper.SetActive(arrowValue[1].gameObject, true);
                        arrowGameObject = arrowValue[1].gameObject;
                        currentArrow = 1;
                    }
                    else if ((direction & DirectionEnum.Left) == DirectionEnum.Left)
                    {
                        XUtility.Helper.SetActive(arrowValue[2].gameObject, true);
                        arrowGameObject = arrowValue[2].gameObject;
                        currentArrow = 2;
                    }
                    else if ((direction & DirectionEnum.Right) == DirectionEnum.Right)
                    {
                        XUtility.Helper.SetActive(arrowValue[3].gameObject, true);
                        arrowGameObject = arrowValue[3].gameObject;
                        currentArrow = 3;
                    }
                    // Transfixed ends the prompt. A pending swipe is judged once before touch
                    // tracking is switched off.
                    if (direction == DirectionEnum.Transfixed)
                    {
                        // The pending arrow is hidden and cleared, which also stops the per-frame
                        // SendDir call in Update.
                        if (arrowGameObject != null)
                        {
                            XUtility.Helper.SetActive(arrowGameObject, false);
                        }
                        arrowGameObject = null;
                        if (XUtility.XInput.UseTouchDelta)
                        {
                            SendDir();
                        }
                        XUtility.XInput.UseTouchDelta = false;
                    }
                    else
                    {
                        XUtility.XInput.UseTouchDelta = true;
                        isGlintArrow = true;
                    }
                    break;
                case "AvoidFail_G":
                    // Disabling the tween now lets playAnimation re-enable it on the next frame,
                    // restarting the pop.
                    scaleWrong.enabled = false;
                    StartCoroutine(playAnimation());
                    XUtility.Helper.SetActiveSelf(avoidWrong.gameObject, true);
                    // The payload is how many seconds the result badge stays on screen.
                    showWrongTime = Time.time + (float)param;
                    isShowWrong = true;
                    break;
                case "AvoidOk_G":
                    scalePerfect.enabled = false;
                    StartCoroutine(playAnimation());
                    XUtility.Helper.SetActiveSelf(avoidPerfect.gameObject, true);
                    showPerfectTime = Time.time + (float)param;
                    isShowPerfect = true;
                    break;
                case "EnterBattleScene_G":
                    bool isFight = (bool)param;
                    if (isFight)
                    {
                        heroState = HeroState.Fighting;
                        // The current NPC is pushed through RefreshMediator for the giant bar.
                        // RefreshMediator ignores it unless the panel is already showing.
                        NPCProxy npcProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyNPC) as NPCProxy;
                        if (npcProxy != null)
                        {
                            RefreshMediator("EventNPCHPChange", npcProxy.NpcVO);
                        }
                    }
                    else
                    {
                        heroState = HeroState.Parkour;
                    }
                    // Show runs OnShow, which resets the HUD for the heroState just set.
                    Show();
                    break;
                case "Game_Over_G":
                    GameOverResult result = (GameOverResult)param;
                    UIMask.Instance.ShowMask();
                    if (result == GameOverResult.Win)
                    {
                        // A win inside SmallMap reports PassSuccess, and elsewhere
                        // ChallengeSuccess. Both report gains counted from the start-of-run
                        // baselines and the level record for ByMode.
                        if (UITool.Instance.ByWhatInto == "SmallMap")
                        {
                            Close();
                            UITool.Instance.PassState = "PassSuccess";
                            UIManager.Instance.ShowUI<PassLevel>(new PassLevel.PassInfo()
                            {
                                By = "SmallMap",
                                GetRunDistance = (int)XApplication.GetInstance().CoreFacade.RunDis,
                                GetCoin = playVO.Coin - coinNumWhenEnter,
                                GetRedsoul = playVO.RedSoul - preRedSoul,
                                GetBluesoul = playVO.BlueSoul - preBlueSoul,
                                GetLevel = playerProxy.RecordVO[UITool.Instance.ByMode].CurrentLevel,
                            });
                        }
                        else
                        {
                            Close();
                            UITool.Instance.PassState = "ChallengeSuccess";
                            UIManager.Instance.ShowUI<PassLevel>(new PassLevel.PassInfo()
                            {
                                By = "ElseMode",
                                GetRunDistance = (int)XApplication.GetInstance().CoreFacade.RunDis,
                                GetCoin = playVO.Coin - coinNumWhenEnter,
                                GetRedsoul = playVO.RedSoul - preRedSoul,
                                GetBluesoul = playVO.BlueSoul - preBlueSoul,
                                GetLevel = playerProxy.RecordVO[UITool.Instance.ByMode].CurrentLevel,
                            });
                        }

                    }
                    else if (result == GameOverResult.Lose)
                    {
                        // A loss inside SmallMap offers a revive and leaves the panel open. In any
                        // other mode it ends the run at once as ChallengeLose.
                        if (UITool.Instance.ByWhatInto == "SmallMap")
                        {
                            // Bag item 4 is a revive. Without one, a revive can be bought for 40
                            // crystals. With fewer crystals, the paid-purchase prompt is shown
                            // instead.
                            if (playVO.Bags.ContainsKey(4))
                            {
                                if (playVO.Bags[4].Count > 0)
                                {
                                    UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo()
                                    {
                                        Fun = IsRelive,
                                        By = "Relive",
                                        Value = 1,
                                    });
                                }
                                else if (playVO.Bags[4].Count == 0)
                                {
                                    if (playVO.Crystal >= 40)
                                    {
                                        UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo()
                                        {
                                            Fun = IsBuyRelive,
                                            By = "BuyRelive",
                                            Value = 1,
                                        });
                                    }
                                    else
                                    {
                                        UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo()
                                        {
                                            Fun = IsUseMsg,
                                            By = "BuyMsg",
                                            Value = 1,
                                        });
                                    }
                                }
                            }
                            else if (playVO.Crystal >= 40)
                            {
                                UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo()
                                {
                                    Fun = IsBuyRelive,
                                    By = "BuyRelive",
                                    Value = 1,
                                });
                            }
                            else
                            {
                                UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo()
                                {
                                    Fun = IsUseMsg,
                                    By = "BuyMsg",
                                    Value = 1,
                                });
                            }
                        }
                        else
                        {
                            Close();
                            UITool.Instance.PassState = "ChallengeLose";
                            UIManager.Instance.ShowUI<PassLevel>(new PassLevel.PassInfo()
                            {
                                By = "ElseMode",
                                GetRunDistance = (int)XApplication.GetInstance().CoreFacade.RunDis,
                                GetCoin = playVO.Coin - coinNumWhenEnter,
                                GetRedsoul = playVO.RedSoul - preRedSoul,
                                GetBluesoul = playVO.BlueSoul - preBlueSoul,
                                GetLevel = playerProxy.RecordVO[UITool.Instance.ByMode].CurrentLevel,
                            });
                        }
                    }
                    else if (result == GameOverResult.WinInParkour)
                    {
                        // Winning during the running phase is reported as PassLose in SmallMap and
                        // as ChallengeLose elsewhere.
                        if (UITool.Instance.ByWhatInto == "SmallMap")
                        {
                            Close();
                            UITool.Instance.PassState = "PassLose";
                            UIManager.Instance.ShowUI<PassLevel>(new PassLevel.PassInfo()
                            {
                                By = "SmallMap",
                                GetRunDistance = (int)XApplication.GetInstance().CoreFacade.RunDis,
                                GetCoin = playVO.Coin - coinNumWhenEnter,
                                GetRedsoul = playVO.RedSoul - preRedSoul,
                                GetBluesoul = playVO.BlueSoul - preBlueSoul,
                                GetLevel = playerProxy.RecordVO[UITool.Instance.ByMode].CurrentLevel,
                            });
                        }
                        else
                        {
                            Close();
                            UITool.Instance.PassState = "ChallengeLose";
                            UIManager.Instance.ShowUI<PassLevel>(new PassLevel.PassInfo()
                            {
                                By = "ElseMode",
                                GetRunDistance = (int)XApplication.GetInstance().CoreFacade.RunDis,
                                GetCoin = playVO.Coin - coinNumWhenEnter,
                                GetRedsoul = playVO.RedSoul - preRedSoul,
                                GetBluesoul = playVO.BlueSoul - preBlueSoul,
                                GetLevel = playerProxy.RecordVO[UITool.Instance.ByMode].CurrentLevel,
                            });
                        }
                    }
                    break;
                case "Player_Get_RedSoul_G":
                    // These two flags are consumed by the band logic in Update, which plays one
                    // soul effect and clears them.
                    isPlayRed = true;
                    break;
                case "Player_Get_BlueSoul_G":
                    isPlayBlue = true;
                    break;
                case "ShowPassTime_G":
                    // For example, 125 seconds gives min 2 and second 5, which CountDown displays
                    // as 2 and 5.
                    min = 0;
                    second = 0;
                    float passTime = (float)param;
                    int passSeconds = (int)passTime;
                    // Exactly 60 seconds is not split into minutes, so it shows as 0:60. CountDown
                    // still counts it down correctly.
                    if (passSeconds > 60)
                    {
                        min = passSeconds / 60;
                        second = passSeconds % 60;
                    }
                    else
                    {
                        second = passSeconds;
                    }
                    if (passSeconds <= 0)
                    {
                        XUtility.Helper.SetActiveSelf(losePanel.gameObject, false);
                    }
                    else
                    {
                        XUtility.Helper.SetActiveSelf(losePanel.gameObject, true);
                    }
                    break;
                case "ShowGuideView_G":
                    // Setting isIntoGuide lets the next click, press or background tap close this
                    // hint through hideGuide.
                    isIntoGuide = true;
                    NewbieGuide newbieGuide = (NewbieGuide)param;
                    NewbieGuide.GuideType type = newbieGuide.guideType;
                    XUtility.Helper.SetActiveSelf(guideHand, true);
                    XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, true);
                    XUtility.Helper.SetActiveSelf(backGround, true);
                    guideHand.transform.localEulerAngles = Vector3.zero;
                    guideBack.transform.localPosition = Vector3.zero;
                    XUtility.Helper.SetActiveSelf(guideHand, true);
                    XUtility.Helper.SetActiveSelf(guideBack, true);
                    XUtility.Helper.SetActive(jumpEffect, false);
                    if (type == NewbieGuide.GuideType.SingleClick)
                    {

                        // The guide position is converted from world to screen space with the game
                        // camera, then to UI world space.
                        Vector3 tempGuidePos = UICamera.mainCamera.ScreenToWorldPoint(XApplication.GetInstance().CoreFacade.WorldToScreenPoint(newbieGuide.GuidePos));
                        tempGuidePos.z = guideHand.transform.position.z;
                        guideHand.transform.position = tempGuidePos;
                        // The hand is then nudged 48 units right and 48 units down in local space,
                        // so it points at the spot.
                        tempGuidePos = guideHand.transform.localPosition;
                        tempGuidePos.x = tempGuidePos.x + 48;
                        tempGuidePos.y = tempGuidePos.y - 48;
                        guideHand.transform.localPosition = tempGuidePos;
                        guideBack.transform.localPosition = new Vector3(0, -110, 0);
                        guideRemark.text = "场景中出现[fff17e]闪烁亮点[-]时快速点击角色会向亮点处喷射绳索";

                    }
                    else if (type == NewbieGuide.GuideType.DoubleClick)
                    {
                        guideHand.transform.localPosition = new Vector3(280, 35, 0);
                        guideRemark.text = "[fff17e]点击屏幕任意位置[-],角色执行一段跳动作";
                    }
                    else if (type == NewbieGuide.GuideType.TripleClick)
                    {
                        guideHand.transform.localPosition = new Vector3(280, 35, 0);
                        guideRemark.text = "[fff17e]连续点击[-]屏幕任意位置,角色执行二段跳动作";
                    }
                    else if (type == NewbieGuide.GuideType.BattleSkillOk)
                    {
                        // This hint enables the attack button that OnShow disabled in map 2. The
                        // hand is mirrored by a 180-degree turn about y.
                        Attack.isEnabled = true;
                        guideHand.transform.Rotate(new Vector3(0, -180, 0));
                        XUtility.Helper.SetActiveSelf(guideHand, true);
                        guideHand.transform.localPosition = new Vector3(315, -205, 0);
                        guideRemark.text = "出现怪物时,点击[fff17e]攻击按钮[-]角色会自动攻击该动物";
                    }
                    else if (type == NewbieGuide.GuideType.Speed_up)
                    {
                        guideHand.transform.localPosition = new Vector3(-345, -140, 0);
                        guideBack.transform.localPosition = new Vector3(0, 150, 0);
                        // Map 2 shows the soul bar hint. In other maps the first Speed_up hint of
                        // a showing shows only jumpEffect, and later ones show the jet text.
                        if (UITool.Instance.SmallMapLevel == 2)
                        {
                            guideRemark.text = "跑酷过程中，通过杀死巨人或者收集场景内的魂值填满魂槽后，可以提升角色的生命和瓦斯值上限";
                            guideHand.transform.localPosition = new Vector3(-153, 160, 0);
                            guideBack.transform.localPosition = Vector3.zero;
                            XUtility.Helper.SetActive(corner, true);
                        }
                        else if (isOnce[2])
                        {
                            XUtility.Helper.SetActiveSelf(guideHand, false);
                            XUtility.Helper.SetActiveSelf(guideBack, false);
                            XUtility.Helper.SetActive(jumpEffect, true);
                            isOnce[2] = false;
                        }
                        else
                        {
                            guideRemark.text = "处于跳跃状态时,长按[fff17e]喷气按钮[-],角色会向前高速直线喷射";
                        }
                    }
                    else if (type == NewbieGuide.GuideType.RunDistance)
                    {
                        // This hint shows only the restarted touch effect, with the hand and the
                        // text backdrop hidden.
                        guideHand.transform.localPosition = new Vector3(-345, -105, 0);
                        XUtility.Helper.SetActive(guideTouchEffect, false);
                        XUtility.Helper.SetActive(guideTouchEffect, true);
                        XUtility.Helper.SetActiveSelf(guideHand, false);
                        XUtility.Helper.SetActiveSelf(guideBack, false);
                    }
                    break;
                case "AddRunNPC_G":
                    // Each new NPC restarts the warning's 2-second window from now.
                    showWarnTime = Time.time;
                    isShowWarning = true;
                    XUtility.Helper.SetActiveSelf(npcWarning.gameObject, true);
                    break;
                case "KillNPCAward_G":
                    // The reward text is timed in real time, and its tween restarts on the next
                    // frame through playSoul.
                    XUtility.Helper.SetActiveSelf(soulRemark.gameObject, true);
                    nowSoulTime = Time.realtimeSinceStartup;
                    scaleSoul.enabled = false;
                    StartCoroutine(playSoul());
                    isPlaySoul = true;
                    break;
                default:
                    break;
            }

        }
    }

    private void OnClick(GameObject go)
    {
        // A skill hint that has locked input blocks the rune and pause buttons. It does not block
        // the background, attack or skill buttons below.
        if (!isGuideOverSkill)
        {
            if (go == addCoin)
            {
                XApplication.GetInstance().SendNotification("CommandUseRunes", 5);
                XUtility.Helper.SetActive(wangcaiEffect, false);
                XUtility.Helper.SetActive(wangcaiEffect, true);
            }
            else if (go == addRange)
            {
                XApplication.GetInstance().SendNotification("CommandUseRunes", 3);
                XUtility.Helper.SetActive(tunshiEffect, false);
                XUtility.Helper.SetActive(tunshiEffect, true);
            }
            else if (go == suctionGold)
            {
                XApplication.GetInstance().SendNotification("CommandUseRunes", 4);
                XUtility.Helper.SetActive(ciliEffect, false);
                XUtility.Helper.SetActive(ciliEffect, true);
            }
            else if (go == invincible)
            {
                XApplication.GetInstance().SendNotification("CommandUseRunes", 1);
                XUtility.Helper.SetActive(wudiEffect, false);
                XUtility.Helper.SetActive(wudiEffect, true);
            }
            else if (go == addAttack)
            {
                XApplication.GetInstance().SendNotification("CommandUseRunes", 2);
                XUtility.Helper.SetActive(gongjiEffect, false);
                XUtility.Helper.SetActive(gongjiEffect, true);
            }
            else if (go == addSpeed)
            {
                XApplication.GetInstance().SendNotification("CommandUseRunes", 0);
                XUtility.Helper.SetActive(jiasuEffect, false);
                XUtility.Helper.SetActive(jiasuEffect, true);
            }
            else if (go == pauseGame)
            {
                XApplication.GetInstance().SendNotification("CommandGamePause", true);
                UIMask.Instance.ShowMask();
                UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo()
                {
                    By = "Fight",
                    Value = 1,
                });
            }
        }
        // The flag is set first so hideGuide closes the hint, even one raised by ShowSkill or
        // SwitchState that never set it.
        if (go == backGround)
        {
            isIntoGuide = true;
            hideGuide();
        }

        // The attack fires only when its cooldown fill has reached 0, and then its CD is reset.
        if (Attack != null && go == Attack.gameObject && attackFilled.fillAmount == 0)
        {
            XUtility.GlobalMessageRouter.Instance.Notify("UseSkillAtRun_G", null);
            attackSkillVO.ResetCD();
        }
        for (int i = 0; i < 3; i++)
        {
            // A click on a skill button is sent only while that slot's cooldown has ended.
            if (go == skillButton[i].gameObject)
            {
                if (isAllowClick[i])
                {
                    SendUseSkill(i);
                }
                // The loop stops at the matched button, even when that skill is still cooling
                // down.
                break;
            }
        }
        // Any click dismisses an open tutorial hint.
        hideGuide();
    }

    private void hideGuide()
    {
        // Resumes the game with CommandGamePause false and hides every hint part. It does nothing
        // unless isIntoGuide is set.
        if (isIntoGuide)
        {
            XApplication.GetInstance().SendNotification("CommandGamePause", false);
            XUtility.Helper.SetActiveSelf(guideHand, false);
            XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, false);
            XUtility.Helper.SetActiveSelf(backGround, false);
            XUtility.Helper.SetActive(corner, false);
            XUtility.Helper.SetActive(corner2, false);
            XUtility.Helper.SetActive(corner3, false);
            XUtility.Helper.SetActive(jumpEffect, false);
            isIntoGuide = false;
            // The tutorial marker goes away after a set number of dismissed hints per map: 3 in
            // map 0, 7 while running in map 1 (or at once when fighting there), and 6 in map 2.
            if (UITool.Instance.SmallMapLevel == 0)
            {
                guideDismissCount++;
                if (guideDismissCount >= 3)
                {
                    XUtility.Helper.SetActive(tutorialEffect.gameObject, false);
                }
            }
            else if (UITool.Instance.SmallMapLevel == 1)
            {
                if (heroState == HeroState.Parkour)
                {
                    guideDismissCount++;
                    if (guideDismissCount >= 7)
                    {
                        XUtility.Helper.SetActive(tutorialEffect.gameObject, false);
                    }
                }
                else if (heroState == HeroState.Fighting)
                {
                    XUtility.Helper.SetActive(tutorialEffect.gameObject, false);
                }
            }
            else if (UITool.Instance.SmallMapLevel == 2)
            {
                guideDismissCount++;
                if (guideDismissCount >= 6)
                {
                    XUtility.Helper.SetActive(tutorialEffect.gameObject, false);
                }
            }
        }
    }

    private void OnPress(GameObject go, bool state)
    {
        UISprite whiffSprite = null;
        UISprite thumbSprite = null;
        // Press events from other objects are ignored. Only the jet button is registered here.
        if (go == whiff.gameObject)
        {
            whiffSprite = whiff.GetComponentInChildren<UISprite>();
            thumbSprite = thumbPanel.GetComponentInChildren<UISprite>();
            // Holding the button dims it and the thumb panel to 0.1 and also dismisses any open
            // hint.
            if (state)
            {
                XUtility.XInput.speedupStart = true;
                XUtility.Helper.SetActive(whiffEffect, true);
                if (whiffSprite != null)
                {
                    whiffSprite.alpha = 0.1f;
                }
                if (thumbSprite != null)
                {
                    thumbSprite.alpha = 0.1f;
                }
                hideGuide();
            }
            else
            {
                // Release ends the speed-up, snaps the button back to x -402 and y -50, writes
                // float.MaxValue to TouchDeltaPosition and restores full alpha.
                XUtility.Helper.SetActive(guideTouchEffect, false);
                XUtility.XInput.speedupEnd = true;
                whiff.transform.localPosition = new Vector3(-402, -50, 0);
                XUtility.XInput.TouchDeltaPosition = float.MaxValue;
                XUtility.Helper.SetActive(whiffEffect, false);
                if (whiffSprite != null)
                {
                    whiffSprite.alpha = 1;
                }
                if (thumbSprite != null)
                {
                    thumbSprite.alpha = 1;
                }
            }
        }

    }


    //实现Whiff按钮拖拽
    private void OnDrag(GameObject go, Vector2 delta)
    {
        // Only whiffPos.y is ever set, so adding it moves the button vertically. Its x and z stay
        // at 0.
        whiffPos.y = delta.y;
        whiff.transform.localPosition = whiff.transform.localPosition + whiffPos;
        // The drag is limited to y between -157 and 57, and x is pinned to -402.
        if (whiff.transform.localPosition.y >= 57)
        {
            whiffPos.y = 57;
            whiff.transform.localPosition = new Vector3(-402, 57, 0);
        }
        else if (whiff.transform.localPosition.y <= -157)
        {
            whiffPos.y = -157;
            whiff.transform.localPosition = new Vector3(-402, -157, 0);
        }
        // The gas amount follows the vertical drag.
        XUtility.XInput.TouchDeltaPosition = delta.y;
    }

    private void ShowSkill(int[] skillIds)
    {
        // The first skill choice in this tutorial progress freezes time to explain the one-second
        // window. The skill click path is then locked until a skill is used in map 0.
        if (!isGuideOverSkill && sceneProxy.CurrentProgressMap2 == -1 && isOnce[0])
        {
            // Time.timeScale is set here directly rather than through CommandGamePause. Update's
            // skill window check is skipped while it stays at 0.
            Time.timeScale = 0f;
            XUtility.Helper.SetActiveSelf(guideHand, false);
            XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, true);
            XUtility.Helper.SetActiveSelf(backGround, true);
            guideRemark.text = "你有[fff17e]1秒钟[-]的技能选择时间,如果1秒钟内没有选择技能,角色将不会攻击";
            // Only the first hint since skillGuideCount was zeroed shows the hand and locks input
            // until a skill is used.
            if (skillGuideCount == 0)
            {
                XUtility.Helper.SetActiveSelf(guideHand, true);
                isGuideOverSkill = true;
                guideHand.transform.localPosition = new Vector3(480, 10, 0);
            }
            else
            {
                isGuideOverSkill = false;
            }
            skillGuideCount++;
            isOnce[0] = false;
        }
        Icon icon = null;
        string imagename = string.Empty;
        int slashIndex = -1;
        for (int i = 0; i < skillIds.Length; i++)
        {
            // Only slots whose ID was stored by the caller are filled.
            if (skillIds[i] == skillID[i])
            {
                // The icon row comes from the skill's Icon field, and the sprite name is the path
                // after its first slash.
                icon = DBFacade.Instance.IconDB.Get(DBFacade.Instance.SkillDB.Get(skillIds[i]).Icon);
                if (icon != null)
                {
                    imagename = icon.IconPath;
                    slashIndex = imagename.IndexOf("/");
                    imagename = imagename.Substring(slashIndex = slashIndex + 1);
                    skillButtonIcon[i].spriteName = imagename;
                    XUtility.Helper.SetActive(skillButton[i].gameObject, true);
                    XUtility.Helper.SetActive(skillmask[i].gameObject, true);
                    XUtility.Helper.SetActive(skillEffect[i], false);
                    XUtility.Helper.SetActive(skillEffect[i], true);
                    imagename = string.Empty;
                }
            }
        }
        // Starts the one-second real-time window that Update uses to close the panel.
        isSkillVisible = true;
        nowSkillTime = Time.realtimeSinceStartup;
    }
    private void SendUseSkill(int slot)
    {
        // Using a skill closes the choice panel at once, ending the window early.
        XUtility.Helper.SetActive(skillPanel.gameObject, false);
        // In maps 0 to 2, any hint still showing is hidden. Only map 0 also releases the input
        // lock.
        if (UITool.Instance.SmallMapLevel <= 2)
        {
            XUtility.Helper.SetActiveSelf(guideHand, false);
            XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, false);
            XUtility.Helper.SetActiveSelf(backGround, false);
        }
        if (UITool.Instance.SmallMapLevel == 0)
        {
            isGuideOverSkill = false;
        }
        // Each skill use adds a fifth of the bar, so five uses fill it. The dizziness event clears
        // the bar once it is full.
        skillCount.sliderValue += 0.2f;
        cursorInSkillCountPos.x = 144f * skillCount.sliderValue;
        cursorInSkillCount.transform.localPosition = cursorInSkillCountPos;
        XUtility.Helper.SetActive(cursorInSkillCount.gameObject, true);
        effectInSkillCount.transform.localPosition = cursorInSkillCountPos;
        XUtility.Helper.SetActive(effectInSkillCount, true);
        // The skill is sent through the PureMVC facade by the ID stored for that slot.
        Facade.Instance.SendNotification("CommandUseSkill", skillID[slot]);
    }

    private void SetCDTime(SkillVO[] skills)
    {
        // Without a skill proxy, no slot gets a cooldown and no click is allowed.
        if (skillProxy != null)
        {
            for (int i = 0; i < 3; i++)
            {
                // Only slots whose stored skill matches the proxy's current entry for that ID are
                // put on cooldown.
                if (skills[i] == skillProxy.Get(skillID[i]))
                {
                    isAllowCD[i] = true;
                    isAllowClick[i] = false;
                    // The starting fill uses SkillDB.CdTime. After this, Update recomputes it each
                    // frame from RemainCD and CD and re-enables the click at 0.
                    skillmask[i].fillAmount = skills[i].RemainCD / skills[i].SkillDB.CdTime;
                }
            }
        }
    }
    private void SetHpValue(int value)
    {
        // There are 18 HP pips, so hpValue needs at least 18 sprites. The third row is shown once
        // HP reaches 12 and is not hidden here.
        for (int i = 0; i < 18; i++)
        {
            // For example, a value of 5 fills pips 0 to 4 and leaves pips 5 to 17 empty.
            if (i < value)
            {
                hpValue[i].spriteName = "Icon_xue01";
            }
            else
            {
                hpValue[i].spriteName = "Icon_xue02";
            }
        }
        if (value >= 12)
        {
            XUtility.Helper.SetActiveSelf(thirdHP, true);
        }

        currentHpValue = value;
    }
    /// <summary>
    /// The value is displayed first and then decremented, borrowing a minute when the seconds reach
    /// 0. The timer stops itself at 0:00.
    /// </summary>
    private void CountDown()
    {
        // The labels show the value before it is decremented, so the first tick shows the full
        // time.
        if (minuteNum != null)
        {
            minuteNum.text = (min + string.Empty);
        }
        if (secondNum != null)
        {
            secondNum.text = (second + string.Empty);
        }
        // For example, min 1 and second 0 shows 1 and 0, then becomes 0 and 59. At 0 and 0 the
        // timer cancels itself.
        if (min > 0)
        {
            if (second <= 0)
            {
                second = 60;
                min -= 1;
            }
            second -= 1;
        }
        else if (min == 0)
        {
            if (second != 0)
            {
                second -= 1;
            }
            else
            {
                min = 0;
                second = 0;
                CancelInvoke("CountDown");
            }
        }
    }


    private void SwitchState()
    {
        // Returns early when the panel is hidden, so only the call from OnShow, after the base
        // OnShow, switches panels.
        if (!IsShowing)
        {
            return;
        }
        if (heroState == HeroState.Parkour)
        {
            XUtility.Helper.SetActiveSelf(fightingPanel.gameObject, false);
            XUtility.Helper.SetActiveSelf(parkourPanel.gameObject, true);
            // The distance panel is shown only while some distance remains.
            if (XApplication.GetInstance().CoreFacade.RemainDis <= 0)
            {
                XUtility.Helper.SetActiveSelf(distancePanel.gameObject, false);
            }
            else
            {
                XUtility.Helper.SetActiveSelf(distancePanel.gameObject, true);
            }
            // In map 1 the running phase opens with a paused gas hint, unless a skill hint has
            // locked input.
            if (!isGuideOverSkill && UITool.Instance.SmallMapLevel == 1)
            {
                XApplication.GetInstance().SendNotification("CommandGamePause", true);
                XUtility.Helper.SetActiveSelf(guideHand, true);
                XUtility.Helper.SetActive(corner2, true);
                XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, true);
                XUtility.Helper.SetActiveSelf(backGround, true);
                isIntoGuide = true;
                guideRemark.text = "这是角色的[fff17e]瓦斯气罐[-]，喷气需要消耗气罐中的瓦斯，瓦斯被消耗后会逐渐自动恢复。获得蓝魂可以提升瓦斯上限。";
                guideHand.transform.localPosition = new Vector3(-330, 175, 0);
            }
            // Level 201 hides the attack button during the running phase.
            if (UITool.Instance.SmallMapLevel == 201)
            {
                XUtility.Helper.SetActiveSelf(Attack.gameObject, false);
            }
        }
        else if (heroState == HeroState.Fighting)
        {
            // Zeroing this in map 0 lets the next skill choice show the hand and the input lock
            // again.
            if (UITool.Instance.SmallMapLevel == 0)
            {
                skillGuideCount = 0;
            }
            XUtility.Helper.SetActiveSelf(parkourPanel.gameObject, false);
            XUtility.Helper.SetActiveSelf(fightingPanel.gameObject, true);
            // Progress -1 shows the first fight hint without setting isIntoGuide. Progress 0 shows
            // a paused-style HP hint with corner3 and sets it. Any other progress hides the hint.
            if (!isGuideOverSkill && sceneProxy.CurrentProgressMap2 == -1)
            {
                XUtility.Helper.SetActiveSelf(guideHand, true);
                XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, true);
                XUtility.Helper.SetActiveSelf(backGround, true);
                guideRemark.text = "点击怪物身上的光圈,可以向巨人[fff17e]身上的光圈[-]处喷射绳索并飞向怪物";
                guideHand.transform.localPosition = new Vector3(388, 0, 0);
            }
            else if (!isGuideOverSkill && sceneProxy.CurrentProgressMap2 == 0)
            {
                XUtility.Helper.SetActiveSelf(guideHand, true);
                XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, true);
                XUtility.Helper.SetActiveSelf(backGround, true);
                XUtility.Helper.SetActive(corner3, true);
                isIntoGuide = true;
                guideRemark.text = "这是角色的[fff17e]生命值[-]，生命值为0时，角色会死亡。获得红魂可以提升生命上限。";
                guideHand.transform.localPosition = new Vector3(80, 160, 0);
            }
            else
            {
                XUtility.Helper.SetActiveSelf(guideHand, false);
                XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, false);
                XUtility.Helper.SetActiveSelf(backGround, false);
            }
        }
    }
  
    /// <summary>
    /// 更新或刷新Hp信息
    /// </summary>
    private void UpdateHpInfo(int value)
    {
        // Only gains of 1 to 3, or any loss, float a number over the player.
        if (value == 0 || value >= 4)
        {
            return;
        }
        // A positive change shows its plus text in addRedText, and hpInfo always shows the raw
        // value.
        isUpdateHp = true;
        if (XApplication.GetInstance().CoreFacade.Player != null)
        {
            XUtility.Helper.SetActiveSelf(hpInfo.gameObject, true);
            XUtility.Helper.SetActiveSelf(addRedText.gameObject, true);
            tempHpPos = UICamera.mainCamera.ScreenToWorldPoint(XApplication.GetInstance().CoreFacade.WorldToScreenPoint(XApplication.GetInstance().CoreFacade.Player.position));
            tempHpPos.y = tempHpPos.y + 0.5f;
            tempMaxHpPos.y = tempHpPos.y + 0.5f;
            hpInfo.text = string.Empty;
            addRedText.text = string.Empty;
            // For example, a value of 2 writes +2 and 2, and a value of -1 leaves the plus text
            // empty and writes -1.
            if (value > 0)
            {
                addRedText.text = ("+" + value);
            }
            hpInfo.text += (string.Empty + value);
        }
    }

    private void UpdateMpInfo(int value)
    {
        // Drops and zero changes show nothing.
        if (value <= 0)
        {
            return;
        }
        if (XApplication.GetInstance().CoreFacade.Player != null)
        {
            // While a gain text is still floating, a new gain only keeps it moving and does not
            // replace it.
            if (!addBlueText.gameObject.activeSelf)
            {
                XUtility.Helper.SetActiveSelf(addBlueText.gameObject, true);
                blueTextPos = UICamera.mainCamera.ScreenToWorldPoint(XApplication.GetInstance().CoreFacade.WorldToScreenPoint(XApplication.GetInstance().CoreFacade.Player.position));
                blueTextPos.y = blueTextPos.y + 0.5f;
                blueMaxTextPos.y = blueTextPos.y + 0.5f;
                addBlueText.text = ("+" + value);
            }
            // Keeps the blue text rising. It hides after 0.5 units, the same as the HP text.
            isUpdateBluePos = true;
        }
    }

    /// <summary>
    /// Each MP level widens the gas bar by 12. The low-gas overlay widens by 24.
    /// </summary>
    private void UpdateGas()
    {
        // For example, at MP level 3 the bar has been widened three times, so gasBarWidth is 130 +
        // 36 = 166.
        Vector3 gasBackScale = gasBack.transform.localScale;
        Vector3 gasForeScale = gasFore.transform.localScale;
        Vector3 gasLowScale = gasLow.transform.localScale;
        gasBackScale.x += 12f;
        gasForeScale.x += 12f;
        gasLowScale.x += 24f;
        gasBack.transform.localScale = gasBackScale;
        gasFore.transform.localScale = gasForeScale;
        gasLow.transform.localScale = gasLowScale;
        gasBarWidth += 12;
    }

    /// <summary>
    /// Declining any revive offer ends the run as PassLose, with results counted from the
    /// start-of-run baselines.
    /// </summary>
    private void IsRelive(bool yes)
    {
        // Accepting sends CommandPlayerRelive and keeps the panel open for the continued run.
        if (yes)
        {
            XApplication.GetInstance().SendNotification("CommandPlayerRelive");
        }
        else
        {
            Close();
            UITool.Instance.PassState = "PassLose";
            UIManager.Instance.ShowUI<PassLevel>(new PassLevel.PassInfo()
            {
                By = "SmallMap",
                GetRunDistance = (int)XApplication.GetInstance().CoreFacade.RunDis,
                GetCoin = playVO.Coin - coinNumWhenEnter,
                GetRedsoul = playVO.RedSoul - preRedSoul,
                GetBluesoul = playVO.BlueSoul - preBlueSoul,
                GetLevel = playerProxy.RecordVO[UITool.Instance.ByMode].CurrentLevel,
            });
        }
    }
    private void IsBuyRelive(bool yes)
    {
        // Accepting buys item 4 with crystals, quantity 1, and then sends the revive command.
        if (yes)
        {
            XApplication.GetInstance().SendNotification("CommandBuy", new ConsumeVO() { ID = 4, Money = MoneyType.Crystal, param = 1 });
            XApplication.GetInstance().SendNotification("CommandPlayerRelive");
        }
        else
        {
            Close();
            UITool.Instance.PassState = "PassLose";
            UIManager.Instance.ShowUI<PassLevel>(new PassLevel.PassInfo()
            {
                By = "SmallMap",
                GetRunDistance = (int)XApplication.GetInstance().CoreFacade.RunDis,
                GetCoin = playVO.Coin - coinNumWhenEnter,
                GetRedsoul = playVO.RedSoul - preRedSoul,
                GetBluesoul = playVO.BlueSoul - preBlueSoul,
                GetLevel = playerProxy.RecordVO[UITool.Instance.ByMode].CurrentLevel,
            });
        }
    }

    private void IsUseMsg(bool result)
    {
        if (result)
        {
            // Accepting sends CommandBuyByRMB with -2 and leaves the panel open. Declining ends
            // the run the same way as the other revive offers.
            XApplication.GetInstance().SendNotification("CommandBuyByRMB", -2);
        }
        else
        {
            Close();
            UITool.Instance.PassState = "PassLose";
            UIManager.Instance.ShowUI<PassLevel>(new PassLevel.PassInfo()
            {
                By = "SmallMap",
                GetRunDistance = (int)XApplication.GetInstance().CoreFacade.RunDis,
                GetCoin = playVO.Coin - coinNumWhenEnter,
                GetRedsoul = playVO.RedSoul - preRedSoul,
                GetBluesoul = playVO.BlueSoul - preBlueSoul,
                GetLevel = playerProxy.RecordVO[UITool.Instance.ByMode].CurrentLevel,
            });
        }
    }


    private void GlintRed()
    {
        // The overlay is forced on, then its alpha bounces between 1 and 0.1 at 3 units per
        // second, about 0.3 seconds each way.
        XUtility.Helper.SetActiveSelf(lifeLow.gameObject, true);
        if (isShowLife)
        {
            lifeLowAlpha -= Time.deltaTime * 3.0f;
            if (lifeLowAlpha <= 0.1f)
            {
                lifeLowAlpha = 0.1f;
                isShowLife = false;
            }
        }
        else
        {
            lifeLowAlpha += Time.deltaTime * 3.0f;
            if (lifeLowAlpha >= 1)
            {
                lifeLowAlpha = 1f;
                isShowLife = true;
            }
        }
        lifeLow.alpha = lifeLowAlpha;
    }

    private void GlintYellow()
    {
        // Same bounce as GlintRed, applied to the low-gas overlay.
        XUtility.Helper.SetActiveSelf(gasLow.gameObject, true);
        if (isShowGas)
        {
            gasLowAlpha -= Time.deltaTime * 3.0f;
            if (gasLowAlpha <= 0.1f)
            {
                gasLowAlpha = 0.1f;
                isShowGas = false;
            }
        }
        else
        {
            gasLowAlpha += Time.deltaTime * 3.0f;
            if (gasLowAlpha >= 1)
            {
                gasLowAlpha = 1f;
                isShowGas = true;
            }
        }
        gasLow.alpha = gasLowAlpha;
    }

    private int ToRandom()
    {
        // The integer Range excludes its upper bound, so this returns 0, 1 or 2, matching the
        // three variants in each band array.
        return UnityEngine.Random.Range(0, 3);
    }
    /// <summary>
    /// 更新背包情况
    /// </summary>
    private void UpdateBag()
    {
        // Rune button i maps to RuneDB entry i. A button is enabled only while the bag holds at
        // least one of that item.
        for (int i = 0; i < 6; i++)
        {
            // A missing bag entry and a zero count both dim the button, to alpha 0.2 for the child
            // and 0.1 for the icon.
            if (playVO.Bags.ContainsKey(DBFacade.Instance.RuneDB.Get(i).ItemId))
            {
                if (playVO.Bags[DBFacade.Instance.RuneDB.Get(i).ItemId].Count > 0)
                {
                    arrrayRuneChild[i].alpha = 1;
                    arrayRuneIcon[i].alpha = 1;
                    arrrayRune[i].isEnabled = true;
                }
                else
                {
                    arrrayRuneChild[i].alpha = 0.2f;
                    arrayRuneIcon[i].alpha = 0.1f;
                    arrrayRune[i].isEnabled = false;
                }
            }
            else
            {
                arrrayRuneChild[i].alpha = 0.2f;
                arrayRuneIcon[i].alpha = 0.1f;
                arrrayRune[i].isEnabled = false;
            }
        }
    }
    /// <summary>
    /// 判断方向
    /// </summary>
    private void SendDir()
    {
        // A swipe counts only once the touch has moved. Up and Down need the vertical movement to
        // exceed the horizontal; Left and Right need the reverse. A swipe in the wrong direction
        // sends no avoid command, but the gesture is still used up below.
        if (XUtility.XInput.DeltaPosition.x != 0 || XUtility.XInput.DeltaPosition.y != 0)
        {
            // In the first tutorial map, the dodge hint paused the game. The first swipe resumes
            // it and removes the hint.
            if (UITool.Instance.SmallMapLevel == 0 && backGround.activeSelf)
            {
                XApplication.GetInstance().SendNotification("CommandGamePause", false);
                XUtility.Helper.SetActiveSelf(guideRemark.transform.parent.gameObject, false);
                XUtility.Helper.SetActiveSelf(backGround, false);
            }
            if (arrowDirection == DirectionEnum.Up || arrowDirection == DirectionEnum.Down)
            {
                if (Math.Abs(XUtility.XInput.DeltaPosition.x) < Math.Abs(XUtility.XInput.DeltaPosition.y))
                {
                    // For example, with an Up arrow, a delta of (3, 12) is mostly vertical and
                    // upward, so it sends Up. A delta of (12, 3) sends nothing, but tracking still
                    // ends.
                    if (XUtility.XInput.DeltaPosition.y > 0 && arrowDirection == DirectionEnum.Up)
                    {
                        Facade.Instance.SendNotification("CommandPlayerAvoid", DirectionEnum.Up);
                    }
                    else if (XUtility.XInput.DeltaPosition.y < 0 && arrowDirection == DirectionEnum.Down)
                    {
                        Facade.Instance.SendNotification("CommandPlayerAvoid", DirectionEnum.Down);
                    }
                }
            }
            else if (arrowDirection == DirectionEnum.Left || arrowDirection == DirectionEnum.Right)
            {
                if (Math.Abs(XUtility.XInput.DeltaPosition.x) > Math.Abs(XUtility.XInput.DeltaPosition.y))
                {
                    if (XUtility.XInput.DeltaPosition.x > 0 && arrowDirection == DirectionEnum.Right)
                    {
                        Facade.Instance.SendNotification("CommandPlayerAvoid", DirectionEnum.Right);
                    }
                    else if (XUtility.XInput.DeltaPosition.x < 0 && arrowDirection == DirectionEnum.Left)
                    {
                        Facade.Instance.SendNotification("CommandPlayerAvoid", DirectionEnum.Left);
                    }
                }
            }
            // Clearing the flag ends touch tracking, so each prompt is judged on one swipe only.
            XUtility.XInput.UseTouchDelta = false;
        }
    }

    /// <summary>
    /// The kill-reward text rises at 20 units per second and hides after 1.5 seconds of real time.
    /// Its position is then reset for the next reward.
    /// </summary>
    void HideSoulText()
    {
        // Called only from Update's band branches, so the text moves only while the hero is inside
        // one of the four bands. The real-time limit still runs while time is frozen.
        if (isPlaySoul && Time.timeScale != 0)
        {
            tempSoulPos.y += Time.deltaTime * 20;
            soulRemark.transform.localPosition = tempSoulPos;
            if (Time.realtimeSinceStartup - nowSoulTime >= 1.5f)
            {
                XUtility.Helper.SetActiveSelf(soulRemark.gameObject, false);
                nowSoulTime = 0;
                isPlaySoul = false;
                tempSoulPos = new Vector3(30, 0, 0);
            }
        }
    }
}
