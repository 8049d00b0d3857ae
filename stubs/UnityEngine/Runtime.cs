// Part of the plain stand-in for the Unity engine: replaces Time, Screen, Input, Application,
// Debug, Resources, TextAsset, Camera and Canvas. Setters on Screen/Input/Application/Debug are
// stand-in additions for the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        /// Frame time, not the wall clock, so runs repeat.
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static int frameCount { get; internal set; }

        internal static void ResetState()
        {
            timeD = unscaledTimeD = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        public const int DefaultWidth = 1280, DefaultHeight = 2272;
        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
    }

    public static class Input
    {
        /// Screen pixels, origin bottom left. Set by the host.
        public static Vector3 mousePosition { get; set; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, IPhonePlayer, Android, LinuxPlayer, WindowsPlayer, OSXPlayer }

    public static class Application
    {
        /// A player build, not the editor.
        public static bool isEditor => false;
        /// Settable by the host; Android by default.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        static string _persistentDataPath;
        /// Settable by the host; created on first use. Defaults to "PersistentData" beside the program.
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null) _persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaCarrierDataNetwork;
    }

    public static class Debug
    {
        /// Settable by the host (a --dev start); false like a release player.
        public static bool isDebugBuild { get; set; }
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void Log(object message, Object context) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogFormat(string format, params object[] args) => Console.Error.WriteLine(format, args);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// Stand-in only: makes obj what Load(path) returns. A GameObject becomes a prefab asset:
        /// out of the live scene (no messages, not found by Find*); its Instantiate copies are live.
        public static void Register(string path, Object asset)
        {
            registered[path] = asset;
            GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) go.transform.SetParent(null, false);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isAsset = true;
                foreach (var c in t.gameObject.components)
                    if (c is MonoBehaviour mb) Engine.StopCoroutines(mb, co => true);
            }
        }

        /// A registered object, else a text file Resources/path.* beside the program as a
        /// TextAsset, else null.
        public static Object Load(string path)
        {
            if (registered.TryGetValue(path, out var o)) return o;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == file || Path.GetFileName(f) == file)
                    return new TextAsset(File.ReadAllText(f)) { name = file };
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object o = Load(path);
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return o as T;
        }

        internal static void ResetState() => registered.Clear();
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// The first live, active, enabled Camera whose GameObject is tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.FindLive<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// Orthographic: the camera's position plus the offset from the screen centre, at
        /// orthographicSize * 2 / Screen.height world units a pixel.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float k = orthographicSize * 2f / Screen.height;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            float k = orthographicSize * 2f / Screen.height;
            return new Vector3((w.x - c.x) / k + Screen.width / 2f, (w.y - c.y) / k + Screen.height / 2f, w.z - c.z);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
        public RenderMode renderMode = RenderMode.WorldSpace;
    }
}
