/*
 * Runs the account session with the game server and handles replies shared across features. The
 * constructor subscribes to responses and connection status. Once connected, it registers using
 * the device id as both account and password, and the register reply leads to a login whose
 * success stores PlayerId. Rank, sign-in and sign-info replies become notifications, with rank
 * data passing through RankProxy. Start adds Update to CustomerUpdate.
 */
using PureMVC.Patterns;
using UnityEngine;
using XUtility;

namespace XMVC
{
    public class ServerProxy : Proxy
    {
        /// <summary>
        /// Both fields use the device's unique identifier, so the account is tied to this device.
        /// </summary>
        private string account = SystemInfo.deviceUniqueIdentifier;
        private string password = SystemInfo.deviceUniqueIdentifier;

        /// <summary>
        /// Set only by a successful login, from TCPWraper.Uid. ServerCommand puts it into every
        /// purchase, and it stays null before login.
        /// </summary>
        public static string PlayerId { get; private set; }

        public ServerProxy(string name)
            : base(name)
        {
            XSocketClient.NetworkFacade.SubscribeResponse(HandleResponse);
            XSocketClient.NetworkFacade.SubscribeConnectStatus(ConnectStatus);
        }

        public void Start()
        {
            CustomerUpdate.Instance.AddUpdate(Update);
        }

        private void ConnectStatus(bool status)
        {
            if (status)
            {
                // Only a true status starts registration; a false status does nothing here.
                XSocketClient.NetworkFacade.Register(account, password);
            }
        }
        /// <summary>
        /// 只处理共有请求如登录　签到等　业务相关放到对应的proxy中
        /// </summary>
        private void HandleResponse(int returnCode, short code, XSocketClient.NetworkVOBase vo)
        {
            switch (code)
            {
                case XSocketClient.ProtoCode.CodeRegister:
                    XSocketClient.Register register = vo as XSocketClient.Register;
                    if (register == null)
                    {
                        return;
                    }
                    // An existing account is only logged as an error. Login is tried after every
                    // register reply, so a returning device still signs in.
                    if (register.ReturnCode == XSocketClient.ReturnCodes.CodeErr_Account_Exist)
                    {
                        GlobalLog.LogError("Err_MT_Register_Account_Exist");
                    }
                    XSocketClient.NetworkFacade.Login(account, password);
                    break;
                case XSocketClient.ProtoCode.CodeLogin:
                    XSocketClient.Login login = vo as XSocketClient.Login;
                    if (login == null)
                    {
                        return;
                    }
                    // A wrong account or password is only logged, and PlayerId stays unchanged.
                    if (login.ReturnCode == XSocketClient.ReturnCodes.CodeErr_Account_UnExist)
                    {
                        GlobalLog.LogError("Err_MT_Login_Account_Wrong");
                    }
                    else if (login.ReturnCode == XSocketClient.ReturnCodes.CodeErr_Account_Password)
                    {
                        GlobalLog.LogError("Err_MT_Login_Pass_Wrong");
                    }
                    else if (login.ReturnCode == XSocketClient.ReturnCodes.CodeReturnSucceed)
                    {
                        GlobalLog.Log("log ok" + login.ReturnCode);
                        PlayerId = "" + XSocketClient.TCPWraper.Uid;
                    }
                    break;
                case XSocketClient.ProtoCode.CodeUpdateScore:
                    XSocketClient.Score score = vo as XSocketClient.Score;
                    // Score and share replies are only logged.
                    if (score.ReturnCode == XSocketClient.ReturnCodes.CodeReturnSucceed)
                    {
                        GlobalLog.Log("CodeUpdateScore Succeed");
                    }
                    break;
                case XSocketClient.ProtoCode.CodeGetRank:
                    XSocketClient.Charts charts = vo as XSocketClient.Charts;
                    // Replies that fail or carry no entries are dropped, because UpdateRank needs
                    // at least one entry, the player's own.
                    if (charts.ReturnCode == XSocketClient.ReturnCodes.CodeReturnSucceed && charts.Rank != null && charts.Rank.Count > 0)
                    {
                        RankProxy proxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyRank) as RankProxy;
                        if (proxy != null)
                        {
                            RankVO rankVO = proxy.UpdateRank(charts);
                            XApplication.GetInstance().SendNotification(Events.EvnetGetRank, rankVO);
                        }
                    }
                    break;
                case XSocketClient.ProtoCode.CodeSignIn:
                    {
                        XSocketClient.SignIn signIn = vo as XSocketClient.SignIn;
                        // The reward is picked by the sign-in count minus one and granted only for
                        // counts from 1 to the table length; a count of 3 gives GiftDB[2].
                        if (signIn.ReturnCode == XSocketClient.ReturnCodes.CodeReturnSucceed && signIn.Count > 0 && signIn.Count <= SiginInfoVO.GiftDB.Length)
                        {
                            PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
                            if (playerInfoProxy != null)
                            {
                                playerInfoProxy.UpdateItem(SiginInfoVO.GiftDB[signIn.Count - 1].ID, SiginInfoVO.GiftDB[signIn.Count - 1].Count);
                            }
                        }
                        // The result notification goes out for every sign-in reply and carries
                        // whether it succeeded, even when no reward was granted.
                        XApplication.GetInstance().SendNotification(Events.EventSigninResult, signIn.ReturnCode == XSocketClient.ReturnCodes.CodeReturnSucceed);
                    }
                    
                    break;
                case XSocketClient.ProtoCode.CodeGetSignInfo:
                    {
                        XSocketClient.GetSigninInfo getSigninInfo = vo as XSocketClient.GetSigninInfo;
                        // Sign-in info is forwarded only when signing is allowed; otherwise no
                        // notification is sent.
                        if (getSigninInfo.IsCanSign)
                        {
                            SiginInfoVO siginInfoVO = new SiginInfoVO
                            {
                                Count = getSigninInfo.Count,
                                IsCanSigin = getSigninInfo.IsCanSign
                            };
                            XApplication.GetInstance().SendNotification(Events.EventGetSigin, siginInfoVO);
                        }
                    }
                    
                    break;
                case XSocketClient.ProtoCode.CodeShare:
                    {
                        XSocketClient.Share share = vo as XSocketClient.Share;
                        if (share.ReturnCode == XSocketClient.ReturnCodes.CodeReturnSucceed)
                        {
                            GlobalLog.Log("CodeShare Succeed");
                        }
                    }
                    
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs only after Start has added it to CustomerUpdate.
        /// </summary>
        void Update()
        {
            XSocketClient.NetworkFacade.Update();
        }
    }
}
