// Stand-in for Unity Input System's InputAction: phases, callbacks, bindings with overrides; driven by bound device controls or by Simulate/Press/Release (not Unity API).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public class InputAction
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        private readonly List<Binding> bindings = new List<Binding>();
        private object value;
        private InputControl activeControl;
        private bool pressed;
        private int pressFrame = -1, releaseFrame = -1, performFrame = -1;

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (!string.IsNullOrEmpty(binding)) AddBinding(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; }
        public bool triggered => performFrame == Time.frameCount;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            enabledActions.Add(this);
        }

        // An action that is in progress is canceled, as Unity does.
        public void Disable()
        {
            if (!enabled) return;
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed) Fire(InputActionPhase.Canceled);
            value = null;
            pressed = false;
            activeControl = null;
            enabled = false;
            phase = InputActionPhase.Disabled;
            enabledActions.Remove(this);
        }

        /// <summary>
        /// A value of another type gives default here, unlike Unity, which throws when TValue does
        /// not match the control's value type.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;

        public bool IsPressed() => pressed;

        public bool WasPressedThisFrame() => pressFrame == Time.frameCount;

        public bool WasReleasedThisFrame() => releaseFrame == Time.frameCount;

        public void AddBinding(string path) => bindings.Add(new Binding { path = path });

        /// <summary>
        /// The composite name is ignored here, so every composite reads as a normalized 2D vector,
        /// unlike Unity, which picks the composite by that name.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            bindings.Add(new Binding { path = composite, isComposite = true });
            return new CompositeSyntax(this);
        }

        /// <summary>
        /// group is ignored here, unlike Unity, which also filters by binding group.
        /// </summary>
        public int GetBindingIndex(string group = null, string path = null) =>
            bindings.FindIndex(b => path == null || string.Equals(b.path, path, StringComparison.OrdinalIgnoreCase));

        // An empty override path disables the binding.
        public void ApplyBindingOverride(int bindingIndex, string path) => bindings[bindingIndex].overridePath = path;

        public void RemoveBindingOverride(int bindingIndex) => bindings[bindingIndex].overridePath = null;

        // Not Unity API: the action receives this value as if a bound control had produced it (the control defaults to the
        // first binding that resolves on the current devices). Nothing happens while the action is disabled.
        public void Simulate<TValue>(TValue newValue, InputControl control = null) where TValue : struct => Apply(newValue, control ?? DefaultControl());

        // Not Unity API: a button press and release.
        public void Press(InputControl control = null) => Simulate(1f, control);

        public void Release(InputControl control = null) => Simulate(0f, control);

        public override string ToString() => actionMap != null ? actionMap.name + "/" + name : name;

        /// <summary>
        /// Only the first matching binding counts, and the control that changed last sets the
        /// value, unlike Unity, which weighs all bound controls and keeps the most actuated one.
        /// </summary>
        internal void OnControlChanged(InputControl control)
        {
            for (int i = 0; i < bindings.Count; i++)
            {
                Binding b = bindings[i];
                if (b.isComposite || !InputSystem.Matches(b.EffectivePath, control)) continue;
                Apply(b.isPartOfComposite ? CompositeValue(i) : control.BoxedValue, control);
                return;
            }
        }

        private InputControl DefaultControl()
        {
            foreach (Binding b in bindings)
            {
                InputControl control = b.isComposite ? null : InputSystem.Resolve(b.EffectivePath);
                if (control != null) return control;
            }
            return null;
        }

        // A 2D vector composite: up/down/left/right parts, normalized as Unity's default mode does.
        private object CompositeValue(int part)
        {
            int head = part;
            while (head > 0 && !bindings[head].isComposite) head--;
            float x = 0f, y = 0f;
            for (int i = head + 1; i < bindings.Count && bindings[i].isPartOfComposite; i++)
            {
                float amount = InputSystem.Resolve(bindings[i].EffectivePath)?.Magnitude ?? 0f;
                switch (bindings[i].name?.ToLowerInvariant())
                {
                    case "up": y += amount; break;
                    case "down": y -= amount; break;
                    case "left": x -= amount; break;
                    case "right": x += amount; break;
                }
            }
            var vector = new Vector2(x, y);
            return vector == Vector2.zero ? vector : vector.normalized;
        }

        private void Apply(object newValue, InputControl control)
        {
            if (!enabled) return;
            value = newValue;
            activeControl = control;
            float magnitude = Magnitude(newValue);
            bool wasPressed = pressed;
            pressed = magnitude >= ButtonControl.PressPoint;
            if (pressed && !wasPressed) pressFrame = Time.frameCount;
            if (!pressed && wasPressed) releaseFrame = Time.frameCount;
            switch (type)
            {
                case InputActionType.Button:
                    // Started and Performed fire together when the value crosses 0.5, unlike
                    // Unity, where a button action starts as soon as it is actuated and performs
                    // only at the press point.
                    if (pressed && !wasPressed)
                    {
                        Fire(InputActionPhase.Started);
                        Fire(InputActionPhase.Performed);
                    }
                    else if (!pressed && wasPressed)
                    {
                        Fire(InputActionPhase.Canceled);
                    }
                    break;
                case InputActionType.Value:
                    if (magnitude > 0f)
                    {
                        if (phase == InputActionPhase.Waiting) Fire(InputActionPhase.Started);
                        Fire(InputActionPhase.Performed);
                    }
                    else if (phase != InputActionPhase.Waiting)
                    {
                        Fire(InputActionPhase.Canceled);
                    }
                    break;
                default:
                    Fire(InputActionPhase.Performed);
                    break;
            }
        }

        private static float Magnitude(object v)
        {
            switch (v)
            {
                case null: return 0f;
                case float f: return Math.Abs(f);
                case int i: return Math.Abs(i);
                case bool b: return b ? 1f : 0f;
                case Vector2 vector: return vector.magnitude;
                default: return 1f;
            }
        }

        private void Fire(InputActionPhase newPhase)
        {
            phase = newPhase;
            if (newPhase == InputActionPhase.Performed) performFrame = Time.frameCount;
            var context = new CallbackContext(this, activeControl, newPhase, newPhase == InputActionPhase.Canceled ? null : value);
            Action<CallbackContext> handlers = newPhase == InputActionPhase.Started ? started : newPhase == InputActionPhase.Performed ? performed : canceled;
            if (handlers != null)
            {
                foreach (Action<CallbackContext> handler in handlers.GetInvocationList()) Engine.Guard(() => handler(context));
            }
            actionMap?.RaiseTriggered(context);
            if (newPhase == InputActionPhase.Canceled) phase = enabled ? InputActionPhase.Waiting : InputActionPhase.Disabled;
        }

        public struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase, object value)
            {
                this.action = action;
                this.control = control;
                this.phase = phase;
                this.value = value;
            }

            public InputAction action { get; }
            public InputControl control { get; }
            public InputActionPhase phase { get; }
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }

        public struct CompositeSyntax
        {
            private readonly InputAction action;

            internal CompositeSyntax(InputAction action) => this.action = action;

            public CompositeSyntax With(string name, string binding)
            {
                action.bindings.Add(new Binding { name = name, path = binding, isPartOfComposite = true });
                return this;
            }
        }

        private sealed class Binding
        {
            public string name, path, overridePath;
            public bool isComposite, isPartOfComposite;

            public string EffectivePath => overridePath ?? path;
        }
    }
}
