// Stand-in for the NGUI widget kit: plays a sound when its button is clicked.
using UnityEngine;

public class UIButtonSound : MonoBehaviour
{
    public AudioClip audioClip;
    public float volume = 1f;

    void OnClick()
    {
        if (enabled)
        {
            NGUITools.PlaySound(audioClip, volume, 1f);
        }
    }
}
