/*
 * Lazily creates one GameObject named "JcServices" that survives scene loads. Unity's null check
 * also rebuilds it after the object has been destroyed.
 */
using UnityEngine;

public class JcServiceContainer : MonoBehaviour
{
    static GameObject _gameObject;

    public static GameObject GameObject
    {
        get
        {
            if (_gameObject == null)
            {
                _gameObject = new GameObject("JcServices");
                DontDestroyOnLoad(_gameObject);
            }
            return _gameObject;
        }
    }
}
