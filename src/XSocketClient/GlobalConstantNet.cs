/*
 * Holds the shared buffer size, the message codes that messages put in MsgID and that TCPWraper
 * switches on, and the MsgType values.
 */
namespace XSocketClient
{
    /// <summary>
    /// 网络常量
    /// </summary>
    public class GlobalConstantNet  {
        /// <summary>
        /// Sets the size of every CustomerArray and of the socket receive buffer.
        /// </summary>
        public const int BufferMaxSize = 2048;

        public const short Codelogin = 160;
        public const short CodeUpdateScore = 161;
        public const short CodeGetRank = 162;
        public const short CodeRegister = 163;
        public const short CodeSignIn = 164;
        public const short CodeShare = 165;
        public const short  CodeGetSignInInfo = 166;

        /// <summary>
        /// TCPWraper.Update compares a body's MsgType with these: 1 goes to HandleResponse and 2 to
        /// HandleEvent.
        /// </summary>
        public const short MsgRequest = 0;
        public const short MsgResponse = 1;
        public const short MsgEvnet = 2;
    }

    /// <summary>
    /// 消息类型
    /// </summary>
    public class NetDataType
    {
        public const byte BYTE = 0;
        public const byte BOOL = 0x10;
        public const byte INT32 = 0x20;
        public const byte INT64 = 0x30;
        public const byte STRING     = 0x40 ;
    }
}
