// Stand-in for the Unity engine: plain holders (audio, rendering, particles, camera, animator), Screen,
// Application, PlayerPrefs (in memory), Debug (to the console), GUI labels, ScreenCapture, Input.
// A stand-in, not the engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// The sample count, channel count, frequency and stream flag are ignored and only the name
        /// is kept, whereas Unity builds a clip with those properties.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, maxDistance = 500f;
        public bool loop, mute;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }
    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new Shader here, whereas Unity returns null when no shader of that
        /// name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }
    public class Material : Object
    {
        public Color color = Color.white;
        public Material(Shader shader) { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        bool instanced;
        public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }
        /// <summary>The renderer's own copy of its material, made on first use (as the engine does).</summary>
        public Material material
        {
            get
            {
                if (!instanced && shared != null) { shared = new Material(shared) { name = shared.name + " (Instance)" }; instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public void MarkDynamic() { }
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public float characterSize = 1f;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.LiveObjects(typeof(Camera))) { var c = (Camera)o; if (c.enabled && c.CompareTag("MainCamera")) return c; }
                return null;
            }
        }
    }

    public class Animator : Behaviour { }

    /// <summary>Keeps whether it plays; its emission's enabled writes through to it.</summary>
    public class ParticleSystem : Component
    {
        bool emissionEnabled = true;
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
        }
        public EmissionModule emission => new EmissionModule { ps = this };
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }
    }

    public class Canvas : Behaviour { }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here; Unity reports the current window or display size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class Application
    {
        static string dataPath;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>A folder under the temp folder, made on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.Combine(Path.GetTempPath(), "engine-standin-data-" + Environment.ProcessId);
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
    }

    /// <summary>
    /// Values live only in memory for this process and Save does nothing, whereas Unity writes
    /// player prefs to persistent storage that survives a restart.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
        public static void Save() { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Out.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class GUIStyleState { public Color textColor = Color.black; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
    public static class GUI
    {
        static List<string> frame = new List<string>(), last = new List<string>();
        /// <summary>Host-only: the labels drawn in the last frame's OnGUI.</summary>
        public static IReadOnlyList<string> LastFrameLabels => last;
        /// <summary>
        /// Only the text is recorded for LastFrameLabels; position and style are ignored and
        /// nothing is drawn, unlike Unity's label.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => frame.Add(text);
        internal static void Clear() => frame = new List<string>();
        internal static void EndFrame() { last = frame; frame = new List<string>(); }
    }

    public static class ScreenCapture
    {
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        /// <summary>Writes a blank PNG to persistentDataPath/filename.</summary>
        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), BlankPng);
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pending = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool touchPressureSupported => false;

        /// <summary>Host-only: press or release a key (GetKeyDown is true in the first frame after a press).</summary>
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld && held.Add(key)) pending.Add(key);
            else if (!isHeld) held.Remove(key);
        }
        /// <summary>Host-only: press or release a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool isHeld) => SetKey(KeyCode.Mouse0 + button, isHeld);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pending);
            pending.Clear();
        }
        internal static void Clear() { held.Clear(); pending.Clear(); down.Clear(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Placeholder: the game's files import this namespace and use nothing of it.</summary>
    public interface ISocialPlatform { }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Placeholder: the game's files import this namespace and use nothing of it.</summary>
    public class GameCenterPlatform { }
}
