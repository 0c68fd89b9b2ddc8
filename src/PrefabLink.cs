/*
 * Instantiates a prefab, or its Tricolor alternative, when the component wakes. Prefabs whose name
 * appears in singletones are shared: every link for that name raises a reference count, the first
 * one creates the object, and the most recently enabled link parents it through enableStack. When
 * that link disables, the previous link in the stack takes the object back during LateUpdate. Any
 * other prefab gets a private copy under this transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabLink : MonoBehaviour
{
    [SerializeField]
    private GameObject _prefab;
    private GameObject _overridedPrefab;
    [Tooltip("Detect tricolor or GS group platform")]
    [SerializeField]
    List<PrefabLinkByAlternativeEvent> AlternativePrefabs;

	/// <summary>
	/// Shared state for one singleton prefab name: the live object, how many links hold it, a
	/// pending parent, and the enabled link transforms in enable order.
	/// </summary>
	class Instance
	{
		public GameObject obj;
		public int refCount = 0;
		public Transform newParent;
		public List<Transform> enableStack = new List<Transform>();

		/// <summary>
		/// When the count drops to zero, the object reference and stack are cleared, so the next
		/// Awake instantiates a fresh copy.
		/// </summary>
		public void DelRef()
		{
			if (--refCount <= 0)
			{
				obj = null;
				enableStack.Clear();
			}
		}
	}

    private GameObject OverridedPrefab
    {
        get 
        {
            if (_overridedPrefab == null)
            {
                _overridedPrefab = GetOverridedPrefab();
            }

            return _overridedPrefab; 
        }
        set 
        {
            if (_overridedPrefab == null)
            {
                _overridedPrefab = GetOverridedPrefab();
            }

            _overridedPrefab = value; 
        }
    }

    static Dictionary<string, Instance> singletones = new Dictionary<string, Instance>()
	{
        { "TopInfoDesk", new Instance() },
        { "TRICOLOR_TopInfoDesk", new Instance() },
        { "tvOSControl", new Instance() }
    };
	Instance singletoneRef;
	public static bool ForcedDisabledRefs = false;

    /// <summary>
    /// The first alternative tagged Tricolor wins; with none, the serialized prefab is used.
    /// </summary>
    private GameObject GetOverridedPrefab()
    {
        var found = AlternativePrefabs.Find(alternative => alternative.AlternativeEvent == AlternativeEvent.Tricolor);

        return found != null ? found.PrefabLink : _prefab;
    }

	private void Awake()
	{
		if (ForcedDisabledRefs)
			return;

        if (singletones.TryGetValue(OverridedPrefab.name, out singletoneRef))
		{
			++singletoneRef.refCount;

			if (singletoneRef.obj == null)
			{
                singletoneRef.obj = Instantiate(OverridedPrefab);
                singletoneRef.obj.name = OverridedPrefab.name;
				singletoneRef.obj.SetActive(true);
			}
		} else
		{
            // The copy takes over this object's local scale, rotation and position, and this
            // transform is reset to identity so the placement is not applied twice.
            var go = Instantiate(OverridedPrefab);
            go.name = OverridedPrefab.name;
			go.transform.parent        = transform;
			go.transform.localScale    = transform.localScale;
			go.transform.localRotation = transform.localRotation;
			go.transform.localPosition = transform.localPosition;
			transform.localScale       = Vector3.one;
			transform.localRotation    = Quaternion.identity;
			transform.localPosition    = Vector3.zero;
			go.SetActive(true);

			// The search includes the new copy's particle renderers, since the copy is now
			// parented here.
			foreach (var psr in GetComponentsInChildren<ParticleSystemRenderer>())
			{
				psr.gameObject.AddComponent<ParticleSystemOptimizer>();
			}
		}

	}
    
	/// <summary>
	/// Places the shared object at the origin of trs with unit scale and clears any pending
	/// handover.
	/// </summary>
	void SetTransform(Instance instance, Transform trs)
	{
		instance.obj.transform.parent        = trs;
		instance.obj.transform.localScale    = Vector3.one;
		instance.obj.transform.localRotation = Quaternion.identity;
		instance.obj.transform.localPosition = Vector3.zero;
		instance.newParent = null;

		// trick for ParticleEmit
		instance.obj.SetActive(false);
        instance.obj.SetActive(true);
	}

	private void OnEnable()
	{
		if (singletoneRef != null)
		{
			// A transform already in the stack is moved to the top rather than listed twice.
			if (singletoneRef.enableStack.Contains(transform))
			{
				Debug.LogWarning("Duplicated transform!");
				singletoneRef.enableStack.Remove(transform);
			}

			singletoneRef.enableStack.Add(transform);
			SetTransform(singletoneRef, transform);
		}
	}

	private void LateUpdate()
	{
		if (singletoneRef != null && singletoneRef.newParent)
		{
			SetTransform(singletoneRef, singletoneRef.newParent);
			singletoneRef.newParent = null;
		}
	}

	private void OnDisable()
	{
        if (singletoneRef != null)
		{
            // Only the top link hands the object over; removing a lower entry leaves the object
            // where it is.
            bool isLast = singletoneRef.enableStack.Last() == transform;

            singletoneRef.enableStack.Remove(transform);

            if (isLast && singletoneRef.enableStack.Count > 0)
            {
                // The handover is deferred: whichever link sharing this Instance runs LateUpdate
                // next applies it.
                singletoneRef.newParent = singletoneRef.enableStack.Last();
            }
		}
	}

	private void OnDestroy()
	{
		if (singletoneRef != null)
		{
			singletoneRef.DelRef();
		}
	}
}

[Serializable]
public class PrefabLinkByAlternativeEvent
{
    public AlternativeEvent AlternativeEvent;
    public GameObject PrefabLink;
}
