// Stand-in for Unity's UIElements events: the event classes the game registers for, with trickle-down/bubble-up flags and stop-propagation.
using System;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public enum TrickleDown
    {
        NoTrickleDown,
        TrickleDown,
    }

    public enum PickingMode
    {
        Position,
        Ignore,
    }

    public enum MouseButton
    {
        LeftMouse = 0,
        RightMouse = 1,
        MiddleMouse = 2,
    }

    public static class PointerType
    {
        public static readonly string mouse = "mouse";
    }

    public interface IEventHandler
    {
        void SendEvent(EventBase e);
    }

    public abstract class EventBase : IDisposable
    {
        public IEventHandler target { get; set; }
        public bool isPropagationStopped { get; private set; }

        public virtual bool bubbles => true;
        public virtual bool tricklesDown => true;

        public void StopPropagation() => isPropagationStopped = true;

        /// <summary>
        /// Dispose does nothing in this stub, while Unity returns a pooled event to its pool.
        /// Events here are plain objects made with new.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
    }

    public interface IPointerEvent
    {
        int pointerId { get; }
        string pointerType { get; }
        int button { get; }
        int pressedButtons { get; }
        Vector3 position { get; }
    }

    // Setters are public here so that tests and the start can fill an event before sending it.
    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent where T : PointerEventBase<T>, new()
    {
        public int pointerId { get; set; }
        public string pointerType { get; set; } = PointerType.mouse;
        public int button { get; set; }
        public int pressedButtons { get; set; }
        public Vector3 position { get; set; }
    }

    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class PointerMoveEvent : PointerEventBase<PointerMoveEvent> { }
    public sealed class ClickEvent : PointerEventBase<ClickEvent> { }

    public sealed class PointerEnterEvent : PointerEventBase<PointerEnterEvent>
    {
        public override bool bubbles => false;
    }

    public sealed class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent>
    {
        public override bool bubbles => false;
    }

    public sealed class PointerCaptureOutEvent : EventBase<PointerCaptureOutEvent>
    {
        public int pointerId { get; set; }
    }

    /// <summary>
    /// Unity's WheelEvent is a mouse event that carries position and buttons. This one carries only
    /// delta.
    /// </summary>
    public sealed class WheelEvent : EventBase<WheelEvent>
    {
        public Vector3 delta { get; set; }
    }

    public sealed class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public override bool bubbles => false;
        public override bool tricklesDown => false;
        public Rect oldRect { get; set; }
        public Rect newRect { get; set; }
    }
}
