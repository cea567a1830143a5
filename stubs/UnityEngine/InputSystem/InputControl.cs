// Stand-in for Unity Input System's InputControl and InputControl<TValue>: a named control on a device holding its value; Set (not Unity API) changes it as a device would.
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
        internal string relativePath;

        internal abstract object BoxedValue { get; }

        internal virtual float Magnitude => 0f;
    }

    public class InputControl<TValue> : InputControl where TValue : struct
    {
        internal TValue value;

        internal override object BoxedValue => value;

        public TValue ReadValue() => value;

        // The stand-in's events carry the controls they changed; a control that is not in the event reads nothing.
        public bool ReadValueFromEvent(InputEventPtr inputEvent, out TValue result)
        {
            bool inEvent = inputEvent.Contains(this);
            result = inEvent ? value : default;
            return inEvent;
        }

        // Not Unity API: changes the control as its device would, raising InputSystem.onEvent and driving bound actions.
        public void Set(TValue newValue)
        {
            float before = Magnitude;
            value = newValue;
            InputSystem.NotifyChange(this, before);
        }
    }
}
