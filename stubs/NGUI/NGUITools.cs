// Stand-in for the NGUI widget kit: the helper functions the screens call.
using UnityEngine;

public static class NGUITools
{
    private static AudioSource soundSource;

    public static AudioSource PlaySound(AudioClip clip)
    {
        return PlaySound(clip, 1f, 1f);
    }

    /// <summary>
    /// Plays the clip on one shared source; nothing plays without a clip or below a volume of 0.01.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (clip == null || volume <= 0.01f)
        {
            return null;
        }
        if (soundSource == null)
        {
            soundSource = new GameObject("NGUITools sound").AddComponent<AudioSource>();
        }
        soundSource.volume = volume;
        soundSource.pitch = pitch;
        soundSource.clip = clip;
        soundSource.Play();
        return soundSource;
    }

    /// <summary>
    /// Puts the object and all its children on the layer.
    /// </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }
}
