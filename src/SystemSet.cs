/*
 * A settings panel that turns music and sound on or off with draggable knobs, steps a volume
 * slider, switches a left- or right-hand preference, and can leave for the Team panel. Init wires
 * click, press and drag listeners, loads the stored values from GameSettingVO without announcing
 * them, and hides the panel. OnShow then reapplies the hand icon from isLeft. Every user change
 * goes out as an XApplication notification named after the setting, and sound also goes through
 * GlobalMessageRouter. Each knob moves only along x between -26 and 96, and on release it snaps to
 * one end around x 40.
 */
using UnityEngine;
using XMVC;
using XUtility;

public class SystemSet : UIBase {
	#region mb func
	/// <summary>
	/// Escape behaves like the close button, including resetting the first mask layer.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Close();
			UIMask.Instance.ResetFirstMask(true);
		}
	}
	#endregion

	#region mb life
	protected override void Init() {
		base.Init();

		UIEventListener.Get(closeUI).RegisterClick(OnClick);
		UIEventListener.Get(addSound.gameObject).RegisterClick(OnClick);
		UIEventListener.Get(cutSound.gameObject).RegisterClick(OnClick);
		UIEventListener.Get(habit.gameObject).RegisterClick(OnClick);
		UIEventListener.Get(aboutUS).RegisterClick(OnClick);

		UIEventListener uiEvent = UIEventListener.Get(soundPower);
		uiEvent.RegisterPress(OnPress);
		uiEvent.RegisterDrag(OnDrag);

        uiEvent = UIEventListener.Get(musicPower);
        uiEvent.RegisterPress(OnPress);
        uiEvent.RegisterDrag(OnDrag);

		// Passing notify false places the knobs and sprites for the stored settings without
		// sending them back out as if the user had changed them.
		OpenMusic(GameSettingVO.MusicOpen, false);
		OpenSound(GameSettingVO.SoundOpen, false);
		volume.sliderValue = GameSettingVO.Volume;
		isLeft = GameSettingVO.LeftHand;
		volume.onValueChange = SetVolume;
		// When UIManager.ShowUI instantiates this panel, Init runs in Awake before the instance is
		// recorded in uiInstance. The Unload inside Close therefore finds no entry and only
		// deactivates the object, and the following Show reactivates it.
		Close();

	}

	protected override void OnShow()
	{
		base.OnShow();
		InitData();
		// isLeft holds the stored preference from Init and afterwards changes only through the
		// habit button. This step mirrors it into UITool.ByHand and into all three button sprites.
		if(isLeft)
		{
			UITool.Instance.ByHand = "LeftHand";
			habit.normalSprite = "Icon_Lefthand";
			habit.hoverSprite = "Icon_Lefthand";
			habit.pressedSprite = "Icon_Lefthand";
		}
		else
		{
			UITool.Instance.ByHand = "RightHand";
			habit.normalSprite = "Icon_Righthand";
			habit.hoverSprite = "Icon_Righthand";
			habit.pressedSprite = "Icon_Righthand";
		}
		habit.UpdateImage();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}
	#endregion

	#region logic value
	void InitData()
	{

	}

	/// <summary>
	/// x 96 is the on end and x -26 the off end; y 47 is the music row. notify defaults to true, so
	/// user actions broadcast the change.
	/// </summary>
	void OpenMusic(bool open, bool notify = true)
	{
		if (open) {
			musicPower.transform.localPosition = new Vector3 (96, 47, 0);
			musicBack.spriteName = "Icon_kai";
		} else {
			musicPower.transform.localPosition = new Vector3 (-26, 47, 0);
			musicBack.spriteName = "Icon_guan";
		}
		
		if(notify)
		{
			XApplication.GetInstance().SendNotification ("CommandSettingMusic", open);
		}
	}
	
	/// <summary>
	/// This mirrors OpenMusic on the sound row at y 138, but announces the change on two channels.
	/// </summary>
	void OpenSound(bool open, bool notify = true)
	{
		if (open) {
			soundPower.transform.localPosition = new Vector3(96, 138, 0);
			soundBack.spriteName = "Icon_kai";
		} else {
			soundPower.transform.localPosition = new Vector3(-26, 138, 0);
			soundBack.spriteName = "Icon_guan";
		}
		
		if(notify)
		{
			XApplication.GetInstance().SendNotification("CommandSettingSound", open);
			GlobalMessageRouter.Instance.Notify(UIEventName.SetSound, open);
		}
	}

	/// <summary>
	/// The value sent is read from volume.sliderValue.
	/// </summary>
	void SetVolume( float val)
	{
		XApplication.GetInstance().SendNotification("CommandSettingVolume", volume.sliderValue);
	}

	void OnClick(GameObject go)
	{
		if (go == closeUI) {
			Close();
			UIMask.Instance.ResetFirstMask(true);
		}

		else if (go == addSound.gameObject) {
			// Each step is 0.125, so there are eight steps from 0 to 1. For example, at 0.875 one
			// click gives 1.0, and at 1.0 the guard blocks further clicks.
			if (volume.sliderValue < 1)
			{
				volume.sliderValue += 0.125f;
			}
		}

		else if (go == cutSound.gameObject) {
			if (volume.sliderValue > 0)
			{
				volume.sliderValue -= 0.125f;
			}
		}

		else if(go == habit.gameObject) {
			// This flips the preference, updates the button sprites and UITool.ByHand, and then
			// sends the new isLeft value.
			if(isLeft)
			{
				UITool.Instance.ByHand = "RightHand";
				habit.normalSprite = "Icon_Righthand";
				habit.hoverSprite = "Icon_Righthand";
				habit.pressedSprite = "Icon_Righthand";
				isLeft = false;
			}
			else
			{
				UITool.Instance.ByHand = "LeftHand";
				habit.normalSprite = "Icon_Lefthand";
				habit.hoverSprite = "Icon_Lefthand";
				habit.pressedSprite = "Icon_Lefthand";
				isLeft = true;
			}
			habit.UpdateImage();
			XApplication.GetInstance().SendNotification("CommandSettingLeftHand", isLeft);
		}

		else if(go == aboutUS) {
			// The panel closes itself and the main and map views, then opens Team with By
			// "SystemSet", which Team uses to choose where to return.
			Close();
			UIMask.Instance.ResetFirstMask(true);
			UIManager.Instance.CloseUI<Main>();
			UIManager.Instance.CloseUI<SmallMap>();
			UIManager.Instance.CloseUI<BigMap>();
			UIManager.Instance.ShowUI<Team>(new Team.ByTeam{By = "SystemSet"});
		}
	}

	/// <summary>
	/// Only the release (state false) counts. The knob snaps by its x, for example released at 50
	/// it calls OpenSound(true), which moves it to 96 and notifies even if sound was already on.
	/// </summary>
	void OnPress(GameObject go, bool state)
	{
		if (go == soundPower.gameObject) {
			if(!state)
			{
				if(soundPower.transform.localPosition.x >= 40)
				{
					OpenSound(true);
				}
				else
				{
					OpenSound(false);
				}
			}
		}

        else if(go == musicPower.gameObject) {
            if(!state)
            {
                if(musicPower.transform.localPosition.x >= 40)
                {
                    OpenMusic(true);
                }
                else
                {
                    OpenMusic(false);
                }
            }
        }
}

    /// <summary>
    /// Only delta.x is applied through moveOffset, and the result is clamped to the two ends. For
    /// example, x 90 plus delta 10 gives 100, which snaps to 96 with y kept on the row.
    /// </summary>
    void OnDrag(GameObject go, Vector2 delta)
    {
        if (go == soundPower.gameObject)
        {
            moveOffset.x = delta.x;
            soundPower.transform.localPosition += moveOffset;
            if (soundPower.transform.localPosition.x >= 96)
            {
                soundPower.transform.localPosition = new Vector3(96, 138, 0);
            }
            else if (soundPower.transform.localPosition.x <= -26)
            {
                soundPower.transform.localPosition = new Vector3(-26, 138, 0);
            }
        }

        else if (go == musicPower.gameObject)
        {
            moveOffset.x = delta.x;
            musicPower.transform.localPosition += moveOffset;
            if (musicPower.transform.localPosition.x >= 96)
            {
                musicPower.transform.localPosition = new Vector3(96, 47, 0);
            }
            else if (musicPower.transform.localPosition.x <= -26)
            {
                musicPower.transform.localPosition = new Vector3(-26, 47, 0);
            }
        }

    }
    #endregion

    #region property
	[SerializeField]
	private GameObject closeUI = null;
	
	[SerializeField]
	private GameObject soundPower = null;
	
	[SerializeField]
	private UISprite soundBack = null;
	
	[SerializeField]
	private GameObject musicPower = null;
	
	[SerializeField]
	private UISprite musicBack = null;
	
	[SerializeField]
	private UIImageButton addSound = null;
	
	[SerializeField]
	private UIImageButton cutSound = null;
	
	[SerializeField]
	private UISlider volume = null;
	
	[SerializeField]
	private UIImageButton habit = null;
	
	[SerializeField]
	private GameObject aboutUS = null;

    /// <summary>
    /// Only x is ever written, so y and z stay 0 and dragging never moves a knob off its row.
    /// </summary>
    Vector3 moveOffset = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Init overwrites this with GameSettingVO.LeftHand.
    /// </summary>
    bool isLeft = true;
    #endregion

}
