// Stand-in for Unity Input System's InputSystem: the device list (a desktop starts with a mouse and a keyboard), onEvent and onAnyButtonPress for simulated input.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static readonly List<InputDevice> deviceList = new List<InputDevice>();
        private static readonly ControlObservable anyButtonPress = new ControlObservable();
        private static bool initialized;

        public static event Action<InputEventPtr, InputDevice> onEvent;

        public static IObservable<InputControl> onAnyButtonPress => anyButtonPress;

        public static TDevice AddDevice<TDevice>() where TDevice : InputDevice, new()
        {
            EnsureDevices();
            var device = new TDevice();
            deviceList.Add(device);
            if (device is Gamepad gamepad) Gamepad.s_All.Add(gamepad);
            device.MakeCurrent();
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (deviceList.Remove(device)) device.OnRemoved();
        }

        // A new run: no action enabled, no listener, and the desktop's own fresh mouse and keyboard on first use.
        internal static void Reset()
        {
            foreach (InputAction action in InputAction.enabledActions.ToArray()) action.Disable();
            foreach (InputDevice device in deviceList.ToArray()) RemoveDevice(device);
            initialized = false;
            anyButtonPress.observers.Clear();
            onEvent = null;
        }

        internal static void EnsureDevices()
        {
            if (initialized) return;
            initialized = true;
            AddDevice<Mouse>();
            AddDevice<Keyboard>();
        }

        /// <summary>
        /// This runs inside Set, so onEvent, onAnyButtonPress and actions see the change in the
        /// same call, unlike Unity, which queues device events and processes them in its next input
        /// update.
        /// </summary>
        internal static void NotifyChange(InputControl control, float before)
        {
            bool pressed = false;
            if (control is ButtonControl button)
            {
                bool was = before >= ButtonControl.PressPoint;
                if (button.isPressed && !was)
                {
                    button.pressFrame = Time.frameCount;
                    pressed = true;
                }
                else if (!button.isPressed && was)
                {
                    button.releaseFrame = Time.frameCount;
                }
            }
            InputDevice device = control.device;
            if (device == null || !deviceList.Contains(device)) return;
            device.MakeCurrent();
            if (onEvent != null)
            {
                var inputEvent = new InputEventPtr(control);
                foreach (Action<InputEventPtr, InputDevice> handler in onEvent.GetInvocationList()) Engine.Guard(() => handler(inputEvent, device));
            }
            if (pressed)
            {
                foreach (IObserver<InputControl> observer in anyButtonPress.observers.ToArray()) Engine.Guard(() => observer.OnNext(control));
            }
            foreach (InputAction action in InputAction.enabledActions.ToArray()) action.OnControlChanged(control);
        }

        // "<Layout>/relative/path": the last added device of that layout (or a subclass of it), and its control.
        internal static InputControl Resolve(string bindingPath)
        {
            EnsureDevices();
            if (!Parse(bindingPath, out string layout, out string relative)) return null;
            // Only one device is used here, the last one added, unlike Unity, which resolves a
            // binding to the matching control on every device of that layout.
            for (int i = deviceList.Count - 1; i >= 0; i--)
            {
                if (IsLayout(deviceList[i], layout)) return deviceList[i].FindControl(relative);
            }
            return null;
        }

        internal static bool Matches(string bindingPath, InputControl control) =>
            Parse(bindingPath, out string layout, out string relative) && control.device != null && IsLayout(control.device, layout)
            && string.Equals(relative, control.relativePath, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Only the "&lt;Layout&gt;/path" form parses here, so wildcards, usages and other path
        /// syntax that Unity accepts give no match.
        /// </summary>
        private static bool Parse(string bindingPath, out string layout, out string relative)
        {
            layout = relative = null;
            if (string.IsNullOrEmpty(bindingPath) || bindingPath[0] != '<') return false;
            int close = bindingPath.IndexOf(">/", StringComparison.Ordinal);
            if (close < 0) return false;
            layout = bindingPath.Substring(1, close - 1);
            relative = bindingPath.Substring(close + 2);
            return true;
        }

        private static bool IsLayout(InputDevice device, string layout)
        {
            for (Type t = device.GetType(); t != null && t != typeof(InputDevice); t = t.BaseType)
            {
                if (string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        private sealed class ControlObservable : IObservable<InputControl>
        {
            internal readonly List<IObserver<InputControl>> observers = new List<IObserver<InputControl>>();

            public IDisposable Subscribe(IObserver<InputControl> observer)
            {
                observers.Add(observer);
                return new Subscription(() => observers.Remove(observer));
            }
        }

        private sealed class Subscription : IDisposable
        {
            private Action dispose;

            public Subscription(Action dispose) => this.dispose = dispose;

            public void Dispose()
            {
                dispose?.Invoke();
                dispose = null;
            }
        }
    }

    public static class Observable
    {
        public static IDisposable Call<TValue>(this IObservable<TValue> source, Action<TValue> action) => source.Subscribe(new CallObserver<TValue>(action));

        private sealed class CallObserver<TValue> : IObserver<TValue>
        {
            private readonly Action<TValue> action;

            public CallObserver(Action<TValue> action) => this.action = action;

            public void OnNext(TValue value) => action(value);

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
