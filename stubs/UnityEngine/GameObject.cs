// Stand-in for Unity's GameObject: components, active state, lookup and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform tr;
        bool active = true;
        internal bool isAsset;          // a prefab template (Resources placeholder): never in the scene, never runs
        internal bool building;         // being cloned: not active until Instantiate finishes
        internal bool dontDestroyOnLoad;
        internal int sceneHandle;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            tr = new Transform { go = this };
            components.Add(tr);
            if (!asset) Engine.Register(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) { return this.tag == tag; }
        public bool isStatic { get; set; }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(sceneHandle); } }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !isAsset && !building && !destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }

        internal void SetActiveQuiet(bool value) { active = value; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.HierarchyChanged(this, was);
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (!isAsset) Engine.behaviours.Add(mb);
                if (activeInHierarchy) mb.AwakeAndEnable();
            }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }

        IEnumerable<Component> InChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) yield return c;
            foreach (var child in tr.children.ToArray())
                foreach (var c in child.gameObject.InChildren(includeInactive)) yield return c;
        }
        IEnumerable<Component> InParent(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) yield return c;
        }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return InChildren(includeInactive).FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().FirstOrDefault(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return InChildren(includeInactive).Where(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(InChildren(includeInactive).OfType<T>()); }
        public Component GetComponentInParent(Type type) { return InParent(false).FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return InParent(includeInactive).OfType<T>().FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return InParent(includeInactive).OfType<T>().ToArray(); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(new[] { this }, methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Engine.SendMessage(InChildren(false).Select(c => c.gameObject).Distinct(), methodName, parameter, options);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var chain = new List<GameObject>();
            for (var t = tr; t != null; t = t.parent) chain.Add(t.gameObject);
            Engine.SendMessage(chain, methodName, value, options);
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        // Find: active objects only; "a/b" matches by path, "/a/b" from a root.
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                var t = go.tr;
                int i = parts.Length - 1;
                for (; i >= 0 && parts[i].Length > 0 && t != null; i--, t = t.parent)
                    if (t.name != parts[i]) break;
                if (i < 0 || parts[i].Length == 0 && (!rooted || t == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}
