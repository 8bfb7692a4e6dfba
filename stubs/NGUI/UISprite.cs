// Stand-in for the NGUI widget kit: a sprite from an atlas, known by its name.
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField]
    private string mSpriteName = "";

    [SerializeField]
    private float mFillAmount = 1f;

    public string spriteName
    {
        get
        {
            return mSpriteName;
        }
        set
        {
            mSpriteName = value;
        }
    }

    public float fillAmount
    {
        get
        {
            return mFillAmount;
        }
        set
        {
            mFillAmount = Mathf.Clamp01(value);
        }
    }
}
