namespace XSocketClient
{
    /// <summary>
    /// 网络通信类接口
    /// </summary>
    public interface INet
    {
        /// <summary>
        /// 是否连接成功
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// 链接
        /// </summary>
        /// <param name="ip">IP</param>
        /// <param name="port">端口</param>
        bool Connect(string ip, int port);

        /// <summary>
        /// 断开连接
        /// </summary>
        bool Disconnect();

        /// <summary>
        /// 发送请求消息
        /// </summary>
        /// <param name="code">消息码</param>
        /// <param name="data">数据</param>
        bool SendRequest(int code, IDataWraper data);

        /// <summary>
        /// 事件响应
        /// </summary>
        /// <param name="code">消息码</param>
        /// <param name="data">消息数据</param>
        void HandleEvent(short code, byte[] data);

        /// <summary>
        /// 消息响应
        /// </summary>
        /// <param name="returnCode">返回码</param>
        /// <param name="code">消息码</param>
        /// <param name="data">数据</param>
        void HandleResponse(int returnCode, short code, byte[] data);

        /// <summary>
        /// 附加更新
        /// </summary>
        void Update();
    }

}
