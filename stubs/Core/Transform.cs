// Stand-in for the Unity engine: the Transform hierarchy and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        Transform _parent;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform() { }

        internal void Replace(Transform old) {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            children.AddRange(old.children);
            foreach (var c in children) c._parent = this;
            if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = this;
            _parent = old._parent;
        }

        public Transform parent {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        /// <summary>
        /// Only world position and rotation are kept when worldPositionStays is true; Unity's
        /// SetParent also adjusts the local scale so that the world scale stays the same.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            Detach();
            _parent = parent;
            if (parent != null) parent.children.Add(this);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
            }
            if (!wasActive && gameObject.activeInHierarchy && Engine.buildDepth == 0)
                foreach (var g in gameObject.Hierarchy()) if (g.activeInHierarchy) g.Wake();
        }

        internal void Detach() {
            if (_parent != null) _parent.children.Remove(this);
            _parent = null;
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public Transform Find(string n) {
            Transform t = this;
            foreach (var part in n.Split('/')) {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 position {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void Rotate(float xAngle, float yAngle, float zAngle) {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public Vector3 TransformPoint(Vector3 p) {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            var q = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
        }
    }

    public sealed class RectTransform : Transform {
        public Vector2 sizeDelta;

        /// <summary>
        /// Reads and writes only the x and y of localPosition, because no anchors or pivot exist
        /// here; Unity measures anchoredPosition from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
