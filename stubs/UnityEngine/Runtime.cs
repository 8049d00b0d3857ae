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
        public static float timeScale { get; set; } = 1f;
        /// Frame time, not the wall clock, so runs repeat.
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static int frameCount { get; internal set; }

        internal static void ResetState()
        {
            timeD = unscaledTimeD = 0;
            deltaTime = 0f;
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

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork }

    public enum RuntimePlatform { IPhonePlayer, Android }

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
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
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
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}
