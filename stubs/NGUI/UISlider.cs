// Stand-in for the NGUI widget kit: a slider or progress bar holding a value from 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public OnValueChange onValueChange;

    /// <summary>
    /// More than one step snaps the value to the nearest of numberOfSteps evenly spaced values.
    /// </summary>
    public int numberOfSteps = 0;

    /// <summary>
    /// The bar's size in pixels: a drag along it moves the value by delta.x / fullSize.x.
    /// </summary>
    public Vector2 fullSize = new Vector2(100f, 20f);

    [SerializeField]
    private float rawValue = 1f;

    // A player's drag on the slider's collider moves the thumb along the bar.
    void OnDrag(Vector2 delta)
    {
        sliderValue = rawValue + delta.x / fullSize.x;
    }

    public float sliderValue
    {
        get
        {
            float val = rawValue;
            if (numberOfSteps > 1)
            {
                val = (float)System.Math.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
            }
            return val;
        }
        set
        {
            float before = sliderValue;
            float val = Mathf.Clamp01(value);
            if (val < 0.001f)
            {
                val = 0f;
            }
            rawValue = val;
            float after = sliderValue;
            if (before != after && onValueChange != null)
            {
                onValueChange(after);
            }
        }
    }
}
