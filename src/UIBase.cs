using UnityEngine;
using XUtility;
using XGame;


//UI 基类
public class UIBase : MonoBehaviour {
    #region mb life

    /// <summary>
    /// Awake turns on autoRegister before Init, so every subclass instance adds itself to UIManager
    /// under its type name.
    /// </summary>
    void Awake()
    {
        autoRegister = true;
        Init();
    }




    #endregion

    #region public func
    /// <summary>
    /// Gets a value indicating whether this instance is showing.
    /// </summary>
    /// <value><c>true</c> if this instance is showing; otherwise, <c>false</c>.</value>
    public bool IsShowing
    {
        get { return gameObject.activeSelf; }
    }

    public void Show()
    {
        Show(null);
    }

    public void Show(object val)
    {
        param = val;
        OnShow();
    }

    public void Close()
    {
        Close(null);
    }

    /// <summary>
    /// Hiding the panel comes before OnClose, and Unload comes last; the Unload removes and
    /// destroys the panel only when UIManager created it from a prefab.
    /// </summary>
    public void Close(object val)
    {
        // Calling Close on a panel that is already hidden skips OnClose and the unload.
        if (!IsShowing)
        {
            return;
        }

        param = val;
        Helper.SetActiveSelf(gameObject, false);
        OnClose();
        UIManager.Instance.Unload(this.GetType().ToString());
    }

    #endregion
    #region real func


    /// <summary>
    /// Called when [show].
    /// </summary>
    protected virtual void OnShow()
    {
        // Subclasses must call base.OnShow first, so that the object is active before their own
        // setup runs.
        Helper.SetActiveSelf(gameObject, true);
    }



    /// <summary>
    /// Called when [close].
    /// </summary>
    protected virtual void OnClose()
    {
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    protected virtual void Init()
    {
        if (autoRegister)
        {
            UIManager.Instance.AddUI(this);
        }
    }






    #endregion

    #region property

    protected bool autoRegister = false;

    protected object param;

    public class UIEventName
    {
        public const string SetSound = "UIEventName_SetSound";
    }




    #endregion
}
