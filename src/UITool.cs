/*
 * One UITool object holds progress values that screens read and write between each other: map
 * levels, entry route, game mode, battle exit reason, hand choice, guide step flags and a
 * position. Code reaches it only through the static Instance. Every property is a plain get/set
 * with no checks, so whatever a screen writes last is what the next screen reads.
 */
using UnityEngine;

/// <summary>
/// Process-wide store for map, mode and guide flags shared between screens; created once by the
/// static constructor and never replaced.
/// </summary>
public class UITool
{
	/// <summary>
	/// Assigned once by the static constructor and never reassigned.
	/// </summary>
	private static UITool instance;

	public static UITool Instance 
	{
		get{ return instance;}
	}

	/// <summary>
	/// Private, so code outside the class cannot create a second instance.
	/// </summary>
	private UITool(){}

	/// <summary>
	/// The runtime runs this before Instance is first read, so Instance never returns null.
	/// </summary>
	static UITool()
	{
		instance = new UITool ();
	}

    //大地图的位置
    private int mBigLevel = 0;
    /// <summary>
    /// Any int is stored as given, including negative values.
    /// </summary>
    public int BigMapLevel
    {
        get { return mBigLevel; }
        set { mBigLevel = value; }
    }

    //小地图的位置
    private int mSmallLevel = 0;
    public int SmallMapLevel
    {
        get { return mSmallLevel; }
        set { mSmallLevel = value; }
    }
    //通过哪种方式进入界面
    private string byWhatInto = "None";
    /// <summary>
    /// Holds "None" until a screen assigns another string; the value is not checked.
    /// </summary>
    public string ByWhatInto
    {
        get { return byWhatInto; }
        set { byWhatInto = value; }
    }
    //大地图 or 小地图
    private string bigOrSmall = "BigMap";
    public string BigOrSmall
    {
        get { return bigOrSmall; }
        set { bigOrSmall = value; }
    }

    //得到模式
    private SceneMode byMode = SceneMode.MutiPlayer;
    /// <summary>
    /// Starts as MutiPlayer until a screen assigns another mode.
    /// </summary>
    public SceneMode ByMode
    {
        get { return byMode; }
        set { byMode = value; }
    }

   //离开战斗场景回到地图的原因
    private string passState = "None";
    public string PassState
    {
        get { return passState; }
        set { passState = value; }
    }

    /// <summary>
    /// Defaults to "LeftHand"; the other accepted strings are decided by the screens that read it.
    /// </summary>
    private string byHand = "LeftHand";
    public string ByHand
    {
        get { return byHand; }
        set { byHand = value; }
    }


    /// <summary>
    /// Starts false, like every other bool flag here.
    /// </summary>
    bool heroActive;
    public bool HeroActive
    {
        get { return heroActive; }
        set { heroActive = value; }
    }

    //剧情是否已经播放完
    bool isAfterPlotOver;
    public bool IsAfterPlotOver
    {
        get { return isAfterPlotOver; }
        set { isAfterPlotOver = value; }
    }

    //是否启动了武器引导开始
    bool isGuideBuy;
    /// <summary>
    /// Reads and writes the field isGuideBuy; the property name differs from the field name.
    /// </summary>
    public bool IsGuideBuyRelive
    {
        get{return isGuideBuy;}
        set{isGuideBuy = value;}
    }

    bool isGuibeStrengRune;
    public bool IsGuibeStrengRune
    {
        get{return isGuibeStrengRune;}
        set{isGuibeStrengRune = value;}
    }


    bool isGuideKillMode;
    public bool IsGuideKillMode
    {
        get{return isGuideKillMode;}
        set{isGuideKillMode = value;}
    }

    bool isGuideRuneMode;
    public bool IsGuideRuneMode
    {
        get{return isGuideRuneMode;}
        set{isGuideRuneMode = value;}
    }

	bool isGuideCoinMode;
	public bool IsGuideCoinMode
	{
		get{return isGuideCoinMode;}
		set{isGuideCoinMode = value;}
	}

	bool isGuideEscapeMode;
	public bool IsGuideEscapeMode
	{
		get{return isGuideEscapeMode;}
		set{isGuideEscapeMode = value;}
	}

    Vector3 pos = Vector3.zero;
    /// <summary>
    /// Vector3 is a struct, so the getter returns a copy. Changing Pos.x on it leaves the stored
    /// value unchanged; assign a whole new vector instead.
    /// </summary>
    public Vector3 Pos
    {
        get { return pos; }
        set { pos = value; }
    }
}
