// Stand-in for the Unity engine: rendering, animation, audio and 2D physics components and assets, kept as plain state holders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A sprite asset (a blank placeholder: there is no image data).</summary>
    public sealed class Sprite : Object
    {
    }

    /// <summary>Base of texture assets.</summary>
    public class Texture : Object
    {
    }

    /// <summary>A 2D texture asset (a blank placeholder).</summary>
    public sealed class Texture2D : Texture
    {
    }

    /// <summary>A shader; property names map to stable ids.</summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }
    }

    /// <summary>A material: a shader and the property values set on it.</summary>
    public class Material : Object
    {
        Dictionary<int, Color> m_Colors;
        Dictionary<int, float> m_Floats;

        /// <summary>A copy of source's shader and values (an empty material when source is null).</summary>
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            if (source.m_Colors != null) m_Colors = new Dictionary<int, Color>(source.m_Colors);
            if (source.m_Floats != null) m_Floats = new Dictionary<int, float>(source.m_Floats);
        }

        public Shader shader { get; set; }

        public void SetColor(int nameID, Color value) { (m_Colors ?? (m_Colors = new Dictionary<int, Color>()))[nameID] = value; }
        public void SetFloat(int nameID, float value) { (m_Floats ?? (m_Floats = new Dictionary<int, float>()))[nameID] = value; }
    }

    /// <summary>Mesh data; only the vertex colours are kept.</summary>
    public sealed class Mesh : Object
    {
        public Color32[] colors32 { get; set; } = new Color32[0];
    }

    /// <summary>Holds a mesh for a renderer.</summary>
    public sealed class MeshFilter : Component
    {
    }

    /// <summary>Base of renderers: enabled flag, material and sorting layer.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    /// <summary>Renders a mesh.</summary>
    public sealed class MeshRenderer : Renderer
    {
    }

    /// <summary>Renders a sprite with a tint colour.</summary>
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>A particle system; only the emission switch is kept.</summary>
    public sealed class ParticleSystem : Component
    {
        internal bool m_EmissionEnabled = true;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>Handle to the emission settings of a particle system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public bool enabled
            {
                get { return m_ParticleSystem.m_EmissionEnabled; }
                set { m_ParticleSystem.m_EmissionEnabled = value; }
            }
        }
    }

    /// <summary>Base of animation assets.</summary>
    public class Motion : Object
    {
    }

    /// <summary>An animation clip asset (a blank placeholder).</summary>
    public sealed class AnimationClip : Motion
    {
    }

    /// <summary>
    /// Animation state machine without a controller: Play or a trigger's transition sets a layer's
    /// current state. A state's name also serves as its tag.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<int, string> m_States = new Dictionary<int, string>();

        /// <summary>
        /// Stands in for the controller asset's transitions (set from the scene data): "Trigger>State"
        /// enters State on the base layer when Trigger is set, "1:Trigger>State" on layer 1; ">State"
        /// (or "1:>State") is the state the layer enters at start and after the animator is re-enabled.
        /// </summary>
        public List<string> transitions = new List<string>();

        /// <summary>
        /// Stands in for the clips' animation events (set from the scene data): "State@0.5:Function" or
        /// "State@0.5:Function(arg)" sends Function (arg as int, enum, float or string) to the scripts on
        /// this object once the base layer has been in State for 0.5 s.
        /// </summary>
        public List<string> events = new List<string>();
        internal string m_TimedState;
        internal float m_StateTime;
        internal int m_TimedFrame = -1;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        /// <summary>Sets the current state of layer (-1 means the base layer).</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_States[layer < 0 ? 0 : layer] = stateName;
            if (layer <= 0)
            {
                m_TimedFrame = -1;
            }
        }

        public void SetTrigger(string name)
        {
            foreach (string t in transitions)
            {
                int colon = t.IndexOf(':'), arrow = t.IndexOf('>');
                if (t.Substring(colon + 1, arrow - colon - 1) == name)
                {
                    m_States[colon < 0 ? 0 : int.Parse(t.Substring(0, colon))] = t.Substring(arrow + 1);
                }
            }
        }
        public void ResetTrigger(string name) { }
        public void SetBool(string name, bool value) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_States.TryGetValue(layerIndex, out string state))
            {
                string entry = transitions.Find(t => t.StartsWith((layerIndex == 0 ? "" : layerIndex + ":") + ">"));
                state = entry == null ? null : entry.Substring(entry.IndexOf('>') + 1);
            }
            return new AnimatorStateInfo(state);
        }
    }

    /// <summary>The current state of an animator layer.</summary>
    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name) { m_Name = name; }

        internal string stateName { get { return m_Name; } }

        public int shortNameHash { get { return m_Name == null ? 0 : Animator.StringToHash(m_Name); } }

        /// <summary>True when the state carries tag; in the stand-in a state's tag is its name.</summary>
        public bool IsTag(string tag) { return m_Name != null && m_Name == tag; }
    }

    /// <summary>An audio clip (a blank placeholder: one second of silence at 44100 Hz).</summary>
    public sealed class AudioClip : Object
    {
        AudioDataLoadState m_LoadState = AudioDataLoadState.Unloaded;

        public int frequency { get { return 44100; } }
        public int samples { get { return 44100; } }
        public float length { get { return (float)samples / frequency; } }
        public AudioDataLoadState loadState { get { return m_LoadState; } }

        public bool LoadAudioData() { m_LoadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { m_LoadState = AudioDataLoadState.Unloaded; return true; }
    }

    /// <summary>The audio system's clock, following the frame clock.</summary>
    public sealed class AudioSettings
    {
        public static double dspTime { get { return Time.time; } }
    }

    /// <summary>Plays a clip; a state holder (no sound is made).</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public float time { get; set; }

        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(time * clip.frequency); }
            set { time = clip == null ? 0f : (float)value / clip.frequency; }
        }

        public void Play() { }
        public void PlayScheduled(double time) { }
        public void SetScheduledEndTime(double time) { }
        public void Stop() { }
    }

    /// <summary>An orthographic camera at its transform's position, mapping screen pixels to world units.</summary>
    public sealed class Camera : Behaviour
    {
        Matrix4x4 m_ProjectionMatrix;
        bool m_CustomProjection;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    var cam = (Camera)o;
                    if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get { return 0.3f; } }
        public float farClipPlane { get { return 1000f; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_CustomProjection) return m_ProjectionMatrix;
                float w = orthographicSize * aspect;
                return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
            }
            set { m_ProjectionMatrix = value; m_CustomProjection = true; }
        }

        public void ResetProjectionMatrix() { m_CustomProjection = false; }

        float unitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width * 0.5f) * unitsPerPixel,
                c.y + (position.y - Screen.height * 0.5f) * unitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / unitsPerPixel + Screen.width * 0.5f,
                (position.y - c.y) / unitsPerPixel + Screen.height * 0.5f, position.z - c.z);
        }
    }

    /// <summary>Screen-space helpers for UI.</summary>
    public sealed class RectTransformUtility
    {
        /// <summary>With no camera (a screen-space overlay canvas) world and screen coincide.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }

    /// <summary>A 2D collider; the stand-in treats it as a point at its transform's position.</summary>
    public class Collider2D : Behaviour
    {
    }

    /// <summary>A 2D rigid body; a state holder (no simulation runs).</summary>
    public sealed class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
        public Vector2 velocity { get; set; }

        public void WakeUp() { }
    }

    /// <summary>2D physics queries.</summary>
    public class Physics2D
    {
        /// <summary>
        /// Fills results with the enabled colliders on layers in layerMask whose position lies within
        /// radius of point; returns how many were stored.
        /// </summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int count = 0;
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider2D)))
            {
                if (count >= results.Length) break;
                var col = (Collider2D)o;
                if (!col.isActiveAndEnabled || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                if (Vector2.Distance(col.transform.position, point) <= radius)
                {
                    results[count++] = col;
                }
            }
            return count;
        }
    }

    /// <summary>Settings for text measurement.</summary>
    public struct TextGenerationSettings
    {
    }

    /// <summary>Measures text with a fixed advance of 10 pixels per character and 20 pixels per line.</summary>
    public sealed class TextGenerator : IDisposable
    {
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int longest = 0;
            foreach (string line in (str ?? string.Empty).Split('\n'))
            {
                longest = Math.Max(longest, line.Length);
            }
            return longest * 10f;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return string.IsNullOrEmpty(str) ? 0f : str.Split('\n').Length * 20f;
        }

        public void Dispose() { }
    }

    /// <summary>A Java object reached through JNI: calls are recorded (Engine.androidCalls) and return defaults (Java objects as recording objects).</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;

        internal AndroidJavaObject(string className, bool record)
        {
            m_ClassName = className;
            if (record) Engine.RecordAndroidCall("new " + className);
        }

        public AndroidJavaObject(string className, params object[] args) : this(className, true) { }

        public void Call(string methodName, params object[] args) { Engine.RecordAndroidCall(m_ClassName + "." + methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Engine.RecordAndroidCall(m_ClassName + "." + methodName, args);
            return Result<ReturnType>(m_ClassName + "." + methodName + "()");
        }

        public void CallStatic(string methodName, params object[] args) { Engine.RecordAndroidCall(m_ClassName + "." + methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Engine.RecordAndroidCall(m_ClassName + "." + methodName, args);
            return Result<ReturnType>(m_ClassName + "." + methodName + "()");
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Engine.RecordAndroidCall(m_ClassName + "." + fieldName);
            return Result<FieldType>(m_ClassName + "." + fieldName);
        }

        /// <summary>A Java object result is a further recording object; any other result is default.</summary>
        static T Result<T>(string name)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name, false) : default(T);
        }

        public nint GetRawObject() { return 0; }

        public void Dispose() { }
    }

    /// <summary>A Java class reached through JNI (calls recorded, no native library).</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    /// <summary>Raw JNI calls (recorded, return defaults).</summary>
    public sealed class AndroidJNI
    {
        public static nint NewGlobalRef(nint obj)
        {
            Engine.RecordAndroidCall("AndroidJNI.NewGlobalRef");
            return 0;
        }
    }

    public static partial class Engine
    {
        internal static readonly List<string> s_AndroidCalls = new List<string>();

        /// <summary>Every Android/JNI call the game made, oldest first, as "Class.member(args)".</summary>
        public static IReadOnlyList<string> androidCalls { get { return s_AndroidCalls; } }

        internal static void RecordAndroidCall(string call, params object[] args)
        {
            s_AndroidCalls.Add(call + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }
    }
}
