/*
 * Invokes an action only when it is not null.
 */
using System;

public static class ActionExtensions
{
    public static void SafetyInvoke(this Action action)
    {
        if (action != null)
            action();
    }

    public static void SafetyInvoke<T>(this Action<T> action, T arg)
    {
        if (action != null)
            action(arg);
    }
}
