// Stand-in for Unity's UnityEngine.Transform: hierarchy, positions, rotations and scales with real math.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public virtual Vector3 localPosition
        {
            get => lp;
            set => lp = value;
        }

        public Quaternion localRotation
        {
            get => lr;
            set => lr = value;
        }

        public Vector3 localScale
        {
            get => ls;
            set => ls = value;
        }

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Scales are multiplied per axis with rotations ignored, so this matches Unity only when
        /// no rotated parent mixes the axes.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set
            {
                // Shortest rotation taking the x axis onto value (a half turn about z when they are opposite).
                Vector3 to = value.normalized;
                Vector3 axis = Vector3.Cross(Vector3.right, to);
                float w = 1f + to.x;
                var q = w < 1e-6f ? new Quaternion(0f, 0f, 1f, 0f) : new Quaternion(axis.x, axis.y, axis.z, w);
                float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                rotation = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
            }
        }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentT != null) t = t.parentT;
                return t;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError($"Can't parent '{name}' under its own child '{p.name}'.");
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = go.activeInHierarchy;
            int scene = root.go.sceneHandle;
            parentT?.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            else go.sceneHandle = scene;
            if (worldPositionStays)
            {
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                position = pos;
            }
            bool isActive = go.activeInHierarchy;
            if (wasActive && !isActive) go.Deactivate();
            else if (!wasActive && isActive) go.Activate();
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = lr * Vector3.Scale(ls, point) + localPosition;
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((parentT == null ? point : parentT.InverseTransformPoint(point)) - localPosition);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 v = lr * Vector3.Scale(ls, vector);
            return parentT == null ? v : parentT.TransformVector(v);
        }

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentT)
            {
                if (t == p) return true;
            }
            return false;
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public int GetSiblingIndex() =>
            parentT != null ? parentT.children.IndexOf(this) : Engine.gameObjects.Where(g => !g.destroyed && g.tr.parentT == null).ToList().IndexOf(go);

        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is here, while Unity reorders it among the scene's
            // root objects.
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Clamp(index, 0, parentT.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        internal virtual void CopyLocal(Transform other)
        {
            lp = other.lp;
            lr = other.lr;
            ls = other.ls;
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }
}
