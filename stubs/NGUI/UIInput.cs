// Stand-in for the NGUI widget kit: a text input field; its text is shown by its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public delegate void OnSubmit(string inputString);

    public UILabel label;

    public OnSubmit onSubmit;

    /// <summary>
    /// True while the field has the keyboard focus.
    /// </summary>
    public bool selected { get; set; }

    public string text
    {
        get
        {
            return label.text;
        }
        set
        {
            label.text = value;
        }
    }
}
