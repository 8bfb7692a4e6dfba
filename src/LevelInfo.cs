/*
 * Drives one level entry: a button whose sprites, enabled state and visibility can be set, a lock
 * image, a coloured mark label and three star sprites.
 */
using UnityEngine;
using XUtility;

public class LevelInfo : MonoBehaviour
{
    [SerializeField]
    private UIImageButton button;
    [SerializeField]
    private UISprite[] stars;
    [SerializeField]
    private UILabel markTag;
    [SerializeField]
    private UISprite imgLock;

    /// <summary>
    /// Returns null when no button is assigned, so callers can test for it before use.
    /// </summary>
    public GameObject ButtonGame
    {
        get
        {
            if (button == null)
            {
                return null;
            }
            return button.gameObject;
        }
    }

    public void SetEnable(bool isEnable)
    {
        button.isEnabled = isEnable;
    }
    public void SetVisible(bool isVis)
    {
        Helper.SetActiveSelf(button.gameObject, isVis);
    }
    /// <summary>
    /// Normal, hover and pressed all use the same sprite, so the button only changes look when
    /// disabled; UpdateImage applies the new sprites.
    /// </summary>
    public void SetIcon(string normal, string disable)
    {
        button.normalSprite = normal;
        button.hoverSprite = normal;
        button.pressedSprite = normal;
        button.disabledSprite = disable;
        button.UpdateImage();
    }
    public void SetLock(bool isLock)
    {
        Helper.SetActive(imgLock.gameObject, isLock);
    }
    public void SetMark(string value, Color32 markColor)
    {
        if (markTag != null)
        {
            markTag.text = value;
            markTag.color = markColor;
        }
    }
    /// <summary>
    /// Needs at least three flags, otherwise nothing changes, and flags past the third are ignored.
    /// Example: SetStar(true, false, true) sets Icon_star1, Icon_star2, Icon_star1.
    /// </summary>
    public void SetStar(params bool[] star)
    {
        if (star.Length < 3)
        {
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            if (star[i])
            {
                stars[i].spriteName = "Icon_star1";
            }
            else
            {
                stars[i].spriteName = "Icon_star2";
            }
        }
    }
    private void Start()
    {
    }
    private void Update()
    {
    }
}
