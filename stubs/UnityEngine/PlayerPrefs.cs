// Stand-in for Unity's PlayerPrefs: a JSON file "PlayerPrefs.json" in Application.persistentDataPath, read on first use, written by Save and on quit.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Calls from any thread are serialized by this lock, whereas Unity's PlayerPrefs can only
        /// be called from the main thread and throws elsewhere.
        /// </summary>
        static readonly object gate = new object();
        static Dictionary<string, JValue> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JValue> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JValue>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JValue>();
                return values;
            }
        }

        internal static void Forget() { lock (gate) values = null; }

        static T Get<T>(string key, T defaultValue, JTokenType kind)
        {
            lock (gate)
            {
                JValue v;
                return Values.TryGetValue(key, out v) && v.Type == kind ? v.ToObject<T>() : defaultValue;
            }
        }
        static void Set(string key, JValue value) { lock (gate) Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue, JTokenType.Integer); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue, JTokenType.Float); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue, JTokenType.String); }
        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetFloat(string key, float value) { Set(key, new JValue((double)value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value)); }
        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) Values.Remove(key); }
        public static void DeleteAll() { lock (gate) Values.Clear(); }

        public static void Save()
        {
            lock (gate)
            {
                if (values != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }
}
