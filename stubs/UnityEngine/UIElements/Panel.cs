// Stand-in for Unity's UIElements panel: IPanel (its tree and picking), pointer capture, the scheduler, RuntimePanelUtils.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public interface IPanel
    {
        VisualElement visualTree { get; }
        VisualElement Pick(Vector2 point);
    }

    // One panel per UIDocument; its tree covers the screen, one panel unit per pixel.
    internal sealed class Panel : IPanel
    {
        internal readonly Dictionary<int, VisualElement> captures = new Dictionary<int, VisualElement>();

        public Panel()
        {
            visualTree = new VisualElement { name = "panel-root", ownPanel = this, layout = new Rect(0f, 0f, Screen.width, Screen.height) };
        }

        public VisualElement visualTree { get; }

        // The deepest, top-most element under the point that takes pointer events; display:none hides a whole branch.
        public VisualElement Pick(Vector2 point) => Pick(visualTree, point);

        private static VisualElement Pick(VisualElement e, Vector2 point)
        {
            if (e.style.display == DisplayStyle.None) return null;
            for (int i = e.hierarchy.childCount - 1; i >= 0; i--)
            {
                VisualElement hit = Pick(e.hierarchy[i], point);
                if (hit != null) return hit;
            }
            bool visible = e.style.visibility != Visibility.Hidden;
            return e.pickingMode == PickingMode.Position && visible && e.worldBound.Contains(point) ? e : null;
        }
    }

    public static class PointerCaptureHelper
    {
        public static void CapturePointer(this IEventHandler handler, int pointerId)
        {
            if (!(handler is VisualElement element) || !(element.panel is Panel panel)) return;
            if (panel.captures.TryGetValue(pointerId, out VisualElement old))
            {
                if (old == element) return;
                old.SendEvent(new PointerCaptureOutEvent { pointerId = pointerId });
            }
            panel.captures[pointerId] = element;
        }

        public static bool HasPointerCapture(this IEventHandler handler, int pointerId) =>
            handler is VisualElement element && element.panel is Panel panel && panel.captures.TryGetValue(pointerId, out VisualElement c) && c == element;

        public static void ReleasePointer(this IEventHandler handler, int pointerId)
        {
            if (!handler.HasPointerCapture(pointerId)) return;
            var element = (VisualElement)handler;
            ((Panel)element.panel).captures.Remove(pointerId);
            element.SendEvent(new PointerCaptureOutEvent { pointerId = pointerId });
        }
    }

    public static class RuntimePanelUtils
    {
        // Panels here are screen sized at scale 1, so a screen point (y downwards) is already a panel point.
        public static Vector2 ScreenToPanel(IPanel panel, Vector2 screenPosition) => screenPosition;
    }

    public interface IVisualElementScheduledItem
    {
        VisualElement element { get; }
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action timerUpdateEvent);
    }

    // Scheduled actions run once, on the next update of a UIDocument whose panel holds the element.
    internal sealed class Scheduler : IVisualElementScheduler
    {
        private static readonly List<Item> pending = new List<Item>();
        private readonly VisualElement owner;

        public Scheduler(VisualElement owner)
        {
            this.owner = owner;
        }

        public IVisualElementScheduledItem Execute(Action timerUpdateEvent)
        {
            var item = new Item { element = owner, action = timerUpdateEvent };
            pending.Add(item);
            return item;
        }

        internal static void Run(IPanel panel)
        {
            foreach (Item item in pending.ToArray())
            {
                if (item.element.panel != panel) continue;
                pending.Remove(item);
                item.action();
            }
        }

        private sealed class Item : IVisualElementScheduledItem
        {
            public VisualElement element { get; set; }
            public Action action;
        }
    }
}
