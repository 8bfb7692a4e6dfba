/*
 * Being const, each value is copied into the code that uses it when that code is compiled, so a
 * changed XApplication constant takes effect only in code rebuilt against it.
 */
namespace XMVC
{
    /// <summary>
    /// Notification names as the commands and proxies spell them; each equals XApplication's
    /// constant or the game core's message key (XUtility.EventDefine).
    /// </summary>
    public static class Events
    {
        public const string CommandBuyByRMB = XApplication.CommandBuyByRMB;
        public const string CommandChooseLevel = XApplication.CommandChooseLevel;
        public const string CommandConnectServer = XApplication.CommandConnectServer;
        public const string CommandDisConnectServer = XApplication.CommandDisConnectServer;
        public const string CommandGamePause = XApplication.CommandGamePause;
        public const string CommandGetRank = XApplication.CommandGetRank;
        public const string CommandGetSignin = XApplication.CommandGetSignin;
        public const string CommandSignin = XApplication.CommandSignin;
        public const string EventBuyByRMBResult = XApplication.EventBuyByRMBResult;
        public const string EventGetSigin = XApplication.EventGetSigin;
        public const string EventSigninResult = XApplication.EventSigninResult;
        /// <summary>
        /// The only name here spelled unlike its XApplication source field.
        /// </summary>
        public const string EvnetGetRank = XApplication.EventGetRank;

        /// <summary>
        /// Literal strings with no compile-time link to the core's keys: a change on either side
        /// still compiles, but the message no longer matches.
        /// </summary>
        public const string AddNPC_G = "AddNPC_G";
        public const string EnterBattleScene_G = "EnterBattleScene_G";
        public const string KillNPCAward_G = "KillNPCAward_G";
        public const string Quit_Scene_G = "Quit_Scene_G";
    }
}
