// Stand-in for Unity Input System's controls (AxisControl, ButtonControl, Vector2Control, DpadControl, TouchControl): values kept, press frames tracked.
namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal override float Magnitude => System.Math.Abs(value);
    }

    public class ButtonControl : AxisControl
    {
        /// <summary>
        /// Fixed at 0.5 here, whereas Unity takes the default press point from its input settings.
        /// </summary>
        internal const float PressPoint = 0.5f;
        internal int pressFrame = -1, releaseFrame = -1;

        public bool isPressed => value >= PressPoint;
        public bool wasPressedThisFrame => pressFrame == Time.frameCount;
        public bool wasReleasedThisFrame => releaseFrame == Time.frameCount;

        public bool IsPressed(float buttonPressPoint = 0f) => value >= (buttonPressPoint > 0f ? buttonPressPoint : PressPoint);

        // Not Unity API: press and release the button as a device would.
        public void Press() => Set(1f);

        public void Release() => Set(0f);
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal override float Magnitude => value.magnitude;
    }

    public class DpadControl : Vector2Control
    {
        /// <summary>
        /// Here these buttons are separate from the Vector2 value of the dpad, unlike Unity, where
        /// the dpad's value is derived from them.
        /// </summary>
        public ButtonControl up { get; internal set; }
        public ButtonControl down { get; internal set; }
        public ButtonControl left { get; internal set; }
        public ButtonControl right { get; internal set; }
    }

    public class TouchControl : InputControl
    {
        public ButtonControl press { get; internal set; }
        public Vector2Control position { get; internal set; }
        public InputControl<TouchPhase> phase { get; internal set; }
        public InputControl<int> touchId { get; internal set; }

        internal override object BoxedValue => null;
    }
}
