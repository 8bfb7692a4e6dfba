// Stand-in for the NGUI widget kit: base of the drawn UI elements; it only holds what the code sets.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField]
    private Color mColor = Color.white;

    public Color color
    {
        get
        {
            return mColor;
        }
        set
        {
            mColor = value;
        }
    }

    public float alpha
    {
        get
        {
            return mColor.a;
        }
        set
        {
            mColor.a = value;
        }
    }

    public Texture mainTexture { get; set; }
}
