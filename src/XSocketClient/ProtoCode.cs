namespace XSocketClient
{
    /// <summary>
    /// Message codes of the server protocol.
    /// </summary>
    public class ProtoCode
    {
        public const short CodeRegister = GlobalConstantNet.CodeRegister;
        public const short CodeLogin = GlobalConstantNet.Codelogin;
        public const short CodeUpdateScore = GlobalConstantNet.CodeUpdateScore;
        public const short CodeGetRank = GlobalConstantNet.CodeGetRank;
        public const short CodeSignIn = GlobalConstantNet.CodeSignIn;
        public const short CodeGetSignInfo = GlobalConstantNet.CodeGetSignInInfo;
        public const short CodeShare = GlobalConstantNet.CodeShare;
    }

    /// <summary>
    /// The same message codes as an enum (NetTest switches on it).
    /// </summary>
    public enum Code
    {
        CodeRegister = ProtoCode.CodeRegister,
        CodeLogin = ProtoCode.CodeLogin,
        CodeUpdateScore = ProtoCode.CodeUpdateScore,
        CodeGetRank = ProtoCode.CodeGetRank,
        CodeSignIn = ProtoCode.CodeSignIn,
        CodeGetSigninInfo = ProtoCode.CodeGetSignInfo,
        CodeShare = ProtoCode.CodeShare,
    }
}
