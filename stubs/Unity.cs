// Stand-in for Unity's managed assemblies (UnityEngine, UnityEngine.UI, UnityEngine.Networking):
// only the members that the mod calls, written from those calls. Nothing is drawn, decoded or
// played; what would be drawn or played can be looked at instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("WARNING: " + message);
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        // min inclusive, max exclusive.
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp01(float value) => Math.Min(1f, Math.Max(0f, value));
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        /// <summary>
        /// Unity formats each component with fixed decimals, but here the floats print as plain
        /// numbers.
        /// </summary>
        public override string ToString() => "(" + x + ", " + y + ")";
    }

    public class Object
    {
        // Every object that exists and is not destroyed: the scene, as far as it can be looked at.
        internal static readonly List<Object> Live = new List<Object>();
        public string name = "";
        public Object() { Live.Add(this); }

        /// <summary>
        /// This destroys at once, children and components included. Unity defers destruction to the
        /// end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
                // Unity calls OnDestroy on each behaviour of an object that is destroyed.
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>()) b.GetType().GetMethod("OnDestroy", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(b, null);
                go.components.ForEach(c => Live.Remove(c));
            }
            Live.Remove(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // Every object gets a RectTransform here, as the mod only builds UI objects.
        public Transform transform { get; }
        public GameObject(string name) { this.name = name; transform = AddComponent<RectTransform>(); }
        public T AddComponent<T>() where T : Component, new() { T c = new T { gameObject = this }; components.Add(c); return c; }
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public static GameObject Find(string name) => Live.OfType<GameObject>().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parent;
        /// <summary>
        /// worldPositionStays is ignored here and only the parent and child lists change, whereas
        /// Unity also adjusts the transform.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax, pivot, sizeDelta, anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        // Runs the coroutine to its end at once; a nested routine runs in place.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
                if (routine.Current is IEnumerator inner) StartCoroutine(inner);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Component { public RenderMode renderMode; public int sortingOrder; }
    public class Font : Object { }
    public enum TextAnchor { MiddleCenter }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    /// <summary>
    /// Unity's Screen.height is read-only and reports the real screen. This stub starts it at 1080
    /// and lets a run set it.
    /// </summary>
    public static class Screen { public static int height { get; set; } = 1080; }

    public static class Resources
    {
        // The engine's one built-in font; older engines named it Arial.ttf.
        public static T GetBuiltinResource<T>(string path) where T : Object, new()
            => path == "LegacyRuntime.ttf" ? new T { name = path } : throw new ArgumentException(path + " is not a built-in resource");
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }

    public enum TextureFormat { RGBA32 }

    public class Texture2D : Object
    {
        public int width, height;
        /// <summary>
        /// The format and mipChain arguments are ignored here, and only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }

        // Takes the size from a PNG's or a JPEG's header; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && Encoding.ASCII.GetString(data, 1, 3) == "PNG")
            {
                width = BigEndian(data, 16, 4); height = BigEndian(data, 20, 4);
                return true;
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            // JPEG: walk the segments to the frame header (SOF0 to SOF15, less DHT, JPG and DAC).
            for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
            {
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = BigEndian(data, i + 5, 2); width = BigEndian(data, i + 7, 2);
                    return true;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int at, int count)
        {
            int value = 0;
            for (int k = 0; k < count; k++) value = value << 8 | data[at + k];
            return value;
        }
    }

    public enum AudioType { WAV, OGGVORBIS, MPEG }
    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public float spatialBlend, volume;
        public bool loop, isPlaying;
        public AudioClip clip;
        public void Play() { isPlaying = true; AudioListener.Heard.Add(clip.name); }
    }

    // The player's ears: the name of every sound started, in order.
    public static class AudioListener
    {
        public static readonly List<string> Heard = new List<string>();
    }

    public class AsyncOperation { }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Component { }

    public class Graphic : Component
    {
        public Color color;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic { }
    public class RawImage : Graphic { public Texture2D texture; }

    public class Text : Graphic
    {
        public Font font;
        public string text;
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public int fontSize;
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, DataProcessingError }
        public Result result { get; private set; }
        public string error { get; private set; }
        internal string uri;
        internal AudioType audioType;
        internal AudioClip clip;

        // Reads the file behind the file URI at once; its header has to fit the audio type.
        public AsyncOperation SendWebRequest()
        {
            string path = new Uri(uri).LocalPath;
            if (!File.Exists(path)) { result = Result.ConnectionError; error = "Cannot read " + path; }
            else if (!Fits(File.ReadAllBytes(path))) { result = Result.DataProcessingError; error = "Not " + audioType + " audio"; }
            else { result = Result.Success; clip = new AudioClip { name = Path.GetFileNameWithoutExtension(path) }; }
            return new AsyncOperation();
        }

        private bool Fits(byte[] data)
        {
            string head = Encoding.ASCII.GetString(data, 0, Math.Min(12, data.Length));
            if (audioType == AudioType.WAV) return head.StartsWith("RIFF") && head.EndsWith("WAVE") && head.Length == 12;
            if (audioType == AudioType.OGGVORBIS) return head.StartsWith("OggS");
            return head.StartsWith("ID3") || (data.Length > 1 && data[0] == 0xFF && (data[1] & 0xE0) == 0xE0);
        }

        /// <summary>
        /// Does nothing here, whereas Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest { uri = uri, audioType = audioType };
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) => www.clip;
    }
}
