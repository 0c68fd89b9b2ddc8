using UnityEngine;

/// <summary>
/// instance is the first awake component of the type, null when there is none.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    public static T instance { get; private set; }

    protected virtual void Awake()
    {
        if (instance == null)
            instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
