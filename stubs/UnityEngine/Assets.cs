// Stand-in for Unity's asset types: ScriptableObject, TextAsset, Texture, Texture2D, AudioClip, Mesh.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        internal static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Created();
            return so;
        }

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
        internal TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class Texture : Object { }

    // A blank texture: transparent pixels (2x2 unless sized); EncodeToPNG writes a real PNG of them.
    public class Texture2D : Texture
    {
        readonly int width = 2, height = 2;
        readonly Color32[] pixels = new Color32[4];
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
        public byte[] EncodeToPNG() { return Png.Encode(width, height, pixels); }
    }

    public sealed class AudioClip : Object { }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Unlike Unity, whose mesh getters return a fresh copy, these auto-properties hand back
        /// the very array that was set, so editing it in place changes the mesh.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
    }
}
