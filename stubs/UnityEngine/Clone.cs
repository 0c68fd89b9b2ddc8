// Stand-in for Unity's Instantiate (a copy of serialized fields with references into the copied tree remapped)
// and the blank placeholders given to null serialized references of host-built and placeholder objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Serialized
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Unity's rule: public or [SerializeField], not [NonSerialized], not static/readonly, of a serializable type.
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        yield return f;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Unlike Unity, which serializes no nested containers, this accepts jagged arrays and
            // lists of lists or arrays, because the element type goes through the same test.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            // Any struct passes here. Unity, however, serializes only its own structs and those
            // marked [Serializable], so a field of a plain struct is copied by Instantiate here
            // but keeps its default in a Unity clone.
            return t.IsValueType || t.IsSerializable && !t.IsGenericType;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            var copy = CloneTree(srcGo, map, made);
            copy.name = srcGo.name + "(Clone)";
            if (parent != null)
            {
                if (worldStays) { copy.transform.position = srcGo.transform.position; copy.transform.rotation = srcGo.transform.rotation; }
                copy.transform.SetParent(parent, worldStays);
            }
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var pair in map.ToArray())
            {
                var c = pair.Key as Component;
                if (c != null && !(c is Transform)) CopyFields(c, pair.Value, map);
            }
            foreach (var go in made) go.building = false;
            Engine.HierarchyChanged(copy, false);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
        {
            var dst = new GameObject(src.name, false) { building = true, layer = src.layer, tag = src.tag };
            made.Add(dst);
            dst.SetActiveQuiet(src.activeSelf);
            var t = dst.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            map[src] = dst;
            map[src.transform] = t;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = dst;
                dst.components.Add(n);
                if (n is MonoBehaviour) Engine.behaviours.Add((MonoBehaviour)n);
                if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                map[c] = n;
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map, made).transform.SetParent(t, false);
            return dst;
        }

        // Scripts: their serialized fields. Engine components (this assembly): all their own fields.
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            var receiver = src as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnBeforeSerialize();
            IEnumerable<FieldInfo> fields = Serialized.Fields(src.GetType());
            if (src.GetType().Assembly == typeof(Object).Assembly)
                fields = src.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.DeclaringType != typeof(Object) && f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(Behaviour) && f.DeclaringType != typeof(MonoBehaviour) && !f.IsInitOnly);
            foreach (var f in fields) f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            if (dst is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)dst).OnAfterDeserialize();
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null) { Object r; return map.TryGetValue(o, out r) ? r : o; }
            var type = v.GetType();
            // A struct is returned boxed as it is, so any list, array or class inside it stays
            // shared with the source. Past depth 8, every object is shared as well. Unity does not
            // share such objects between an original and its clone.
            if (type.IsValueType || v is string || depth > 8) return v;
            var array = v as Array;
            if (array != null)
            {
                var a = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < a.Length; i++) a.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return a;
            }
            var list = v as IList;
            if (list != null)
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in list) l.Add(CloneValue(e, map, depth + 1));
                return l;
            }
            // As for scripts, a serializable class is told before it is read and after it is written.
            var receiver = v as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnBeforeSerialize();
            var copy = New(type);
            foreach (var f in Serialized.Fields(type)) f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
            if (copy is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)copy).OnAfterDeserialize();
            return copy;
        }

        internal static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
        }

        static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)New(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
            }
            else copy = original.ShallowClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }

    internal static class Placeholders
    {
        // Every script under root gets a blank child per null serialized Object reference (one level).
        internal static void Fill(GameObject root)
        {
            foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                Fill(mb);
        }

        internal static void Fill(MonoBehaviour mb)
        {
            foreach (var f in Serialized.Fields(mb.GetType()))
            {
                var t = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(t)) { f.SetValue(mb, Deserialized(f.GetValue(mb), t, 0)); continue; }
                if (t.IsAbstract || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || (Object)f.GetValue(mb) != null) continue;
                var blank = Blank(t, f.Name, mb.transform);
                if (blank != null) f.SetValue(mb, blank);
            }
        }

        // As after Unity's deserialization: strings, lists, arrays and serializable classes are never null.
        static object Deserialized(object v, Type t, int depth)
        {
            if (v != null || t.IsValueType || depth > 7) return v;
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            v = Cloner.New(t);
            if (!(v is IList))
                foreach (var f in Serialized.Fields(t))
                    if (!typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(v, Deserialized(f.GetValue(v), f.FieldType, depth + 1));
            return v;
        }

        internal static Object Blank(Type t, string name, Transform parent)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var go = new GameObject(name, parent != null && parent.gameObject.isAsset);
                if (parent != null) go.transform.SetParent(parent, false);
                if (t == typeof(GameObject)) return go;
                return go.AddComponent(t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var so = ScriptableObject.CreateInstance(t);
                so.name = name;
                return so;
            }
            var asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }
    }
}
