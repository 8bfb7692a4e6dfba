// Stand-in for the NGUI widget kit: the panel that draws its widgets; nothing is drawn here.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField]
    private float mAlpha = 1f;

    public float alpha
    {
        get
        {
            return mAlpha;
        }
        set
        {
            mAlpha = Mathf.Clamp01(value);
        }
    }

    /// <summary>
    /// Rebuilds the draw calls at once; with nothing drawn there is nothing to rebuild.
    /// </summary>
    public void ForceUpdate()
    {
    }
}
