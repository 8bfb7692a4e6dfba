using XUtility;

namespace XSocketClient
{
    public interface INet
    {
        /// <summary>
        /// 是否连接成功
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// 连接服务端
        /// </summary>
        /// <param name="ip">服务端ip</param>
        /// <param name="port">服务端口</param>
        /// <returns></returns>
        bool Connect(string ip,int port);

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns></returns>
        bool Disconnect();

        /// <summary>
        /// 发送请求数据
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        bool SendRequest(int code, IDataWraper data);

        /// <summary>
        ///   处理服务器端事件消息
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        void HandleEvent(short code, byte[] data);

        /// <summary>
        /// 处理应答消息
        /// </summary>
        /// <param name="returnCode"></param>
        /// <param name="code"></param>
        /// <param name="data"></param>
        void HandleResponse(int returnCode, short code,byte[] data);

        /// <summary>
        /// TCPWraper runs every registered callback from inside this call, on the caller's thread,
        /// not on socket threads.
        /// </summary>
        void Update();

        /// <summary>
        /// Callbacks are registered per code. The overload without a code sets the single fallback,
        /// which is used only for codes that have no per-code callback.
        /// </summary>
        void RegisterResponse(CustomerAction<int, short, NetworkVOBase> action,short code);
        void RegisterResponse(CustomerAction<int, short, NetworkVOBase> action);

        void RegisterConnectStatus(CustomerAction<bool> action);
    }
}
