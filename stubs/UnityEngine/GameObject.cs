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

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            tr = new Transform { go = this };
            components.Add(tr);
            if (!asset) Engine.objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, while Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws an exception for a tag not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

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
                if (GetComponent(req.type) == null) AddComponent(req.type);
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

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        // Depth first; inactive objects only when asked for.
        IEnumerable<Component> InChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) yield return c;
            foreach (var child in tr.children.ToArray())
                foreach (var c in child.gameObject.InChildren(includeInactive)) yield return c;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().ToArray(); }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = tr; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components.OfType<T>()) return c;
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, options); }

        // Active objects only; "a/b" matches by path, "/a/b" from a root.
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
    }
}
