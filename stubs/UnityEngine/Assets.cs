// Stand-in for Unity's asset types: ScriptableObject, TextAsset, Texture, Texture2D, AudioClip, Mesh.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Created();
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(string className) { return CreateInstance(Resources.FindType(className, typeof(ScriptableObject))); }

        internal void Created()
        {
            foreach (var message in new[] { "Awake", "OnEnable" })
            {
                var m = Engine.FindMethod(GetType(), message);
                if (m != null) Engine.Invoke(this, m, null);
            }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Pixels are kept as Color32; EncodeToPNG writes a real PNG of them.
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
        internal Texture2D() : this(2, 2) { }
        public byte[] EncodeToPNG() { return Png.Encode(width, height, pixels); }
    }

    public sealed class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }
}
