/*
 * Init wires the return button and the drag handler, then hides the panel. Show stores a ByHelp
 * that both the Escape key in Update and OnClick read to pick the screen to return to, and OnClose
 * clears it. UIManager lists UIHelp as a prefab panel, so closing an instance opened through
 * ShowUI destroys it and the next ShowUI builds a fresh one.
 */
using UnityEngine;
using XMVC;
using XUtility;

/// <summary>
/// Help screen that, when left, returns to Login or to Main with the current map, depending on
/// ByHelp.By.
/// </summary>
public class UIHelp : UIBase {

	#region mb func
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(byHelp != null)
			{
				if(byHelp.By == "Login")
				{
					Close();
					UIManager.Instance.ShowUI<Login>();
				}
				else if(byHelp.By == "SystemSet" || byHelp.By == "Main")
				{
					Close();
					UIManager.Instance.ShowUI<Main>();
					// Any value other than "BigMap" shows SmallMap.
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
		UIEventListener.Get(reward).RegisterClick(OnClick);
		UIEventListener.Get(uiPanel.gameObject).RegisterDrag(OnDrag);
		// During Instantiate no uiInstance entry exists yet, so this Close at most hides the panel
		// without unloading it; ShowUI then shows it.
		Close();
	}
	
	protected override void OnShow()
	{
		base.OnShow();
		// A null param leaves byHelp null; any other non-ByHelp value makes this cast throw.
		byHelp = (ByHelp)param;
		
	}
	
	protected override void OnClose()
	{
		byHelp = null;
		base.OnClose();
	}
	#endregion
	
	#region logic value
	/// <summary>
	/// The panel scrolls only vertically and is kept between y 0 and 640.
	/// </summary>
	void OnDrag(GameObject go, Vector2 delta)
	{
        // panelPos keeps the running offset; for example y 600 with delta 70 gives 670, which is
        // clamped back to 640.
        panelPos.y += delta.y;
        uiPanel.transform.localPosition = panelPos;
        if(uiPanel.transform.localPosition.y >= 640)
        {
            panelPos.y = 640;
            uiPanel.transform.localPosition = panelPos;
        }
        else if(uiPanel.transform.localPosition.y <= 0)
        {
            panelPos.y = 0f;
            uiPanel.transform.localPosition = panelPos;
        }
	}

	void OnClick(GameObject go)
	{
		// With a null param the return button does nothing.
		if(go == reward && byHelp != null)
		{
			if(byHelp.By == "Login")
			{
				Close();
				UIManager.Instance.ShowUI<Login>();
			}
			else if(byHelp.By == "SystemSet" || byHelp.By == "Main")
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
	#endregion
	
	#region property
	public class ByHelp
    {
        public string By;
    }
    [SerializeField]
	private UIPanel uiPanel = null;
	[SerializeField]
	private GameObject reward = null;
	private ByHelp byHelp;
    Vector3 panelPos = new Vector3(0, 0, 0);
	#endregion
}
