using UnityEngine.Events;

/// <summary>
/// Serializable-by-Unity event carrying the unread count as a long.
/// </summary>
public class JcMailCountUpdateEvent : UnityEvent<long>
{}
