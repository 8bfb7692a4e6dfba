/*
 * Runs the title screen. Init attaches one click handler to the start, about, replay, rating and
 * exit buttons, hides the two integration buttons, and fetches the scene proxy. Start launches
 * PlayAnimation, which records the time and, two frames later, plays the intro animation and its
 * audio if music is on. Update unlocks the start button 2.45 seconds after that time and opens the
 * exit prompt on Escape. Later showings freeze the intro at its midpoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XMVC;
using XUtility;

public class Login : UIBase
{
	#region Var
	[SerializeField]
	private GameObject startGame;
	[SerializeField]
	private GameObject about;
	[SerializeField]
	private Animation anim;
	[SerializeField]
	private AudioSource audio;
	[SerializeField]
	private UIImageButton exitGame;
	[SerializeField]
	private UIImageButton playbackAnimation;
	[SerializeField]
	private UIImageButton ratingForGame;
	[SerializeField]
	private UIImageButton btnGetIntegration;
	[SerializeField]
	private UIImageButton btnUseIntegration;
	
	
	public static CustomerAction GetIntegration;
	public static CustomerAction UseIntegration;
	
	private float currentTime;
	private bool isStart = false;
	private SceneProxy sceneProxy;
	
	private bool isFirst;
	#endregion

	#region 继承父类方法
	protected override void Init()
	{
		base.Init();
		
		UIEventListener listener;
		listener = UIEventListener.Get(startGame);
		listener.RegisterClick(OnClick);
		listener = UIEventListener.Get(about);
		listener.RegisterClick(OnClick);
		listener = UIEventListener.Get(playbackAnimation.gameObject);
		listener.RegisterClick(OnClick);
		listener = UIEventListener.Get(ratingForGame.gameObject);
		listener.RegisterClick(OnClick);
		
		
		Helper.SetActive(exitGame.gameObject, true);
		listener = UIEventListener.Get(exitGame.gameObject);
		listener.RegisterClick(OnClick);
	
		
		Helper.SetActive(btnGetIntegration.gameObject, false);
		Helper.SetActive(btnUseIntegration.gameObject, false);

		
		if(sceneProxy == null)
		{
			sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
		}
		// Marks the intro as not yet played; PlayAnimation clears the flag, and from then on
		// OnShow freezes the animation instead of letting it run.
		isFirst = true;
	}

	protected override void OnShow()
	{	
		base.OnShow();
		if(!isFirst && anim != null)
		{
			// Setting the time to the midpoint with speed 0 holds the clip on that frame without
			// playing it onward.
			anim[anim.clip.name].normalizedTime = 0.5f;
			anim[anim.clip.name].speed = 0f;
			anim.Play();
		}
		
	}

	void Update()
	{
		// Clicks on the start button do nothing until this flag is set, 2.45 seconds after
		// PlayAnimation stored currentTime.
		if(!isStart && Time.time - currentTime > 2.45f)
		{
			isStart = true;
		}

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo { By = "ExitGame", Value = 1 });
        }
	}
	#endregion

	#region UI事件回调
	private void OnClick(GameObject go)
	{
		if(go == startGame)
		{
			if(isStart)
			{
				CloseMusic();
				Close();
				
				// A CurrentProgressMap2 of -1 sends the player to the opening story with ID 1; any
				// other value goes straight to the main screen and the big map.
				if(sceneProxy.CurrentProgressMap2 == -1)//剧情模式
				{
					UIManager.Instance.ShowUI<UIStory>(new UIStory.SetProperty{ ID = 1 });//播放OP
				}
				else//快速战斗
				{
					UIManager.Instance.ShowUI<Main>();
					UIManager.Instance.ShowUI<BigMap>();
				}
			}
		}
		else if(go == about)
		{
			CloseMusic();
			Close();
			UIManager.Instance.ShowUI<Team>(new Team.ByTeam{ By = "Login" });
		}
		else if(go == exitGame.gameObject)
		{
			UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo { By = "ExitGame", Value = 1 });
		}
		else if(go == playbackAnimation.gameObject)
		{
			CloseMusic();
			Close();
			UIManager.Instance.ShowUI<UIStory>(new UIStory.SetProperty{ ID = 1 });
		}
		else if(go == ratingForGame.gameObject)
		{
			RatingVO.Rate();
		}
		else if(go == btnGetIntegration.gameObject)
		{
			GetIntegration();
		}
		else if(go == btnUseIntegration.gameObject)
		{
			UseIntegration();
		}
	}
	
	private void CloseMusic()
	{
		if(audio != null)
		{
			audio.Stop();
		}
		// Stops both this screen's own audio source and the shared background music before the
		// screen is left.
		BackgroundMusic.Stop();
		
	}
	#endregion

	#region 播放动画
	private void Start()
	{
		StartCoroutine(PlayAnimation());
	}

	private IEnumerator PlayAnimation()
	{
		isFirst = false;
		currentTime = Time.time;
		yield return null;
		yield return null;
		if(anim != null)
		{
			anim.Play();
		}

		if(audio != null && GameSettingVO.MusicOpen)
		{
			audio.Play();
		}
	}
	#endregion
    
	public static void HandleIntegration(string data)
	{
		// A reply of "0" only shows the no-points message; any other string goes through
		// int.Parse, which throws if it is not a whole number, and the result is passed to
		// UpdateItem for item 3 and saved at once.
		if(data == "0")
		{
            UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo { By = "Integration", gala = "当前无积分" });
		}
		else
		{
            var proxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;
			proxy.UpdateItem(3, int.Parse(data));
			XPlayerPrefs.SaveAll();
            UIManager.Instance.MutexSecondUI<GameMessage>(new GameMessage.OneOrTwo { By = "Integration", gala = "已获得" + data + "个宝石" });
		}
	}
}
