using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Event listener used by UI elements, using named C# delegates.
/// </summary>

[AddComponentMenu("NGUI/Internal/Event Listener")]
public class UIEventListener : MonoBehaviour
{
    static Dictionary<GameObject, UIEventListener> listeners = new Dictionary<GameObject, UIEventListener>();

	/// <summary>
	/// Generic parameter that's carried with the GameObject.
	/// </summary>
	
	public object parameter;

    private static Dictionary<string, int> nameCounts;

	/// <summary>
	/// Delegate used for the OnSubmit event.
	/// </summary>
	
	public VoidDelegate onSubmit;

    /// <summary>
    /// Delegates keep duplicates, so registering the same handler twice makes it run twice per
    /// click.
    /// </summary>
    public void RegisterClick(VoidDelegate fun)
    {
        if (onClick == null)
        {
            onClick = fun;
        }
        else
        {
            onClick += fun;
        }
    }

    public void RegisterDoubleClick(VoidDelegate fun) 
    {
        if (onDoubleClick == null) 
        {
            onDoubleClick = fun;
        }
        else 
        {
            onDoubleClick += fun;
        }
    }
    
    public void RegisterHover(BoolDelegate fun)
    {
        if (onHover == null)
        {
            onHover = fun;
        }
        else
        {
            onHover += fun;
        }
    }

    public void RegisterPress(BoolDelegate fun)
    {
        if (onPress == null)
        {
            onPress = fun;
        }
        else
        {
            onPress += fun;
        }
    }

    public void RegisterSelect(BoolDelegate fun)
    {
        if (onSelect == null)
        {
            onSelect = fun;
        }
        else
        {
            onSelect += fun;
        }
    }

    public void RegisterScroll(FloatDelegate fun)
    {
        if (onScroll == null)
        {
            onScroll = fun;
        }
        else
        {
            onScroll += fun;
        }
    }

    public void RegisterDrag(VectorDelegate fun)
    {
        if (onDrag == null)
        {
            onDrag = fun;
        }
        else
        {
            onDrag += fun;
        }
    }

    public void RegisterDrop(ObjectDelegate fun)
    {
        if (onDrop == null)
        {
            onDrop = fun;
        }
        else
        {
            onDrop += fun;
        }
    }

    public void RegisterInput(StringDelegate fun)
    {
        if (onInput == null)
        {
            onInput = fun;
        }
        else
        {
            onInput += fun;
        }
    }

    public void RegisterKey(KeyCodeDelegate fun)
    {
        if (onKey == null)
        {
            onKey = fun;
        }
        else
        {
            onKey += fun;
        }
    }

    public void OnSubmit()
    {
        if (onSubmit != null)
        {
            onSubmit(gameObject);
        }
    }

    /// <summary>
    /// Delegate used for the OnClick event.
    /// </summary>
	
	public VoidDelegate onClick;

    /// <summary>
    /// Invoked by name as a Unity message. Handlers receive this listener's own GameObject, not the
    /// sender.
    /// </summary>
    public void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
	
	/// <summary>
	/// Delegate used for the OnDoubleClick event.
	/// </summary>
	
	public VoidDelegate onDoubleClick;

    public void OnDoubleClick()
    {
        if (onDoubleClick != null)
        {
            onDoubleClick(gameObject);
        }
    }

    /// <summary>
    /// Delegate used for the OnHover event.
    /// </summary>
	
	public BoolDelegate onHover;

    public void OnHover(bool isOver)
    {
        if (onHover != null)
        {
            onHover(gameObject, isOver);
        }
    }

    /// <summary>
    /// Delegate used for the OnPress event.
    /// </summary>

    public BoolDelegate onPress;

    public void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    /// <summary>
    /// Delegate to be used for the OnSelect event.
    /// </summary>
	
	public BoolDelegate onSelect;

    public void OnSelect(bool selected)
    {
        if (onSelect != null)
        {
            onSelect(gameObject, selected);
        }
    }

    /// <summary>
    /// Delegate to be used for the OnScroll event.
    /// </summary>
	
	public FloatDelegate onScroll;

    public void OnScroll(float delta)
    {
        if (onScroll != null)
        {
            onScroll(gameObject, delta);
        }
    }

    /// <summary>
    /// Delegate used for the OnDrag event.
    /// </summary>
	
	public VectorDelegate onDrag;

    public void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }

    /// <summary>
    /// Delegate used for the OnDrop event.
    /// </summary>

    public ObjectDelegate onDrop;

    public void OnDrop(GameObject go)
    {
        if (onDrop != null)
        {
            onDrop(gameObject, go);
        }
    }

    /// <summary>
    /// Delegate used for the OnInput event.
    /// </summary>
    
    public StringDelegate onInput;

    public void OnInput(string text)
    {
        if (onInput != null)
        {
            onInput(gameObject, text);
        }
    }

    /// <summary>
    /// Delegate used for the OnKey event.
    /// </summary>
    
    public KeyCodeDelegate onKey;

    public void OnKey(KeyCode key)
    {
        if (onKey != null)
        {
            onKey(gameObject, key);
        }
    }

    /// <summary>
    /// Invokes the delegate registered for the named event.
    /// Any other event name is sent as a message over to the game object.
    /// </summary>

    public void Notify(string funcName, object payload)
    {
        switch (funcName)
        {
            // Each payload is unboxed to the exact type the delegate takes, so a wrong type or a
            // null for a value type throws. The cast runs only when a handler is set, so a bad
            // payload goes unnoticed until one is added.
            case "OnSubmit": if (onSubmit != null) onSubmit(gameObject); break;
            case "OnClick": if (onClick != null) onClick(gameObject); break;
            case "OnDoubleClick": if (onDoubleClick != null) onDoubleClick(gameObject); break;
            case "OnHover": if (onHover != null) onHover(gameObject, (bool)payload); break;
            case "OnPress": if (onPress != null) onPress(gameObject, (bool)payload); break;
            case "OnSelect": if (onSelect != null) onSelect(gameObject, (bool)payload); break;
            case "OnScroll": if (onScroll != null) onScroll(gameObject, (float)payload); break;
            case "OnDrag": if (onDrag != null) onDrag(gameObject, (Vector2)payload); break;
            case "OnDrop": if (onDrop != null) onDrop(gameObject, (GameObject)payload); break;
            case "OnInput": if (onInput != null) onInput(gameObject, (string)payload); break;
            case "OnKey": if (onKey != null) onKey(gameObject, (KeyCode)payload); break;
            default:
                {
                    // DontRequireReceiver keeps an unhandled name from raising an error.
                    gameObject.SendMessage(funcName, payload, SendMessageOptions.DontRequireReceiver);
                    break;
                }
        }
    }

    /// <summary>
    /// Forwards the event to the listener registered for the game object.
    /// Without one, the message is sent over to the game object itself.
    /// </summary>
    
    public static void Notify(GameObject go, string funcName, object payload)
    {
        // Unity's overloaded == also treats a destroyed GameObject as null here.
        if (go == null) return;

        // Only listeners whose Awake has run are found here. A listener on an object that has
        // never been active is skipped, and the message goes straight to the object.
        if (listeners.ContainsKey(go))
        {
            UIEventListener listener = listeners[go];
            // Once a listener is registered, the names it knows are consumed even without a
            // handler, so other scripts on the object never get them through this path. Unknown
            // names still reach the object through the default branch.
            listener.Notify(funcName, payload);
        }
        else
        {
            go.SendMessage(funcName, payload, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Awake()
    {
        // Add throws if this GameObject already has a key, so a second UIEventListener on the same
        // object fails here. Get reuses an existing component to keep one listener per object.
        listeners.Add(gameObject, this);
    }

    void OnDestroy()
    {
        // A destroyed object's entry goes, so the map does not keep it and its handlers alive.
        listeners.Remove(gameObject);
    }

    /// <summary>
    /// Get or add an event listener to the specified game object.
    /// </summary>
	
	static public UIEventListener Get (GameObject go)
	{
		// If the object is active, AddComponent runs Awake right away, so the new listener is
		// registered before it is returned.
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

    /// <summary>
    /// In every delegate, the first argument is the GameObject the listener sits on.
    /// </summary>
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    /// <summary>
    /// draggedObject is the object passed to OnDrop, meaning the one dropped onto this element.
    /// </summary>
    public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);
    public delegate void StringDelegate(GameObject go, string text);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);
}
