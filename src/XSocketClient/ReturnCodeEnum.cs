namespace XSocketClient
{

    /// <summary>
    /// 返回码定义
    /// </summary>
    public enum ReturnCodeEnum
    {
        /// <summary>
        /// 成功
        /// </summary>
        Succeed = 0, //成功

        /// <summary>
        /// Error codes are not contiguous; 94 has no member here.
        /// </summary>
        Err_MT_Register_Account_Exist = 93, //账号已经存在
        Err_MT_Login_Pass_Wrong = 95,      //登录密码错误
        Err_MT_Login_Account_Wrong = 96,  //账号错误
        Err_MT_Signin_Today_Already = 97, //用户今日已经签到
    }
}
