// Stand-in for NGUI's EventDelegate: a callback (or a target's method by name) kept in the widgets' event lists.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Serialized as NGUI's: a prefab's target and method name are copied by Instantiate, a code callback is not.
[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public bool oneShot;

    Callback mCallback;
    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool isValid
    {
        get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (!isValid) return false;
        // Only a parameterless method is looked up here, whereas NGUI's EventDelegate can also
        // call target methods that take parameters through its Parameter list.
        MethodInfo method = mTarget.GetType().GetMethod(mMethodName,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
        if (method == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        method.Invoke(mTarget, null);
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj is Callback) return mCallback != null && mCallback.Equals(obj);
        EventDelegate del = obj as EventDelegate;
        if (del == null) return false;
        if (mCallback != null) return mCallback.Equals(del.mCallback);
        return mTarget == del.mTarget && mMethodName == del.mMethodName;
    }

    public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode(); }

    /// <summary>Runs every valid delegate of the list; one-shot ones are removed first. A delegate the callbacks remove meanwhile does not run.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del == null || !list.Contains(del)) continue;
            if (del.oneShot) list.Remove(del);
            if (del.isValid) del.Execute();
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list != null)
            foreach (EventDelegate del in list)
                if (del != null && del.isValid) return true;
        return false;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        return Add(list, callback);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
    {
        foreach (EventDelegate del in list)
            if (del != null && del.Equals(callback)) return del;
        EventDelegate added = new EventDelegate(callback);
        added.oneShot = oneShot;
        list.Add(added);
        return added;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Equals(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
