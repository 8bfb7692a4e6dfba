// Stand-in for the NGUI widget kit: a button that shows one sprite per state (normal, hover, pressed, disabled).
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    // Not serialized, so a scene gives no placeholder: unless set, the sprite on or below the button is used.
    private UISprite mTarget;
    // Stands for the enabled state of a button that has no collider.
    private bool mEnabled = true;

    public UISprite target
    {
        get
        {
            if (mTarget == null)
            {
                mTarget = GetComponentInChildren<UISprite>(true);
            }
            return mTarget;
        }
        set
        {
            mTarget = value;
        }
    }

    /// <summary>
    /// A disabled button's collider is off, so it takes no taps.
    /// </summary>
    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return col != null ? col.enabled : mEnabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            mEnabled = value;
            UpdateImage();
        }
    }

    public void UpdateImage()
    {
        if (target != null)
        {
            target.spriteName = isEnabled ? normalSprite : disabledSprite;
        }
    }

    void OnHover(bool isOver)
    {
        if (isEnabled && target != null)
        {
            target.spriteName = isOver ? hoverSprite : normalSprite;
        }
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (isEnabled && target != null)
            {
                target.spriteName = pressedSprite;
            }
        }
        else
        {
            UpdateImage();
        }
    }
}
