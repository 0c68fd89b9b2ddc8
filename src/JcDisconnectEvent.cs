/*
 * UnityEvent subclass carrying one bool argument, concrete so Unity can serialize it.
 */
using UnityEngine;
using UnityEngine.Events;

public class JcDisconnectEvent : UnityEvent<bool>
{
}
