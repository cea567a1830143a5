// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot and size as plain state; rect and local position follow from them.

namespace UnityEngine
{
    /// <summary>
    /// Anchors, pivot, sizeDelta and anchoredPosition are stored as they are set, while rect and
    /// localPosition are recomputed from them and from the parent's rect on every read. Changing
    /// the anchors or the pivot therefore moves the object while anchoredPosition stays the same.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        private Vector2 anchored;

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => anchored;
            set => anchored = value;
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchored.x, anchored.y, lp.z);
            set
            {
                anchored = value;
                lp.z = value.z;
            }
        }

        // The anchored position is measured from the anchor reference point: between the anchors, placed by the pivot.
        public override Vector3 localPosition
        {
            get
            {
                Vector2 a = AnchorReference();
                return new Vector3(a.x + anchored.x, a.y + anchored.y, lp.z);
            }
            set
            {
                Vector2 a = AnchorReference();
                anchored = new Vector2(value.x - a.x, value.y - a.y);
                lp.z = value.z;
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 p = ParentSize();
                Vector2 size = new Vector2(p.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, p.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchored - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchored += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchored + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchored += Vector2.Scale(d, pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 p = ParentSize(), s = sizeDelta;
            if (axis == Axis.Horizontal) s.x = size - p.x * (anchorMax.x - anchorMin.x);
            else s.y = size - p.y * (anchorMax.y - anchorMin.y);
            sizeDelta = s;
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        private Vector2 ParentSize() => parentT is RectTransform p ? p.rect.size : Vector2.zero;

        private Vector2 AnchorReference()
        {
            if (!(parentT is RectTransform p)) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
        }

        internal override void CopyLocal(Transform other)
        {
            base.CopyLocal(other);
            if (!(other is RectTransform o)) return;
            anchored = o.anchored;
            anchorMin = o.anchorMin;
            anchorMax = o.anchorMax;
            pivot = o.pivot;
            sizeDelta = o.sizeDelta;
        }
    }
}
