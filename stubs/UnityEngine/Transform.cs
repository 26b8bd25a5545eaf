// Stand-in for the Unity engine: Transform, a plain TRS hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        [NonSerialized] Vector3 _localPosition;
        [NonSerialized] Quaternion _localRotation = Quaternion.identity;
        [NonSerialized] Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Multiplies scales per axis and ignores parent rotation, so a rotated parent with
        /// non-uniform scale gives other values than Unity.
        /// </summary>
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t._parent != null) { t = t._parent; } return t; } }
        public int childCount { get { return _children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent)
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : scale.x, ps.y != 0f ? scale.y / ps.y : scale.y, ps.z != 0f ? scale.z / ps.z : scale.z);
            }
            if (p != null && gameObject._asset != p.gameObject._asset)
            {
                Engine.SetAsset(gameObject, p.gameObject._asset);
            }
            Engine.Refresh(gameObject);
        }

        public Matrix4x4 localToWorldMatrix { get { return _parent == null ? Matrix4x4.TRS(_localPosition, _localRotation, _localScale) : _parent.localToWorldMatrix * Matrix4x4.TRS(_localPosition, _localRotation, _localScale); } }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Transform GetChild(int index) { return _children[index]; }
        /// <summary>
        /// A root always reports 0 here, and SetSiblingIndex does nothing for it; in Unity roots
        /// have their own order among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
                _parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
            }
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void DetachChildren()
        {
            foreach (Transform c in _children.ToArray())
            {
                c.SetParent(null, true);
            }
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (t == p)
                {
                    return true;
                }
            }
            return false;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t._children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(_localRotation) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - _localPosition);
            return new Vector3(_localScale.x != 0f ? v.x / _localScale.x : 0f, _localScale.y != 0f ? v.y / _localScale.y : 0f, _localScale.z != 0f ? v.z / _localScale.z : 0f);
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
        public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }

        public void Translate(Vector3 t) { Translate(t, Space.Self); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(Vector3 t, Space space) { position += space == Space.World ? t : TransformDirection(t); }
        public void Translate(Vector3 t, Transform relativeTo) { position += relativeTo == null ? t : relativeTo.TransformDirection(t); }

        public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(float x, float y, float z, Space space) { Rotate(new Vector3(x, y, z), space); }

        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self)
            {
                _localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space space)
        {
            if (space == Space.Self)
            {
                _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
        public void LookAt(Vector3 target, Vector3 worldUp) { rotation = Quaternion.LookRotation(target - position, worldUp); }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
    }
}
