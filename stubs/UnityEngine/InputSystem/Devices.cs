// Stand-in for Unity Input System's devices (InputDevice, Pointer, Mouse, Keyboard, Gamepad, Touchscreen) with their controls; no hardware, values come from Set/Press.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum TouchPhase
    {
        None,
        Began,
        Moved,
        Ended,
        Canceled,
        Stationary
    }

    public enum Key
    {
        None,
        Space,
        Enter,
        Tab,
        Escape,
        Backspace,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public class InputDevice : InputControl
    {
        private readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        public InputDevice()
        {
            name = GetType().Name;
            device = this;
        }

        internal override object BoxedValue => null;

        public virtual void MakeCurrent()
        {
        }

        internal virtual void OnRemoved()
        {
        }

        internal virtual InputControl FindControl(string relativePath) => controls.TryGetValue(relativePath, out InputControl control) ? control : null;

        protected T Add<T>(string relativePath) where T : InputControl, new()
        {
            var control = new T { device = this, relativePath = relativePath, name = relativePath.Substring(relativePath.LastIndexOf('/') + 1) };
            controls[relativePath] = control;
            return control;
        }

        // The device that was made current last among the added ones of type T, when the current one goes away.
        internal static T Latest<T>(InputDevice removed) where T : InputDevice
        {
            T found = null;
            foreach (InputDevice d in InputSystem.deviceList)
            {
                if (d != removed && d is T t) found = t;
            }
            return found;
        }
    }

    public class Pointer : InputDevice
    {
        public Vector2Control position { get; }

        public Pointer()
        {
            position = Add<Vector2Control>("position");
        }
    }

    public class Mouse : Pointer
    {
        private static Mouse s_Current;

        public static Mouse current
        {
            get
            {
                // The first read of any current property adds a Mouse and a Keyboard
                // (InputSystem.EnsureDevices), whereas Unity lists the devices the platform
                // reports.
                InputSystem.EnsureDevices();
                return s_Current;
            }
        }

        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public Vector2Control scroll { get; }

        public Mouse()
        {
            leftButton = Add<ButtonControl>("leftButton");
            rightButton = Add<ButtonControl>("rightButton");
            middleButton = Add<ButtonControl>("middleButton");
            scroll = Add<Vector2Control>("scroll");
        }

        public override void MakeCurrent() => s_Current = this;

        internal override void OnRemoved()
        {
            if (s_Current == this) s_Current = Latest<Mouse>(this);
        }
    }

    public class Keyboard : InputDevice
    {
        private static Keyboard s_Current;

        public static Keyboard current
        {
            get
            {
                InputSystem.EnsureDevices();
                return s_Current;
            }
        }

        // Every key exists; its control is made on first use, named as in binding paths ("<Keyboard>/b").
        public ButtonControl this[Key key] => (ButtonControl)FindControl(char.ToLowerInvariant(key.ToString()[0]) + key.ToString().Substring(1));

        public ButtonControl escapeKey => this[Key.Escape];
        public ButtonControl enterKey => this[Key.Enter];
        public ButtonControl cKey => this[Key.C];
        /// <summary>
        /// Here shift and alt are plain buttons of their own, unlike Unity, where they are
        /// synthetic and read as pressed when either the left or the right key is.
        /// </summary>
        public ButtonControl shiftKey => (ButtonControl)FindControl("shift");
        public ButtonControl altKey => (ButtonControl)FindControl("alt");

        /// <summary>
        /// Any path not yet known becomes a new button, so a lookup here never gives null, unlike
        /// Unity, where a keyboard has a fixed set of keys and an unknown path finds nothing.
        /// </summary>
        internal override InputControl FindControl(string relativePath) => base.FindControl(relativePath) ?? Add<ButtonControl>(relativePath);

        public override void MakeCurrent() => s_Current = this;

        internal override void OnRemoved()
        {
            if (s_Current == this) s_Current = Latest<Keyboard>(this);
        }
    }

    public class Gamepad : InputDevice
    {
        private static Gamepad s_Current;
        internal static readonly List<Gamepad> s_All = new List<Gamepad>();

        public static Gamepad current
        {
            get
            {
                InputSystem.EnsureDevices();
                return s_Current;
            }
        }

        public static IReadOnlyList<Gamepad> all => s_All;

        public ButtonControl buttonNorth { get; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public Vector2Control leftStick { get; }
        public Vector2Control rightStick { get; }
        public DpadControl dpad { get; }

        public Gamepad()
        {
            buttonNorth = Add<ButtonControl>("buttonNorth");
            buttonSouth = Add<ButtonControl>("buttonSouth");
            buttonEast = Add<ButtonControl>("buttonEast");
            buttonWest = Add<ButtonControl>("buttonWest");
            leftShoulder = Add<ButtonControl>("leftShoulder");
            rightShoulder = Add<ButtonControl>("rightShoulder");
            leftTrigger = Add<ButtonControl>("leftTrigger");
            rightTrigger = Add<ButtonControl>("rightTrigger");
            leftStickButton = Add<ButtonControl>("leftStickPress");
            rightStickButton = Add<ButtonControl>("rightStickPress");
            startButton = Add<ButtonControl>("start");
            selectButton = Add<ButtonControl>("select");
            leftStick = Add<Vector2Control>("leftStick");
            rightStick = Add<Vector2Control>("rightStick");
            dpad = Add<DpadControl>("dpad");
            dpad.up = Add<ButtonControl>("dpad/up");
            dpad.down = Add<ButtonControl>("dpad/down");
            dpad.left = Add<ButtonControl>("dpad/left");
            dpad.right = Add<ButtonControl>("dpad/right");
        }

        public override void MakeCurrent() => s_Current = this;

        internal override void OnRemoved()
        {
            s_All.Remove(this);
            if (s_Current == this) s_Current = Latest<Gamepad>(this);
        }
    }

    public class Touchscreen : Pointer
    {
        private static Touchscreen s_Current;
        private readonly TouchControl[] touchArray = new TouchControl[10];

        public static Touchscreen current
        {
            get
            {
                InputSystem.EnsureDevices();
                return s_Current;
            }
        }

        public IReadOnlyList<TouchControl> touches => touchArray;

        /// <summary>
        /// Here this is the same control as touches[0], unlike Unity, where primaryTouch is a
        /// separate control that follows the first finger down.
        /// </summary>
        public TouchControl primaryTouch => touchArray[0];

        public Touchscreen()
        {
            for (int i = 0; i < touchArray.Length; i++)
            {
                string touch = "touch" + i;
                TouchControl control = touchArray[i] = Add<TouchControl>(touch);
                control.press = Add<ButtonControl>(touch + "/press");
                control.position = Add<Vector2Control>(touch + "/position");
                control.phase = Add<InputControl<TouchPhase>>(touch + "/phase");
                control.touchId = Add<InputControl<int>>(touch + "/touchId");
            }
        }

        public override void MakeCurrent() => s_Current = this;

        internal override void OnRemoved()
        {
            if (s_Current == this) s_Current = Latest<Touchscreen>(this);
        }
    }
}
