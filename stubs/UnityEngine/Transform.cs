// Part of the plain stand-in for the Unity engine: replaces Transform (TRS hierarchy, sibling
// order, child enumeration) and RectTransform (the fields the scripts set; no layout engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NoCopy] internal Transform parentInternal;
        [NoCopy] internal List<Transform> children = new List<Transform>();
        internal Vector3 _localPosition = Vector3.zero;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value.NormalizedSafe(); }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentInternal != null ? parentInternal.TransformPoint(_localPosition) : _localPosition;
            set => _localPosition = parentInternal != null ? parentInternal.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => parentInternal != null ? parentInternal.rotation * _localRotation : _localRotation;
            set
            {
                Quaternion q = value.NormalizedSafe();
                _localRotation = parentInternal != null ? (Quaternion.Inverse(parentInternal.rotation) * q).NormalizedSafe() : q;
            }
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentInternal != null ? Vector3.Scale(parentInternal.lossyScale, _localScale) : _localScale;

        /// Local point to world: scale, rotate, translate, then the same up the parents.
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return parentInternal != null ? parentInternal.TransformPoint(q) : q;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentInternal != null ? parentInternal.InverseTransformPoint(p) : p;
            q = Quaternion.Inverse(_localRotation) * (q - _localPosition);
            return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
        public void Rotate(Vector3 eulers) => localRotation = _localRotation * Quaternion.Euler(eulers);

        public Transform parent { get => parentInternal; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; t != null; t = t.parentInternal)
                if (t == this) throw new InvalidOperationException("SetParent would make a cycle");
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentInternal?.children.Remove(this);
            parentInternal = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.RefreshActive(gameObject);
        }
        /// <summary>
        /// A root always gives 0 here, and SetSiblingIndex does nothing for it; Unity orders root
        /// objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => parentInternal == null ? 0 : parentInternal.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentInternal == null) return;
            var list = parentInternal.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// Index-based like Unity's: changing the children while iterating skips, never throws.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Only Horizontal is defined here; Unity also has Vertical.
        /// </summary>
        public enum Axis { Horizontal = 0 }

        /// <summary>
        /// There is no anchorMax here, and no calculation in this stub reads the anchors.
        /// </summary>
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// Without a layout engine, the local position's x and y.
        public Vector2 anchoredPosition
        {
            get => new Vector2(_localPosition.x, _localPosition.y);
            set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        /// <summary>
        /// This sets sizeDelta directly. Unity subtracts the parent's size times the anchor spread,
        /// which differs only for stretched anchors.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size);
        }
    }
}
