/*
 * A manual test screen for the network layer. Start logs a 64-bit byte-order round trip, and
 * Update pumps NetworkFacade every frame. OnGUI buttons send requests, each passing HandleResponse
 * as its callback. HandleResponse picks the value-object type from the response code, logs the
 * outcome and appends a line to msg, which OnGUI shows in a text area.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using XSocketClient;
using XUtility;

public class NetTest : MonoBehaviour {


    /// <summary>
    /// Text shown in the GUI text area. It only grows, because nothing in this class clears it.
    /// </summary>
    private string msg = string.Empty;

	// Use this for initialization
	void Start () {

        // The constructor argument sets capacity, not size, so Count logs 0.
        List<int> list = new List<int>(100);
        Debug.Log(list.Count);
        byte[] bytes = BitConverter.GetBytes((ulong)4611686018427387903);
        byte[] reversed = new byte[8];
        // Reverses the BitConverter bytes into reversed, so on a little-endian machine it holds them
        // big-endian before being read back through BitConvert.
        for(int i = 0 ; i < bytes.Length;++i){
            reversed[7-i] = bytes[i];
        }
        int offset = 0;
        // The log below prints this result beside the literal it came from, so the two can be
        // compared to check how BitConvert reads the big-endian layout.
        ulong result = BitConvert.GetUInt64(reversed, ref offset);

        Debug.Log("dd"+result+"dd"+(ulong)4611686018427387903+"sssdf"+(ulong)0x0100000000000000);

      

	}
	
	// Update is called once per frame
	void Update () {
        NetworkFacade.Update();
	}


    /// <summary>
    /// The short code is cast to Code to choose which value-object type vo is cast to with as. A
    /// mismatched type would make that cast give null.
    /// </summary>
    private void HandleResponse(int returnCode, short code, NetworkVOBase vo)
    {
        switch ((Code)code)
        {
            case Code.CodeRegister:
                Register register = vo as Register;
                // Only the register and login branches check for null, returning without touching
                // msg.
                if (register == null)
                    return;
                // An existing account is only logged as an error, and any other return code counts
                // as registered.
                if (register.ReturnCode == ReturnCodes.CodeErr_Account_Exist)
                    GlobalLog.LogError("Err_MT_Register_Account_Exist");
                else
                    msg += "Register\n";
                break;
            case Code.CodeLogin:
                XSocketClient.Login login = vo as XSocketClient.Login;
                if (login == null)
                    return;
                if (login.ReturnCode == ReturnCodes.CodeErr_Account_UnExist)
                    GlobalLog.LogError("Err_MT_Login_Account_Wrong");
                else if (login.ReturnCode == ReturnCodes.CodeErr_Account_Password)
                    GlobalLog.LogError("Err_MT_Login_Pass_Wrong");
                else
                {
                    GlobalLog.Log("log ok"+login.ReturnCode);
                    msg += "Login\n";
                }
                break;
            case Code.CodeUpdateScore:
                Score score = vo as Score;
                if (score.ReturnCode == ReturnCodes.CodeReturnSucceed)
                    GlobalLog.Log("CodeUpdateScore Succeed");
                break;
            case Code.CodeGetRank:
                Charts charts = vo as Charts;
                if (charts.ReturnCode == ReturnCodes.CodeReturnSucceed)
                    GlobalLog.Log("CodeGetRank Succeed");
                // Every rank entry is logged whether or not the return code was the success value.
                for (int i = 0; i < charts.Rank.Count; ++i)
                {
                    Debug.Log("Rank" + charts.Rank[i].Rank + "Account" + charts.Rank[i].Account + "ScoreNum" + charts.Rank[i].ScoreNum);
                }
                break;
            case Code.CodeSignIn:
                SignIn signIn = vo as SignIn;
                Debug.Log(signIn.ReturnCode);
                if (signIn.ReturnCode == ReturnCodes.CodeReturnSucceed)
                    GlobalLog.Log("CodeSignIn Succeed! Count" + signIn.Count);
                else if (signIn.ReturnCode == (short)ReturnCodeEnum.Err_MT_Signin_Today_Already)
                    GlobalLog.Log("Err_MT_Signin_Today_Already! Count" + signIn.Count);
                msg += "Signin" + signIn.Count;
                break;
            case Code.CodeGetSigninInfo:
                GetSigninInfo signinInfo = vo as GetSigninInfo;
                if (signinInfo.ReturnCode == ReturnCodes.CodeReturnSucceed)
                    GlobalLog.Log("GetSigninInfo Succeed! Count" + signinInfo.Count + signinInfo.IsCanSign);
                msg += "GetSigninInfo" + signinInfo.Count + signinInfo.IsCanSign;
                break;
            case Code.CodeShare:
                Share share = vo as Share;
                if (share.ReturnCode == ReturnCodes.CodeReturnSucceed)
                    GlobalLog.Log("CodeShare Succeed");
                msg += "CodeShare\n";
                break;
            default:
                break;
        }
    }

    private void OnGUI()
    {
        if (GUILayout.Button("Connect"))
        {
            // The Config/Server text is trimmed and split on ':'. For example, "host:7000" gives
            // address[0] "host" and the port 7000 via int.Parse.
            string[] address = ResourceWraper.LoadText("Config/Server").Trim().Split(':');
            NetworkFacade.Contect(address[0], int.Parse(address[1]));
        }
        // The value Register returns is logged directly, separate from the later response that
        // reaches HandleResponse.
        if(GUILayout.Button("Reg"))
            Debug.Log( NetworkFacade.Register("hhhhh","1234",HandleResponse));
        if (GUILayout.Button("Login"))
            NetworkFacade.Login("hhhhh","1234",HandleResponse);
        if (GUILayout.Button("Score"))
            NetworkFacade.UpdateScore(1,11123,HandleResponse);
        if (GUILayout.Button("Rank"))
            NetworkFacade.GetRank(1, HandleResponse);
        if (GUILayout.Button("Getsignin"))
            NetworkFacade.GetSignInfo(HandleResponse);
        if (GUILayout.Button("signin"))
            NetworkFacade.SignIn(HandleResponse);
        if (GUILayout.Button("share"))
            NetworkFacade.Share(0, HandleResponse);
        // LoadLevel(1) leaves this test scene for the scene at build index 1.
        if (GUILayout.Button("Main"))
            Application.LoadLevel(1);
        GUILayout.TextArea(msg);
            
    }
}
