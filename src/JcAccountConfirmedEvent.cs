/*
 * Parameterless UnityEvent subclass, giving listeners a concrete type that Unity can serialize.
 */
using UnityEngine;
using UnityEngine.Events;

public class JcAccountConfirmedEvent : UnityEvent
{
}
