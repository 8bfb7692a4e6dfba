using UnityEngine;
using System.Collections;
using XMVC;
using PureMVC.Patterns;
using XUtility;

public class Launcher : MonoBehaviour
{
	public static bool CutSceneOver = false;
	string logMsg = string.Empty;
	UnityEngine.Object ui;
	[SerializeField]BeginAnimation cutScene;
	Vector2 pos = Vector2.zero;

	//---------------游戏入口--------------
	void Start()
	{
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.orientation = ScreenOrientation.AutoRotation;
		XInput.IsTouch = false;
		try
		{

			#if UNITY_EDITOR
#else
			Handheld.PlayFullScreenMovie("LOGO.mov", Color.black, FullScreenMovieControlMode.CancelOnInput);
#endif
			XApplication.GetInstance().Start(GameCoreFacade.Instance);


			//玩家信息
			PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
			if (playerInfoProxy != null)
			{
				GameCoreFacade.Instance.PlayerInfo = playerInfoProxy;

				//游戏声音
				GameSettings.MusicOpen = GameSettingVO.MusicOpen;
				GameSettings.SoundOpen = GameSettingVO.SoundOpen;
				GameCoreFacade.Instance.SetVolume(GameSettingVO.Volume);

				if (!GameSettings.MusicOpen)
				{
					BackgroundMusic.Stop();
				}
			}
		}
		catch (System.Exception ex)
		{
			Debug.Log(ex.Message + ex.StackTrace);	
		}

		CutSceneOver = cutScene == null;
		if (cutScene != null)
		{
			cutScene.Over = LoadUI;
		}
		else
		{
			LoadUI();
		}
		StartCoroutine(LoadUIAsyn());

        Application.targetFrameRate = 60;
	}

	//--------------加载界面--------------
	void LoadUI()
	{
		if (cutScene != null)
		{
			if (cutScene.transform.parent != null)
			{
				Destroy(cutScene.transform.parent.gameObject);
			}
			else
			{
				Destroy(cutScene.transform.gameObject);
			}
		}
		if (UILoader.Instance != null)
		{
			UILoader.Instance.Show();
		}
	}

	IEnumerator LoadUIAsyn()
	{
		yield return new WaitForSeconds(1.0f);
		AsyncOperation asyn = Application.LoadLevelAdditiveAsync(1);
	}

	//-------------清理----------------
	void OnDestroy()
	{
		XApplication.GetInstance().SendNotification("CommandDisConnectServer");
	}

	void WriteLog(string msg)
	{
		logMsg += msg + "\n";
	}
}
