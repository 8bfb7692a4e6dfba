namespace XSocketClient
{
    /// <summary>
    /// Return codes of the server replies, as short constants (see ReturnCodeEnum).
    /// </summary>
    public class ReturnCodes
    {
        public const short CodeReturnSucceed = (short)ReturnCodeEnum.Succeed;
        public const short CodeErr_Account_Exist = (short)ReturnCodeEnum.Err_MT_Register_Account_Exist;
        public const short CodeErr_Account_Password = (short)ReturnCodeEnum.Err_MT_Login_Pass_Wrong;
        public const short CodeErr_Account_UnExist = (short)ReturnCodeEnum.Err_MT_Login_Account_Wrong;
    }
}
