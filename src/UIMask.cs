/*
 * Moves a single mask panel between three depths: z 10 with no panel, z -50 behind a first-layer
 * panel, and z -150 behind a second-layer panel. Each frame it matches UIManager's current first
 * and second panel names against its own name arrays to pick the depth. A click on the background
 * closes the top panel and steps the mask down one layer, and other panels call the public reset
 * methods directly when they close themselves.
 */
using UnityEngine;

public class UIMask : MonoBehaviour
{
    #region mb life

    void Awake()
    {
        // Instance is set here, so callers must not use it before this Awake runs.
        UIEventListener.Get(background).onClick = OnClick;
        instance = this;
    }

    /// <summary>
    /// FollowSecondPanel runs after FollowFirstPanel, so an open second panel keeps the mask on the
    /// second layer.
    /// </summary>
    void Update()
    {
        FollowFirstPanel();
        FollowSecondPanel();
    }
    #endregion

    #region logic value

    void OnClick(GameObject go)
    {
        if (go == background)
        {
            // The Plot panel cannot be dismissed by a background click.
            if (panelState == PanelState.First && UIManager.Instance.CurrentFirstPanel != "Plot")//第一层
            {
                if (UIManager.Instance.CurrentFirstPanel == "FightBefore")
                {
                    // FightBefore also stays open while UITool.SmallMapLevel is 0.
                    if (UITool.Instance.SmallMapLevel == 0)
                    {
                        return;
                    }
                }
                // Resetting the name to "None" stops FollowFirstPanel from matching next frame, so
                // the mask stays at beginPos.
                UIManager.Instance.CloseUI(UIManager.Instance.CurrentFirstPanel);
                uiPanel.transform.localPosition = beginPos;
                uiPanel.ForceUpdate();
                isBreak[0] = false;
                UIManager.Instance.CurrentFirstPanel = "None";
            }
            // Only one block runs per click, because neither changes panelState before the other's
            // check. A click therefore closes at most one layer, and GameMessage is never closed
            // this way.
            if (panelState == PanelState.Second && UIManager.Instance.CurrentSecondPanel != "GameMessage")//第二层
            {
                // currentSecondID keeps its -1 start until FollowSecondPanel has matched a panel, so
                // this index relies on that match.
                UIManager.Instance.CloseUI(secondPanel[currentSecondID]);
                // The mask returns to the first-layer depth and state, so the next click closes
                // the first-layer panel.
                uiPanel.transform.localPosition = firstPanelPos;
                uiPanel.ForceUpdate();
                panelState = PanelState.First;
                isBreak[1] = false;
                UIManager.Instance.CurrentSecondPanel = "None";
            }
        }
    }

    void FollowFirstPanel()
    {
        for (int i = 0; i < firstPanel.Length; i++)
        {
            // When no name matches, the mask is left where it is, which keeps positions set by
            // OnClick or the reset methods.
            if (UIManager.Instance.CurrentFirstPanel == firstPanel[i])
            {
                currentFirstID = i;
                uiPanel.transform.localPosition = firstPanelPos;
                uiPanel.ForceUpdate();
                isBreak[0] = true;
                panelState = PanelState.First;
            }
        }
    }

    void FollowSecondPanel()
    {
        for (int i = 0; i < secondPanel.Length; i++)
        {
            if (UIManager.Instance.CurrentSecondPanel == secondPanel[i])
            {
                currentSecondID = i;
                uiPanel.transform.localPosition = secondPanelPos;
                uiPanel.ForceUpdate();
                isBreak[1] = true;
                panelState = PanelState.Second;
            }
        }
    }

    /// <summary>
    /// This also shows or hides the mask object, but leaves panelState and isBreak unchanged.
    /// </summary>
    public void ResetFirstMask(bool isVis)
    {
        uiPanel.transform.localPosition = beginPos;
        UIManager.Instance.CurrentFirstPanel = "None";
        XUtility.Helper.SetActiveSelf(uiPanel.gameObject, isVis);
        uiPanel.ForceUpdate();
    }

    public void ShowMask()
    {
        // If a first-layer name is current and no second-layer name is, the next Update moves the
        // mask back to z -50.
        uiPanel.transform.localPosition = secondPanelPos;
        uiPanel.ForceUpdate();
        XUtility.Helper.SetActiveSelf(uiPanel.gameObject, true);
    }

    public void ResetSecondMask()
    {
        uiPanel.transform.localPosition = firstPanelPos;
        uiPanel.ForceUpdate();
        panelState = PanelState.First;
        isBreak[1] = false;
        UIManager.Instance.CurrentSecondPanel = "None";
    }
    #endregion
    #region property
    enum PanelState
    {
        /// <summary>
        /// Starting at 1 means the field's default of 0 is no named state, so OnClick does nothing
        /// until a Follow method has matched a panel.
        /// </summary>
        None = 1,
        First,
        Second
    }
    public static UIMask Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Index 0 tracks the first layer and index 1 the second.
    /// </summary>
    private bool[] isBreak = new bool[2] { false,false};
    private static UIMask instance;

    [SerializeField]
    private GameObject background = null;

    [SerializeField]
    private UIPanel uiPanel = null;

    /// <summary>
    /// A smaller z places the mask nearer the camera, in front of the lower layers.
    /// </summary>
    private Vector3 beginPos = new Vector3(0, 0, 10);
    private Vector3 firstPanelPos = new Vector3(0, 0, -50);
    private Vector3 secondPanelPos = new Vector3(0, 0, -150);

    /// <summary>
    /// The mask follows only the panel names listed in these two arrays.
    /// </summary>
    string[] firstPanel = new string[]{ "Skill", "Weapon",
        "Rune", "FightBefore", "Mall", "Plot", "BuyHero","SystemSet","UIShop","UIBuyRmb"};

    string[] secondPanel = new string[]{
        "Forge", "BuyRune", "ConfirmTip","WeaponIofo","BuyTip","GameMessage","PassLevel"
    };
    private PanelState panelState;

    private int currentFirstID = -1;
    private int currentSecondID = -1;
    #endregion
}
