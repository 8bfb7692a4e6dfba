// Stand-in for the NGUI widget kit: base of the tweens; while enabled it plays once from 0 to 1 over duration.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;

    private bool mStarted;
    private float mLastTime;
    private float mFactor;

    /// <summary>
    /// Back to the start, so the next enabled frames play the tween again.
    /// </summary>
    public void Reset()
    {
        mStarted = false;
        mFactor = 0f;
        OnUpdate(mFactor);
    }

    void Update()
    {
        // Real time, as NGUI tweens ignore the time scale: menus still slide while the game is paused.
        float time = Time.realtimeSinceStartup;
        if (!mStarted)
        {
            mStarted = true;
            mLastTime = time;
        }
        float delta = time - mLastTime;
        mLastTime = time;
        mFactor += duration > 0f ? delta / duration : 1f;
        if (mFactor >= 1f)
        {
            mFactor = 1f;
            OnUpdate(mFactor);
            enabled = false;
        }
        else
        {
            OnUpdate(mFactor);
        }
    }

    protected abstract void OnUpdate(float factor);
}
