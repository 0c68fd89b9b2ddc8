// Stand-in for Unity's built-in components used by the scripts: Animation, Animator, AnimationCurve, Camera, AudioSource, AudioListener, Renderer, MeshFilter.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    // Plays its clip for the clip's length (a blank clip is 0 s long, so it ends at once).
    public sealed class Animation : Behaviour
    {
        AnimationClip playing;
        float endTime;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return playing != null && Time.time < endTime; } }
        public bool IsPlaying(string name) { return isPlaying && playing.name == name; }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            if (clip == null || clip.name != animation) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            playing = clip;
            endTime = Time.time + clip.length;
            return true;
        }
        public void Stop() { playing = null; }
    }

    // Holds its parameters; no state machine runs.
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }
    }

    [System.Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
    }

    // Hermite curve through its keys, clamped at the ends.
    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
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
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        // Viewport (0..1, z = distance ahead) to world, through the camera's transform (scale ignored).
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            float half = orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            var local = new Vector3((p.x * 2f - 1f) * half * aspect, (p.y * 2f - 1f) * half, p.z);
            return transform.position + transform.rotation * local;
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
    }

    // The master volume: kept, as there is no audio device to apply it to.
    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    // There is no audio device: Play makes no sound.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public void Play() { }
    }

    public class Material : Object
    {
        public int renderQueue { get; set; } = 2000;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; } = new Material();
    }

    public class ParticleSystemRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }
}
