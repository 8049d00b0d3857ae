// Part of the plain stand-in for the Unity engine: replaces UnityEngine.Object (null after Destroy,
// deferred Destroy, Instantiate as a deep copy, FindObjectOfType) and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// Stand-in bookkeeping fields that Instantiate leaves at their fresh values.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NoCopyAttribute : Attribute { }

    public class Object
    {
        static int nextId;
        internal static int NextId() => ++nextId;
        [NoCopy] internal int instanceId = NextId();
        [NoCopy] internal bool destroyed;
        [NoCopy] internal bool pendingDestroy;
        [NoCopy] string _name = "";

        public string name
        {
            get => this is Component c ? (c.gameObject != null ? c.gameObject.name : "") : _name;
            set { if (this is Component c) c.gameObject.name = value; else _name = value ?? ""; }
        }

        public int GetInstanceID() => instanceId;

        static bool Alive(Object o) => !o.destroyed;

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool an = (object)a == null, bn = (object)b == null;
            if (an && bn) return true;
            if (bn) return !Alive(a);
            if (an) return !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) => CompareBaseObjects(a, b);
        public static bool operator !=(Object a, Object b) => !CompareBaseObjects(a, b);
        public static implicit operator bool(Object o) => !CompareBaseObjects(o, null);
        public override bool Equals(object other) => other is Object o ? CompareBaseObjects(this, o) : (other == null && destroyed);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// Takes effect at the end of the current frame (EngineLoop.Tick); until then the object is
        /// still usable and found.
        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        /// Nothing but EngineLoop.Reset destroys objects in the stand-in, so this has nothing to do.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original) => Engine.Instantiate(original, null, true, null, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Engine.Instantiate(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, true, position, rotation);

        /// Live objects of the scene on GameObjects active in the hierarchy (no prefab assets).
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T t in Engine.FindLive<T>()) return t;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(Engine.FindLive<T>()).ToArray();
    }

    // Inspector attributes: no effect outside the editor.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class SerializeField : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
}
