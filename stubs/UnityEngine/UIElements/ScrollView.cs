// Stand-in for Unity's UIElements.ScrollView (and Scroller): a viewport over a content element shifted by scrollOffset; the wheel scrolls it.
using System;

namespace UnityEngine.UIElements
{
    public enum ScrollerVisibility
    {
        Auto,
        AlwaysVisible,
        Hidden,
    }

    public class Scroller : VisualElement
    {
        private float current;

        public event Action<float> valueChanged;

        public float value
        {
            get => current;
            set
            {
                if (current == value) return;
                current = value;
                valueChanged?.Invoke(value);
            }
        }
    }

    public class ScrollView : VisualElement
    {
        public enum TouchScrollBehavior
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        private readonly VisualElement content;

        public ScrollView()
        {
            contentViewport = new Viewport(this) { name = "unity-content-viewport" };
            content = new VisualElement { name = "unity-content-container" };
            contentViewport.hierarchy.Add(content);
            hierarchy.Add(contentViewport);
            // Unity adds both scrollers to the ScrollView's hierarchy as children. Here they stay
            // outside the tree and only hold the offset values.
            horizontalScroller = new Scroller();
            verticalScroller = new Scroller();
            RegisterCallback<WheelEvent>(e => scrollOffset = new Vector2(scrollOffset.x, scrollOffset.y + e.delta.y * mouseWheelScrollSize));
        }

        public override VisualElement contentContainer => content;
        public VisualElement contentViewport { get; }
        public Scroller horizontalScroller { get; }
        public Scroller verticalScroller { get; }
        public ScrollerVisibility horizontalScrollerVisibility { get; set; }
        public ScrollerVisibility verticalScrollerVisibility { get; set; }
        /// <summary>
        /// touchScrollBehavior and both scroller visibilities are only stored, and nothing in this
        /// stub reads them. Unity uses them for touch dragging and for showing the scrollers.
        /// </summary>
        public TouchScrollBehavior touchScrollBehavior { get; set; } = TouchScrollBehavior.Clamped;
        public float mouseWheelScrollSize { get; set; } = 18f;

        // Kept within the content's overflow once both sizes are known.
        public Vector2 scrollOffset
        {
            get => new Vector2(horizontalScroller.value, verticalScroller.value);
            set
            {
                Rect view = contentViewport.layout, inner = content.layout;
                if (!float.IsNaN(view.width) && !float.IsNaN(inner.width)) value.x = Mathf.Clamp(value.x, 0f, Mathf.Max(0f, inner.width - view.width));
                if (!float.IsNaN(view.height) && !float.IsNaN(inner.height)) value.y = Mathf.Clamp(value.y, 0f, Mathf.Max(0f, inner.height - view.height));
                horizontalScroller.value = value.x;
                verticalScroller.value = value.y;
            }
        }

        private sealed class Viewport : VisualElement
        {
            private readonly ScrollView owner;

            public Viewport(ScrollView owner)
            {
                this.owner = owner;
            }

            internal override Vector2 ChildOffset => -owner.scrollOffset;
        }
    }
}
