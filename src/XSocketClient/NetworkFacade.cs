/*
 * Offers static calls for the game's requests over a single TCPWraper created by the static
 * constructor. Each request method checks the connection and its arguments, sends the message
 * object through TCPWraper.SendRequest, and then registers the optional callback under that
 * message's code. It returns true once the request has been handed over, not when a reply arrives.
 * Replies are delivered only when Update is called, which drains what the receive side buffered
 * and runs the callbacks on the calling thread. Contect must succeed before any request is
 * accepted.
 */
using XUtility;

namespace XSocketClient
{
    /// <summary>
    /// 网络通信外观类
    /// </summary>
    public class NetworkFacade
    {
        private static NetworkFacade instance;

        /// <summary>
        /// 实例
        /// </summary>
        public static NetworkFacade Instance
        {
            get { return instance;}
        }

        /// <summary>
        /// 是否连接
        /// </summary>
        public static bool Connected
        {
            // TCPWraper.Connected tests its own flag first, so this returns false before any
            // Contect without touching the socket.
            get { return instance.tcp.Connected; }
        }

        private TCPWraper tcp;

        /// <summary>
        /// 构造函数
        /// </summary>
        protected NetworkFacade()
        {
            tcp=new TCPWraper();
        }

        static NetworkFacade()
        {
            // Created when the type is initialized, so every static member works on the same
            // connection.
            instance = new NetworkFacade();
        }

        /// <summary>
        /// 连接
        /// </summary>
        /// <param name="ip">ip地址</param>
        /// <param name="port">端口</param>
        public static bool Contect(string ip, int port)
        {
            // Blocks the caller until the connection completes or TCPWraper's 2000 ms wait runs
            // out. An ip that IPAddress.Parse cannot read throws here.
            return instance.tcp.Connect(ip, port);
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public static void DisConnect()
        {
            // Skips Disconnect when not connected, so the connection-status callback does not fire
            // for an idle client.
            if (Connected)
            {
                instance.tcp.Disconnect();
            }
        }

        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="msg">消息</param>
        public static bool Sent(string msg)
        {
            return true;
        }


        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="name">账号</param>
        /// <param name="callback">结果回调</param>
        public static bool Register(string name,string pwd,CustomerAction<int,short,NetworkVOBase> callback = null)
        {
            if (!Connected)
            {
                return false;
            }
            
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(pwd))
            {
                return false;
            }
            // The send result is ignored, so true means only that the request passed these checks
            // and was handed to TCPWraper.
            instance.tcp.SendRequest(1,new Register(name,pwd));
            // Callbacks are kept per code and not removed here. An equal callback is stored once,
            // but each distinct callback passed in a later call is added too and receives every
            // following reply with this code.
            instance.tcp.RegisterResponse(callback, GlobalConstantNet.CodeRegister );

            return true;
        }

        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="name">账号</param>
        /// <param name="pwd">密码</param>
        /// <param name="callback">结果回调</param>
        /// <returns></returns>
        public static bool Login(string name, string pwd,CustomerAction<int, short, NetworkVOBase> callback = null)
        {
            if (!Connected)
            {
                return false ;
            }
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(pwd))
            {
                return false;
            }
            instance.tcp.SendRequest(1, new Login(name, pwd));
            instance.tcp.RegisterResponse(callback, GlobalConstantNet.Codelogin);
            return true;
        }

        /// <summary>
        /// 成绩更新
        /// </summary>
        /// <param name="scoreType">成绩类型</param>
        /// <param name="scoreNum">成绩值</param>
        /// <param name="callback">结果处理回调</param>
        public static bool UpdateScore(short scoreType, int scoreNum, CustomerAction<int, short, NetworkVOBase> callback = null)
        {
            // Both the score value and the score type must be positive; zero or a negative value
            // fails before anything is sent.
            if (!Connected||scoreNum<=0||scoreType<=0)
            {
                return false ;
            }
            instance.tcp.SendRequest(1, new Score() {ScoreType = scoreType, Num = scoreNum});
            instance.tcp.RegisterResponse(callback, GlobalConstantNet.CodeUpdateScore);
            return true;
        }


        /// <summary>
        /// 获取排行榜
        /// </summary>
        /// <param name="scoreType">成绩类型</param>
        /// <param name="callback">结果回调</param>
        /// <returns></returns>
        public static bool GetRank(short scoreType,CustomerAction<int, short, NetworkVOBase> callback = null)
        {
            if (!Connected||scoreType<=0)
            {
                return false;
            }
            instance.tcp.SendRequest(1, new Charts() { ScoreType = scoreType });
            instance.tcp.RegisterResponse(callback, GlobalConstantNet.CodeGetRank);
            return true;
        }

        /// <summary>
        /// 签到
        /// </summary>
        /// <param name="callback">签到回调</param>
        /// <returns>登陆后，才能签到</returns>
        public static bool SignIn(CustomerAction<int, short, NetworkVOBase> callback = null)
        {
            // Only the connection is checked; the request carries TCPWraper.Uid, which a login or
            // register reply sets.
            if (!Connected )
            {
                return false;
            }
            instance.tcp.SendRequest(1, new SignIn());
            instance.tcp.RegisterResponse(callback, GlobalConstantNet.CodeSignIn);
            return true;
        }

        /// <summary>
        /// 获取签到可抽次数
        /// </summary>
        /// <param name="callback">回调</param>
        /// <returns></returns>
        public static bool GetSignInfo(CustomerAction<int, short, NetworkVOBase> callback = null)
        {
            if (!Connected)
            {
                return false;
            }
            instance.tcp.SendRequest(1, new GetSigninInfo());
            instance.tcp.RegisterResponse(callback, GlobalConstantNet.CodeGetSignInInfo);
            return true;
        }


        /// <summary>
        /// 分享
        /// </summary>
        /// <param name="shareType">分享的平台</param>
        /// <param name="callback">回调</param>
        /// <returns></returns>
        public static bool Share(int shareType,CustomerAction<int, short, NetworkVOBase> callback = null)
        {
            if (!Connected )
            {
                return false;
            }
            // shareType is sent as a 4-byte int, while score types are sent as 2-byte shorts.
            instance.tcp.SendRequest(1, new Share() { ShareType = shareType});
            instance.tcp.RegisterResponse(callback, GlobalConstantNet.CodeShare);
            return true;
        }

        /// <summary>
        /// 订阅所有响应
        /// </summary>
        /// <param name="callback"></param>
        public static void SubscribeResponse(CustomerAction<int, short, NetworkVOBase> callback)
        {
            // A null callback leaves the current default in place. Otherwise it replaces the
            // default, which sees only replies whose code has no per-code callback.
            if (callback==null)
            {
                 return;   
            }
            instance.tcp.RegisterResponse(callback);
        }

        public static void SubscribeConnectStatus(CustomerAction<bool> status)
        {
            if (status==null)
            {
                 return;   
            }
            // Replaces any earlier status callback. It receives true on each successful connect
            // and false on a timeout or a disconnect.
            instance.tcp.RegisterConnectStatus(status);
        }

        public static void Update()
        {
            // Must be called repeatedly, since received replies wait in TCPWraper until this runs.
            instance.tcp.Update();
        }
    }
}
