// Stand-in for Unity's Resources: assets read from files under Engine.ResourcesPath, blank placeholders for the rest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".xml", ".csv", ".bytes", ".json" };

        // Engine.Reset: a new run, in which the settings assets loaded before are gone (a held one reads as null).
        internal static void ClearCache()
        {
            lock (cache)
            {
                foreach (var asset in cache.Values)
                    if (asset is ScriptableObject) asset.destroyed = true;
                cache.Clear();
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // <path>.json: a ScriptableObject (type from the request or the JSON's "m_Script" class name);
        // <path>.txt|.xml|.csv|.bytes: a TextAsset; otherwise a blank placeholder prefab or asset.
        public static Object Load(string path, Type systemTypeInstance)
        {
            lock (cache)
            {
                var key = systemTypeInstance.FullName + ":" + path;
                Object found;
                if (cache.TryGetValue(key, out found) && found != null) return found;
                found = Read(path, systemTypeInstance);
                if (found != null) cache[key] = found;
                return found;
            }
        }

        /// <summary>
        /// Returns an operation that is already done and frees nothing, whereas Unity unloads
        /// unreferenced assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.done = true;
            return op;
        }

        static Object Read(string path, Type type)
        {
            var file = Path.Combine(Engine.ResourcesPath, path);
            var name = Path.GetFileName(path);
            if (type != typeof(TextAsset) && File.Exists(file + ".json"))
            {
                var json = File.ReadAllText(file + ".json");
                var soType = type;
                if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                {
                    var script = (string)JObject.Parse(json)["m_Script"];
                    soType = script == null ? null : FindType(script, typeof(ScriptableObject));
                }
                if (soType == null || !type.IsAssignableFrom(soType)) return null;
                var so = (ScriptableObject)Cloner.New(soType);
                JsonUtility.FromJsonOverwrite(json, so);
                so.name = name;
                so.Created();
                return so;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (var ext in textExtensions)
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = name };
            if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            // For a path with no matching file, this stub builds a placeholder prefab, component
            // or blank asset, whereas Unity's Resources.Load returns null when nothing is found at
            // the path.
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = Engine.PrefabBuilder == null ? null : Engine.PrefabBuilder(path);
                var component = typeof(Component).IsAssignableFrom(type) ? type : FindType(name, typeof(Component));
                if (prefab == null)
                {
                    prefab = new GameObject(name, true);
                    if (component != null && !component.IsAbstract) prefab.AddComponent(component);
                }
                Placeholders.Fill(prefab);
                return typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
            }
            return type.IsAbstract ? null : Placeholders.Blank(type, name, null);
        }

        // A class of that exact name (or full name) over the loaded assemblies, deriving from baseType.
        internal static Type FindType(string name, Type baseType)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if ((t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t)) return t;
            }
            return null;
        }
    }
}
