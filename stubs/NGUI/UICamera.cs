// Stand-in for the NGUI widget kit: the UI camera, through which a player's taps and drags reach the screens.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
    }

    private static List<UICamera> list = new List<UICamera>();

    // The object that took the last press and has not been released.
    private static GameObject held;

    /// <summary>
    /// The touch of the event being sent.
    /// </summary>
    public static MouseOrTouch currentTouch = new MouseOrTouch();

    /// <summary>
    /// The camera of the first UI camera in the scene.
    /// </summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera uiCamera in list)
            {
                if (uiCamera != null)
                {
                    return uiCamera.GetComponent<Camera>();
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The camera that sends the events: there is one UI camera.
    /// </summary>
    public static Camera currentCamera
    {
        get
        {
            return mainCamera;
        }
    }

    void Awake()
    {
        list.Add(this);
    }

    void OnDestroy()
    {
        list.Remove(this);
    }

    /// <summary>
    /// A tap on the object: OnPress(true), OnPress(false), OnClick and OnMouseDown, if it can be touched.
    /// </summary>
    public static bool Tap(GameObject go)
    {
        if (!CanTouch(go))
        {
            return false;
        }
        BeginTouch(go);
        return Tap(go, currentTouch.pos);
    }

    /// <summary>
    /// A tap on the object at a screen position (what lies under the finger there).
    /// </summary>
    public static bool Tap(GameObject go, Vector2 pos)
    {
        if (!CanTouch(go))
        {
            return false;
        }
        currentTouch.pos = pos;
        currentTouch.delta = Vector2.zero;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        // As Unity does for a collider under the mouse.
        go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>
    /// Only OnPress(pressed). A release goes to the object that took the press, as NGUI sends it,
    /// if that is still active (even if its collider went off while it was held).
    /// </summary>
    public static bool Press(GameObject go, bool pressed)
    {
        if (!pressed)
        {
            go = held;
            held = null;
        }
        if (pressed ? !CanTouch(go) : go == null || !go.activeInHierarchy)
        {
            return false;
        }
        if (pressed)
        {
            held = go;
            BeginTouch(go);
        }
        go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>
    /// A drag over the object: OnPress(true), OnDrag(delta) and OnPress(false).
    /// </summary>
    public static bool Drag(GameObject go, Vector2 delta)
    {
        if (!CanTouch(go))
        {
            return false;
        }
        BeginTouch(go);
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        currentTouch.delta = delta;
        go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        currentTouch.pos += delta;
        currentTouch.delta = Vector2.zero;
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>
    /// Only what the UI camera's ray can hit: an active object whose collider (if any) is enabled.
    /// </summary>
    private static bool CanTouch(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        // A disabled button's collider is off.
        UIImageButton button = go.GetComponent<UIImageButton>();
        if (button != null && !button.isEnabled)
        {
            return false;
        }
        Collider col = go.GetComponent<Collider>();
        return col == null || col.enabled;
    }

    /// <summary>
    /// The touch starts at the object's screen position, as seen by the UI camera.
    /// </summary>
    private static void BeginTouch(GameObject go)
    {
        Camera cam = mainCamera;
        if (cam == null)
        {
            cam = Camera.main;
        }
        currentTouch.pos = cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        currentTouch.delta = Vector2.zero;
    }
}
