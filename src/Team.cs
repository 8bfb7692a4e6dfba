/*
 * Scrolls the remark object upward from y -500 while the panel is shown. On Escape, or a click on
 * forward or background, it closes and returns to the panel named by the ByTeam parameter: Login,
 * or Main plus whichever map UITool.BigOrSmall names.
 */
using UnityEngine;
using XMVC;
using XUtility;

public class Team : UIBase {

    public class ByTeam
    {
        public string By;
    }



	#region mb func
	void Update()
	{
		if(isScroll)
		{
			// The text rises at 42 units per second regardless of frame rate.
			currentPos.y += (Time.deltaTime * 42);
	        remark.transform.localPosition = currentPos;	    	
		}

		if(Input.GetKeyUp(KeyCode.Escape))
		{
			// With no ByTeam, or a By value other than the two handled, Escape does nothing.
			if(byTeam != null)
			{
				if(byTeam.By == "Login")
				{
					Close();
					UIManager.Instance.ShowUI<Login>();
				}
				else if(byTeam.By == "SystemSet")
				{
					Close();
					UIManager.Instance.ShowUI<Main>();
					if(UITool.Instance.BigOrSmall == "BigMap")
					{
						UIManager.Instance.ShowUI<BigMap>();
					}
					else
					{
						UIManager.Instance.ShowUI<SmallMap>();
					}
				}
			}
		}
	}
	#endregion
	
	#region mb life
	protected override void Init() {
		base.Init();
		UIEventListener.Get(forward).RegisterClick(OnClick);	
		UIEventListener.Get(background).RegisterClick(OnClick);
		Close();
	}
	
	protected override void OnShow()
	{
		base.OnShow();
		// param must be a ByTeam or null; any other type makes this cast throw
		// InvalidCastException.
		byTeam = (ByTeam)param;
		// Every showing restarts the scroll from y -500.
		currentPos.y = -500;
		remark.transform.localPosition = currentPos;
		isScroll = true;
		
		
	}
	
	protected override void OnClose()
	{
		byTeam = null;
		base.OnClose();
	}
	#endregion
	
	#region logic value
	void OnClick(GameObject go)
	{
		if(go == forward || go == background)
		{
			if(byTeam != null)
			{
				if(byTeam.By == "Login")
				{
					Close();
					UIManager.Instance.ShowUI<Login>();
				}
				else if(byTeam.By == "SystemSet")
				{
					Close();
					UIManager.Instance.ShowUI<Main>();
					if(UITool.Instance.BigOrSmall == "BigMap")
					{
						UIManager.Instance.ShowUI<BigMap>();
					}
					else
					{
						UIManager.Instance.ShowUI<SmallMap>();
					}
				}
			}
		}
	}
	#endregion
	
	#region property
    [SerializeField]
	private GameObject remark = null;
	
	[SerializeField]
	private GameObject forward = null;
	
	[SerializeField]
	private GameObject background = null;

	private ByTeam byTeam;

	Vector3 currentPos = new Vector3(0,-500,0);
	
	private bool isScroll = false;
	#endregion
}
