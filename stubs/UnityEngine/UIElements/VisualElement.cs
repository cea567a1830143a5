// Stand-in for Unity's UIElements.VisualElement: element tree, class lists, inline style, callbacks with trickle-down/bubble-up dispatch, plain layout rects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public abstract class CallbackEventHandler : IEventHandler
    {
        private readonly List<(Type type, Delegate original, Action<EventBase> call, TrickleDown phase)> callbacks =
            new List<(Type, Delegate, Action<EventBase>, TrickleDown)>();

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            if (callbacks.Any(c => c.original.Equals(callback) && c.phase == useTrickleDown)) return;
            callbacks.Add((typeof(TEventType), callback, e => callback((TEventType)e), useTrickleDown));
        }

        public abstract void SendEvent(EventBase e);

        // Runs this handler's callbacks for the event; phase null means at the target (both kinds).
        internal void Invoke(EventBase e, TrickleDown? phase)
        {
            foreach (var c in callbacks.ToArray())
            {
                if (c.type != e.GetType() || (phase.HasValue && c.phase != phase.Value)) continue;
                c.call(e);
            }
        }
    }

    public class VisualElement : CallbackEventHandler
    {
        public enum MeasureMode
        {
            Undefined,
            Exactly,
            AtMost,
        }

        private readonly List<VisualElement> children = new List<VisualElement>();
        private readonly List<string> classes = new List<string>();
        private VisualElement hierarchyParent;
        private VisualElement logicalParent;
        private Rect assignedLayout = new Rect(0f, 0f, float.NaN, float.NaN);
        private Rect lastLayout = new Rect(0f, 0f, float.NaN, float.NaN);
        private readonly InlineStyle inlineStyle;
        internal IPanel ownPanel;

        public VisualElement()
        {
            inlineStyle = new InlineStyle(this);
        }

        public string name { get; set; }
        public object userData { get; set; }
        public PickingMode pickingMode { get; set; }
        public IStyle style => inlineStyle;
        public IResolvedStyle resolvedStyle => ResolvedStyle.Instance;

        public VisualElement parent => logicalParent ?? hierarchyParent;
        public IPanel panel => ownPanel ?? hierarchyParent?.panel;
        public virtual VisualElement contentContainer => this;
        public Hierarchy hierarchy => new Hierarchy(this);
        public IVisualElementScheduler schedule => new Scheduler(this);

        public int childCount => contentContainer.children.Count;

        public void Add(VisualElement child)
        {
            VisualElement content = contentContainer;
            content.hierarchy.Add(child);
            if (content != this) child.logicalParent = this;
        }

        public void Clear() => contentContainer.hierarchy.Clear();

        public void RemoveFromHierarchy() => hierarchyParent?.hierarchy.Remove(this);

        // True for any element below this one.
        public bool Contains(VisualElement child)
        {
            for (VisualElement e = child?.hierarchyParent; e != null; e = e.hierarchyParent)
            {
                if (e == this) return true;
            }
            return false;
        }

        public void AddToClassList(string className)
        {
            if (!classes.Contains(className)) classes.Add(className);
        }

        public void RemoveFromClassList(string className) => classes.Remove(className);

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) AddToClassList(className);
            else RemoveFromClassList(className);
        }

        // Depth first from this element: the first of type T with that name and class (null ones match all).
        public T Q<T>(string name = null, string className = null) where T : VisualElement
        {
            if (this is T match && (name == null || this.name == name) && (className == null || classes.Contains(className))) return match;
            foreach (VisualElement child in children)
            {
                T found = child.Q<T>(name, className);
                if (found != null) return found;
            }
            return null;
        }

        // The rect relative to the parent: the one set here (Unity computes it; NaN size until set), overridden by inline
        // left/top/width/height in pixels. Settable so the start and tests can lay elements out.
        public Rect layout
        {
            get => inlineStyle.Apply(assignedLayout);
            set
            {
                assignedLayout = value;
                LayoutInputChanged();
            }
        }

        public Rect contentRect => new Rect(0f, 0f, layout.width, layout.height);

        /// <summary>
        /// Only layout positions and scroll offsets add up here. Unity's worldBound also applies
        /// each element's translate, scale and rotation.
        /// </summary>
        public Rect worldBound
        {
            get
            {
                Rect r = layout;
                if (hierarchyParent != null) r.position += hierarchyParent.worldBound.position + hierarchyParent.ChildOffset;
                return r;
            }
        }

        internal virtual Vector2 ChildOffset => Vector2.zero;

        public Vector2 WorldToLocal(Vector2 p) => p - worldBound.position;

        internal void LayoutInputChanged()
        {
            Rect now = layout;
            if (now.Equals(lastLayout)) return;
            Rect old = lastLayout;
            lastLayout = now;
            SendEvent(new GeometryChangedEvent { oldRect = old, newRect = now });
        }

        // Trickle-down through the ancestors, the target, then bubble-up; pointer events go to the element capturing that pointer.
        public override void SendEvent(EventBase e)
        {
            // Dispatch happens at once, even when the element belongs to no panel. In Unity,
            // SendEvent hands the event to the element's panel, so nothing is dispatched for an
            // element outside any panel.
            VisualElement target = this;
            if ((e is PointerDownEvent || e is PointerMoveEvent || e is PointerUpEvent) && panel is Panel p
                && p.captures.TryGetValue(((IPointerEvent)e).pointerId, out VisualElement capturing))
            {
                target = capturing;
            }
            e.target = target;
            var path = new List<VisualElement>();
            for (VisualElement a = target.hierarchyParent; a != null; a = a.hierarchyParent) path.Insert(0, a);
            if (e.tricklesDown)
            {
                foreach (VisualElement a in path)
                {
                    a.Invoke(e, TrickleDown.TrickleDown);
                    if (e.isPropagationStopped) return;
                }
            }
            target.Invoke(e, null);
            if (e.isPropagationStopped || !e.bubbles) return;
            for (int i = path.Count - 1; i >= 0; i--)
            {
                path[i].Invoke(e, TrickleDown.NoTrickleDown);
                if (e.isPropagationStopped) return;
            }
        }

        public struct Hierarchy
        {
            private readonly VisualElement owner;

            internal Hierarchy(VisualElement owner)
            {
                this.owner = owner;
            }

            public VisualElement parent => owner.hierarchyParent;
            public int childCount => owner.children.Count;
            public VisualElement this[int index] => owner.children[index];

            public void Add(VisualElement child) => Insert(owner.children.Count, child);

            /// <summary>
            /// No check stops an element from being inserted as its own child, whereas Unity throws
            /// ArgumentException in that case.
            /// </summary>
            public void Insert(int index, VisualElement child)
            {
                if (child.hierarchyParent != null)
                {
                    if (child.hierarchyParent == owner && owner.children.IndexOf(child) < index) index--;
                    child.hierarchyParent.hierarchy.Remove(child);
                }
                owner.children.Insert(index, child);
                child.hierarchyParent = owner;
            }

            public void Remove(VisualElement child)
            {
                // Removing an element that is not a child silently does nothing here, whereas
                // Unity throws ArgumentException.
                if (!owner.children.Remove(child)) return;
                child.hierarchyParent = null;
                child.logicalParent = null;
            }

            public void Clear()
            {
                foreach (VisualElement child in owner.children.ToArray()) Remove(child);
            }
        }
    }
}
