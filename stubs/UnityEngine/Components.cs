// Stand-in for Unity's built-in components used by the scripts: Animation, Animator, AnimationCurve, Camera, AudioSource, Renderer, MeshFilter.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    // Plays a clip for its length (a blank clip is 0 s long, so it ends at once).
    public sealed class Animation : Behaviour, IEnumerable<AnimationClip>
    {
        readonly List<AnimationClip> clips = new List<AnimationClip>();
        AnimationClip playing;
        float endTime;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return playing != null && Time.time < endTime; } }
        public bool IsPlaying(string name) { return isPlaying && playing.name == name; }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            var c = clip != null && clip.name == animation ? clip : clips.Find(x => x.name == animation);
            if (c == null) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            playing = c;
            endTime = Time.time + c.length;
            return true;
        }
        public void Stop() { playing = null; }
        public void AddClip(AnimationClip c, string newName) { c.name = newName; clips.Add(c); }
        public IEnumerator<AnimationClip> GetEnumerator() { return clips.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return clips.GetEnumerator(); }
    }

    // Holds its parameters; no state machine runs.
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    // Hermite curve through its keys, clamped at the ends.
    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time) continue;
                float dt = b.time - a.time, s = dt > 0f ? (t - a.time) / dt : 1f, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float endTime = -1f;
        public AudioClip clip { get; set; }
        public bool isPlaying { get { return clip != null && Time.time < endTime; } }
        public void Play() { endTime = Time.time + (clip != null ? clip.length : 0f); }
        public void Stop() { endTime = -1f; }
    }

    public class Material : Object
    {
        public int renderQueue { get; set; } = 2000;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; } = new Material();
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class ParticleSystemRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }
}
