/*
 * Wires a game's PureMVC application to a separate game core. The class is a Facade subclass that
 * names its notifications and proxies, registers eight proxies, maps notification names to command
 * types, and hands the view one shared mediator. Nine game-core events arriving through
 * GlobalMessageRouter are re-sent unchanged as PureMVC notifications, and each of those names also
 * has a command registered, so core events end up running commands. Start stores the core
 * interface and then sends CommandStart.
 */
using PureMVC.Patterns;
using PureMVC.Interfaces;
using XUtility;

namespace XMVC
{
    public class XApplication : Facade
    {
        /// <summary>
        /// Notification names sent to listeners. Matching is done on the string value, and a value
        /// can differ from its identifier (EventGetRank holds "EvnetGetRank"), so code should use
        /// the constant rather than retyping the text.
        /// </summary>
        public const string EventPlayerBagChange = "EventPlayerBagChange";
        public const string EventPlayerInfoChange = "EventPlayerInfoChange";
        public const string EventPlayerMoneyChange = "EventPlayerMoneyChange";
        public const string EventPlayerMPChange = "EventPlayerMPChange";
        public const string EventPlayerMPBuff = "EventPlayerMPBuff";
        public const string EventUseSkill = "EventUseSkill";
        public const string EvnetUpgradeSkill = "EvnetUpgradeSkill";
        public const string EventBuyPlayerResult = "EventBuyPlayerResult";
        public const string EventChangePlayerResult = "EventChangePlayerResult";
        public const string EventBuyPetResult = "EventBuyPetResult";
        public const string EventChangePetResult = "EventChangePetResult";
        public const string EventPlayerChangeMode = "EventPlayerChangeMode";
        public const string EventPlayerChangePet = "EventPlayerChangePet";
        public const string EventGetRank = "EvnetGetRank";
        public const string EventSigninResult = "EventSigninResult";
        public const string EventGetSigin = "EventGetSigin";
        public const string EventCommandResult = "EventCommandResult";
        public const string EventNPCHPChange = "EventNPCHPChange";
        public const string EventReward = "EventReward";
        public const string EventAddSymbol = "EventAddSymbol";
        public const string EventUnlockRole = "EventUnlockRole";
        public const string EventBuyByRMBResult = "EventBuyByRMBResult";
        public const string EventNPCDizzinessStateChg = "EventNPCDizzinessStateChg";
        public const string EventEnterHiddenScene = "EventEnterHiddenScene";

        /// <summary>
        /// Names that the UI or game sends to trigger commands. InitializeController maps each of
        /// them to a command type, except where the mapping below leaves one out.
        /// </summary>
        public const string CommandStart = "CommandStart";
        public const string CommandUseSkill = "CommandUseSkill";
        public const string CommandUseRunes = "CommandUseRunes";
        public const string CommandPlayerRelive = "CommandPlayerRelive";
        public const string CommandBuy = "CommandBuy";
        public const string CommandBuyPlayer = "CommandBuyPlayer";
        public const string CommandBuyByRMB = "CommandBuyByRMB";
        public const string CommandUpgradeSkill = "CommandUpgradeSkill";
        public const string CommandUpgradePassiveSkill = "CommandUpgradePassiveSkill";
        public const string CommandMakeWeapon = "CommandMakeWeapon";
        public const string CommandUpgradWeapon = "CommandUpgradWeapon";
        public const string CommandEquipWeapon = "CommandEquipWeapon";
        public const string CommandUpgradeRunes = "CommandUpgradeRunes";
        public const string CommandGamePause = "CommandGamePause";
        public const string CommandGameMusicSetting = "CommandGameMusic";
        public const string CommandChangePlayer = "CommandChangePlayer";
        public const string CommandChangePet = "CommandChangePet";
        public const string CommandBuyPet = "CommandBuyPet";
        public const string CommandGetRewardBigMap = "CommandGetRewardBigMap";
        public const string CommandSignin = "CommandSignin";
        public const string CommandGetRank = "CommandGetRank";
        public const string CommandGetSignin = "CommandGetSignin";
        public const string CommandConnectServer = "CommandConnectServer";
        public const string CommandDisConnectServer = "CommandDisConnectServer";
        public const string CommandChooseLevel = "CommandChooseLevel";
        public const string CommandPlayerAvoid = "CommandPlayerAvoid";

        public const string CommandSettingMusic = "CommandSettingMusic";
        public const string CommandSettingSound = "CommandSettingSound";
        public const string CommandSettingVolume = "CommandSettingVolume";
        public const string CommandSettingLeftHand = "CommandSettingLeftHand";


        /// <summary>
        /// Set only by Start, so it stays null until Start runs.
        /// </summary>
        public IGameCoreFacade CoreFacade { get; private set; }

        /// <summary>
        /// These proxy names are the keys InitializeModel passes to each proxy's constructor. Other
        /// code looks proxies up by the same strings. They are static fields, not const.
        /// </summary>
        public static string ProxyPlayerInfo = "ProxyPlayerInfo";

        public static string ProxyPlayerSkills = "ProxyPlayerSkills";

        public static string ProxyNPC = "ProxyNPC";

        public static string ProxyRunes = "ProxyRunes";

        public static string ProxyScene = "ProxyScene";

        public static string ProxyRank = "ProxyRank";

        public static string ProxyServer = "ProxyServer";

        public static string ProxySetting = "ProxySetting";

        /// <summary>
        /// Lazily creates the shared instance as an XApplication. It hides the base GetInstance
        /// with new, and the as cast returns null if m_instance already holds a plain Facade. So
        /// this must be the first call that creates the instance.
        /// </summary>
        public static new XApplication GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new XApplication();
            }
            return m_instance as XApplication;
        }

        /// <summary>
        /// CoreFacade is assigned before CommandStart is sent. That way StartCommand, or anything
        /// it triggers, can already read the core when the notification runs.
        /// </summary>
        public void Start(IGameCoreFacade core)
        {
            CoreFacade = core;
            SendNotification(CommandStart);
        }

        /// <summary>
        /// Does not register with the PureMVC view. It adds the mediator to the shared XMediator
        /// under one event name. XMediator itself is the single mediator InitializeView registers
        /// with the view.
        /// </summary>
        public void RegisterMediator(IXMediator mediator,string eventName)
        {
            XMediator.Instance.Register(mediator, eventName);
        }

        /// <summary>
        /// Calls the base initialization first, then subscribes to the global router. Each
        /// subscription uses the same forwarding handler, so a core event becomes a notification
        /// with the same key and payload.
        /// </summary>
        protected override void InitializeFacade()
        {
            base.InitializeFacade();

            GlobalMessageRouter.Instance.Subscribe(EventDefine.Player_Hp_Change_G, HandleEvnetGameCore);
            GlobalMessageRouter.Instance.Subscribe(EventDefine.Player_Coin_Change_G, HandleEvnetGameCore);
            GlobalMessageRouter.Instance.Subscribe(EventDefine.PlayerHitRedSoul_G, HandleEvnetGameCore);
            GlobalMessageRouter.Instance.Subscribe(EventDefine.PlayerHitBlueSoul_G, HandleEvnetGameCore);
            GlobalMessageRouter.Instance.Subscribe(EventDefine.EnterBattleScene_G, HandleEvnetGameCore);
            GlobalMessageRouter.Instance.Subscribe(EventDefine.UseSymbol_G, HandleEvnetGameCore);
            GlobalMessageRouter.Instance.Subscribe(EventDefine.Quit_Scene_G, HandleEvnetGameCore);
            GlobalMessageRouter.Instance.Subscribe(EventDefine.AddNPC_G, HandleEvnetGameCore);
            GlobalMessageRouter.Instance.Subscribe(EventDefine.KillNPCAward_G, HandleEvnetGameCore);
        }

        /// <summary>
        /// Each proxy is built with its name constant, and that name is the key it is registered
        /// under. Registering a second proxy with an existing name would reuse that key.
        /// </summary>
        protected override void InitializeModel()
        {
            base.InitializeModel();
            m_model.RegisterProxy(new PlayerInfoProxy(ProxyPlayerInfo));
            m_model.RegisterProxy(new SkillProxy(ProxyPlayerSkills));
            m_model.RegisterProxy(new NPCProxy(ProxyNPC));
            m_model.RegisterProxy(new RunesProxy(ProxyRunes));
            m_model.RegisterProxy(new SceneProxy(ProxyScene));
            m_model.RegisterProxy(new RankProxy(ProxyRank));
            m_model.RegisterProxy(new ServerProxy(ProxyServer));
            m_model.RegisterProxy(new SettingProxy(ProxySetting));
        }

        /// <summary>
        /// Several notification names share one command type. For example, the four player HP, coin
        /// and soul events plus CommandPlayerRelive all map to PlayerInfoCommand. The controller
        /// records the type against each name separately, so one notification runs that command
        /// once.
        /// </summary>
        protected override void InitializeController()
        {
            base.InitializeController();
            m_controller.RegisterCommand(CommandStart, typeof(StartCommand));
            m_controller.RegisterCommand(EventDefine.Player_Hp_Change_G, typeof(PlayerInfoCommand));
            m_controller.RegisterCommand(EventDefine.Player_Coin_Change_G, typeof(PlayerInfoCommand));
            m_controller.RegisterCommand(EventDefine.PlayerHitRedSoul_G, typeof(PlayerInfoCommand));
            m_controller.RegisterCommand(EventDefine.PlayerHitBlueSoul_G, typeof(PlayerInfoCommand));
            m_controller.RegisterCommand(CommandPlayerRelive, typeof(PlayerInfoCommand));

            // BattleCommand serves the UseSymbol_G core event as well as the skill, rune and avoid
            // requests coming from the UI.
            m_controller.RegisterCommand(EventDefine.UseSymbol_G, typeof(BattleCommand));
            m_controller.RegisterCommand(CommandUseSkill, typeof(BattleCommand));
            m_controller.RegisterCommand(CommandUseRunes, typeof(BattleCommand));
            m_controller.RegisterCommand(CommandPlayerAvoid, typeof(BattleCommand));

            // Shop, upgrade, equipment, character and pet requests, plus the big-map reward, all
            // go to UICommand.
            m_controller.RegisterCommand(CommandBuy, typeof(UICommand));
            m_controller.RegisterCommand(CommandMakeWeapon, typeof(UICommand));
            m_controller.RegisterCommand(CommandUpgradePassiveSkill, typeof(UICommand));
            m_controller.RegisterCommand(CommandUpgradeRunes, typeof(UICommand));
            m_controller.RegisterCommand(CommandUpgradeSkill, typeof(UICommand));
            m_controller.RegisterCommand(CommandUpgradWeapon, typeof(UICommand));
            m_controller.RegisterCommand(CommandBuyPlayer, typeof(UICommand));
            m_controller.RegisterCommand(CommandChangePlayer, typeof(UICommand));
            m_controller.RegisterCommand(CommandBuyPet, typeof(UICommand));
            m_controller.RegisterCommand(CommandChangePet, typeof(UICommand));
            m_controller.RegisterCommand(CommandGetRewardBigMap, typeof(UICommand));
            m_controller.RegisterCommand(CommandEquipWeapon, typeof(UICommand));

            // Sign-in, rank, connect, disconnect and real-money purchase requests all go to
            // ServerCommand.
            m_controller.RegisterCommand(CommandSignin, typeof(ServerCommand));
            m_controller.RegisterCommand(CommandGetRank, typeof(ServerCommand));
            m_controller.RegisterCommand(CommandGetSignin, typeof(ServerCommand));
            m_controller.RegisterCommand(CommandConnectServer, typeof(ServerCommand));
            m_controller.RegisterCommand(CommandDisConnectServer, typeof(ServerCommand));
            m_controller.RegisterCommand(CommandBuyByRMB, typeof(ServerCommand));


            // Scene lifecycle core events (quit, enter battle, add NPC, NPC kill reward) share
            // SceneCommand with the pause and level-choice requests.
            m_controller.RegisterCommand(EventDefine.Quit_Scene_G, typeof(SceneCommand));
            m_controller.RegisterCommand(EventDefine.EnterBattleScene_G, typeof(SceneCommand));
            m_controller.RegisterCommand(EventDefine.AddNPC_G, typeof(SceneCommand));
            m_controller.RegisterCommand(CommandGamePause, typeof(SceneCommand));
            m_controller.RegisterCommand(CommandChooseLevel, typeof(SceneCommand));
            m_controller.RegisterCommand(EventDefine.KillNPCAward_G, typeof(SceneCommand));

            // The four setting requests map to SettingCommand. CommandGameMusicSetting has no
            // mapping here.
            m_controller.RegisterCommand(CommandSettingMusic, typeof(SettingCommand));
            m_controller.RegisterCommand(CommandSettingSound, typeof(SettingCommand));
            m_controller.RegisterCommand(CommandSettingVolume, typeof(SettingCommand));
            m_controller.RegisterCommand(CommandSettingLeftHand, typeof(SettingCommand));
        }

        /// <summary>
        /// The base view is set up first, and only then is the shared XMediator registered. It is
        /// the only mediator added here.
        /// </summary>
        protected override void InitializeView()
        {
            base.InitializeView();
            m_view.RegisterMediator(XMediator.Instance);

            
        }

        /// <summary>
        /// Forwards the router's key and payload as the notification name and body, with no type.
        /// The name is unchanged, so the key must match a name registered in InitializeController
        /// for a command to run.
        /// </summary>
        private void HandleEvnetGameCore(string key, object param)
        {
            SendNotification(key, param);
        }

    }
}
