// Part of the plain stand-in for the Unity engine: replaces GameObject, Component, Behaviour and
// MonoBehaviour (activation, component lookup, coroutine API).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NoCopy] internal Transform _transform;
        [NoCopy] internal readonly List<Component> components = new List<Component>();
        [NoCopy] internal bool _activeSelf = true;
        [NoCopy] internal bool lastActive = true;   // activeInHierarchy as last seen by Engine.RefreshActive
        [NoCopy] internal bool isAsset;             // part of a registered prefab: not in the live scene

        public string tag = "Untagged";
        public int layer;
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.RegisterGameObject(this);
            bool rect = false;
            if (components != null) foreach (var t in components) rect |= t == typeof(RectTransform);
            _transform = (Transform)Engine.CreateComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        /// A GameObject with no components yet (Instantiate's copy adds them).
        internal GameObject(string name, bool bare)
        {
            this.name = name;
            Engine.RegisterGameObject(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parentInternal)
                    if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return _transform;
            if (type == typeof(RectTransform)) return _transform is RectTransform r ? r : Engine.MakeRectTransform(this);
            var c = Engine.CreateComponent(this, type);
            Engine.WakeNew(new List<Component> { c });
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// Self first, then children depth-first; only objects active in the hierarchy unless
        /// includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (var t in Engine.InChildren<T>(this, includeInactive)) return t;
            return default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => new List<T>(Engine.InChildren<T>(this, includeInactive)).ToArray();
    }

    public class Component : Object
    {
        [NoCopy] internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject._transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NoCopy] internal bool awoken, started;

        /// Runs the routine at once up to its first yield. Returns null (as Unity does) when the
        /// GameObject is inactive.
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        /// Calls the named method (any visibility) of this behaviour as a coroutine.
        public Coroutine StartCoroutine(string methodName) => Engine.StartCoroutine(this, methodName, null, false);
        public Coroutine StartCoroutine(string methodName, object value) => Engine.StartCoroutine(this, methodName, value, true);
        /// Stops every coroutine started on this behaviour under that method name.
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);
    }
}
