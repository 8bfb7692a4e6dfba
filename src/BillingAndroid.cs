using UnityEngine;
using XUtility;

public class BillingAndroid : MonoBehaviour
{
	/// <summary>
	/// Holds the callback of the latest Buy; a later Buy overwrites an earlier one's callback.
	/// </summary>
	private static CustomerAction<int, string, string> mBillingCallback;
	private static string NONE = "0";
	private static string SUCCESS = "1";
	private static string FAILED = "2";
	private static string CANCELLED = "3";
	private static string SUBSCRIBED = "4";

	void Start ()
	{
		XMVC.ServerCommand.BuyByRMB=Buy;
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				// Tells the activity which GameObject, by name, and which method receive purchase
				// results.
				jo.Call("SetCallback",transform.name,"OnBuyResult");
			}
		}
	}

	public static void Buy(XMVC.GoodsVO vo,CustomerAction<int,string,string> callback)
	{
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				mBillingCallback=callback;
				// Shifts the numeric goods id by a fixed offset, e.g. Id "3" gives sku "5074720";
				// a non-numeric Id makes int.Parse throw.
				string sku=string.Empty+(5074717+int.Parse(vo.Id));
				jo.Call("Pay",sku);
			}
		}
	}

	void OnBuyResult(string msg)
	{
		string[] msgs=msg.Split(',');
		if (msgs == null || msgs.Length < 2) 
		{
			return;		
		}
		if(mBillingCallback==null)
		{
			return;	
		}
		// Status "1" reports code 0 and any other status code 1, with the id recovered, e.g.
		// "5074720,1" gives (0, "", "3").
		if(msgs[1]==SUCCESS)
		{
			mBillingCallback(0,string.Empty,string.Empty+(int.Parse(msgs[0])-5074717));
		}else{
			mBillingCallback(1,string.Empty,string.Empty+(int.Parse(msgs[0])-5074717));
		}
	}
}
