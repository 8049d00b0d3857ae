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
        public override bool Equals(object other) => other is Object o ? CompareBaseObjects(this, o) : (other == null && destroyed);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// Takes effect at the end of the current frame (EngineLoop.Tick); until then the object is
        /// still usable and found.
        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static Object Instantiate(Object original, Transform parent) => Engine.Instantiate(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Instantiate(original, parent, instantiateInWorldSpace);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, false);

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
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : PropertyAttribute { }
}
