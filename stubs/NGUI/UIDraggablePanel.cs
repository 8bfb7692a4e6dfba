// Stand-in for the NGUI widget kit: a scrolling list panel; scrolling moves the panel's transform.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    private bool mHasStart;
    private Vector3 mStartPosition;

    void Awake()
    {
        RememberStart();
    }

    public void MoveRelative(Vector3 relative)
    {
        RememberStart();
        transform.localPosition += relative;
    }

    /// <summary>
    /// Scrolls back to the start of the list: where the panel was placed.
    /// </summary>
    public void ResetPosition()
    {
        RememberStart();
        transform.localPosition = mStartPosition;
    }

    private void RememberStart()
    {
        if (!mHasStart)
        {
            mHasStart = true;
            mStartPosition = transform.localPosition;
        }
    }
}
