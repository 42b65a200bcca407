// Stand-in for the NGUI UI library's event plumbing: EventDelegate callbacks, UIButton's click list, UIEventTrigger's press lists,
// and UICamera, through which the host delivers input messages (OnClick, OnPress, OnDrag...) to objects.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback to run later: either a delegate, or a method (any access, no parameters) named on a
/// target behaviour.
/// </summary>
public class EventDelegate
{
    /// <summary>
    /// A parameterless callback.
    /// </summary>
    public delegate void Callback ();

    /// <summary>
    /// Behaviour whose method methodName is called, when there is no delegate.
    /// </summary>
    public MonoBehaviour target;

    /// <summary>
    /// Name of the method called on target.
    /// </summary>
    public string methodName;

    Callback mCallback;

    public EventDelegate (Callback call)
    {
        mCallback = call;
    }

    public EventDelegate (MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    /// <summary>
    /// Runs the callback, or calls methodName on target. Returns false when there was nothing to call
    /// (no delegate, and no target or no such method).
    /// </summary>
    public bool Execute ()
    {
        if (mCallback != null)
        {
            mCallback ();
            return true;
        }

        if (target == null || string.IsNullOrEmpty (methodName))
        {
            return false;
        }

        MethodInfo method = FindMethod (target.GetType (), methodName);
        if (method == null)
        {
            return false;
        }
        method.Invoke (target, null);
        return true;
    }

    /// <summary>
    /// A parameterless instance method of that name, of any access, on the type or its bases.
    /// </summary>
    static MethodInfo FindMethod (System.Type type, string name)
    {
        for (System.Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            if (m != null)
            {
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs every delegate of the list in order.
    /// </summary>
    public static void Execute (List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Execute ();
        }
    }

    /// <summary>
    /// Appends a delegate for the callback to the list and returns it.
    /// </summary>
    public static EventDelegate Add (List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = new EventDelegate (callback);
        list.Add (del);
        return del;
    }
}

/// <summary>
/// A clickable button: runs its onClick delegates when it receives OnClick while enabled.
/// </summary>
public class UIButton : MonoBehaviour
{
    /// <summary>
    /// Run on each click.
    /// </summary>
    public List<EventDelegate> onClick = new List<EventDelegate> ();

    protected void OnClick ()
    {
        if (enabled)
        {
            EventDelegate.Execute (onClick);
        }
    }
}

/// <summary>
/// Runs its onPress delegates when pressed and its onRelease delegates when released.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate> ();
    public List<EventDelegate> onRelease = new List<EventDelegate> ();

    void OnPress (bool pressed)
    {
        EventDelegate.Execute (pressed ? onPress : onRelease);
    }
}

/// <summary>
/// The UI event source. Input itself comes from the host, which hands each message to Notify.
/// </summary>
public class UICamera : MonoBehaviour
{
    /// <summary>
    /// While set, no events are delivered.
    /// </summary>
    public static bool ignoreAllEvents = false;

    /// <summary>
    /// Sends the message funcName with obj to every behaviour on go, as NGUI sends OnClick,
    /// OnPress(bool), OnDrag(Vector2), OnDragStart, OnDragOver(GameObject), OnDragOut(GameObject),
    /// OnDragEnd and OnDrop(GameObject). A method without a parameter is called without it. Nothing
    /// is sent while ignoreAllEvents is set or when go is missing or inactive.
    /// </summary>
    public static void Notify (GameObject go, string funcName, object obj)
    {
        if (ignoreAllEvents || go == null || !go.activeInHierarchy)
        {
            return;
        }
        go.SendMessage (funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
