// Stand-in for Unity's Transform and RectTransform: a hierarchy with local position, rotation and
// scale, and world values composed through the parents as Unity does.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _lp;
        Quaternion _lr = Quaternion.identity;
        Vector3 _ls = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            _lp = t._lp; _lr = t._lr; _ls = t._ls;
            _parent = t._parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(t)] = this;
            foreach (Transform c in t._children) { _children.Add(c); c._parent = this; }
        }

        public Vector3 localPosition { get { return _lp; } set { _lp = value; } }
        public Quaternion localRotation { get { return _lr; } set { _lr = value; } }
        public Vector3 localScale { get { return _ls; } set { _ls = value; } }

        public Vector3 position
        {
            get { return _parent == null ? _lp : _parent.TransformPoint(_lp); }
            set { _lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _lr : _parent.rotation * _lr; }
            set { _lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 lossyScale => _parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent => _parent;
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            bool wasActive = _go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                // Only a new parent gets the scale adjusted. Detaching with worldPositionStays
                // keeps the local scale here, so the world scale changes, whereas Unity keeps the
                // world scale.
                if (p != null) _ls = Div(scale, p.lossyScale);
            }
            if (p != null && p._go._isAsset && !_go._isAsset) PlayerLoop.MakeAsset(_go);
            if (_go._isAsset) return;
            if (!wasActive && _go.activeInHierarchy) PlayerLoop.Activate(_go);
            else if (wasActive && !_go.activeInHierarchy) PlayerLoop.Deactivate(_go);
        }


        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t._children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 lp = _lp + _lr * Vector3.Scale(_ls, p);
            return _parent == null ? lp : _parent.TransformPoint(lp);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 lp = _parent == null ? p : _parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(_lr) * (lp - _lp), _ls);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 lv = _lr * Vector3.Scale(_ls, v);
            return _parent == null ? lv : _parent.TransformVector(lv);
        }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 lv = _parent == null ? v : _parent.InverseTransformVector(v);
            return Div(Quaternion.Inverse(_lr) * lv, _ls);
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) _lr = _lr * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
    }


    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
    }
}
