using System;
using System.Collections.Generic;

namespace dependency
{
    /// <summary>
    /// A registry of objects by their type and a name, so parts of a scene find each other without
    /// inspector links.
    /// </summary>
    public static class DependencyInjectionExt
    {
        static readonly Dictionary<KeyValuePair<Type, string>, object> registry = new Dictionary<KeyValuePair<Type, string>, object>();

        /// <summary>
        /// Registers under the static type T; a later registration of the same type and name wins.
        /// </summary>
        public static void RegisterDependency<T>(this T obj, string name)
        {
            registry[new KeyValuePair<Type, string>(typeof(T), name)] = obj;
        }

        /// <summary>
        /// Only the object registered under the type and name is removed.
        /// </summary>
        public static void UnregisterDependency<T>(this T obj, string name)
        {
            var key = new KeyValuePair<Type, string>(typeof(T), name);
            object registered;
            if (registry.TryGetValue(key, out registered) && ReferenceEquals(registered, obj))
                registry.Remove(key);
        }

        /// <summary>
        /// A missing object throws when required; otherwise it is null.
        /// </summary>
        public static T ResolveType<T>(this object caller, string name, bool required = true) where T : class
        {
            object registered;
            if (registry.TryGetValue(new KeyValuePair<Type, string>(typeof(T), name), out registered) && !IsDestroyed(registered))
                return (T)registered;
            if (required)
                throw new KeyNotFoundException("No " + typeof(T).Name + " registered as \"" + name + "\"");
            return null;
        }

        static bool IsDestroyed(object obj)
        {
            var unityObject = obj as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && !unityObject;
        }
    }
}
