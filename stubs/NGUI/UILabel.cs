// Stand-in for the NGUI widget kit: a text label; the text is kept so a screen can be read back.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField]
    private string mText = "";

    public string text
    {
        get
        {
            return mText;
        }
        set
        {
            mText = value;
        }
    }

    public UIFont font { get; set; }
}
