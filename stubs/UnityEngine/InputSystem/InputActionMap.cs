// Stand-in for Unity Input System's InputActionMap and InputActionAsset: named groups of actions enabled together, actionTriggered for every phase.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap : IDisposable
    {
        private readonly List<InputAction> actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public bool enabled => actions.Exists(a => a.enabled);

        public event Action<InputAction.CallbackContext> actionTriggered;

        /// <summary>
        /// No checks are made here, unlike Unity, which throws when the name is empty or already
        /// used in the map, or when the map is enabled.
        /// </summary>
        public InputAction AddAction(string name, InputActionType type = default, string binding = null)
        {
            var action = new InputAction(name, type, binding) { actionMap = this };
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(a => a.Enable());

        public void Disable() => actions.ForEach(a => a.Disable());

        public void Dispose() => Disable();

        internal void RaiseTriggered(InputAction.CallbackContext context)
        {
            if (actionTriggered == null) return;
            foreach (Action<InputAction.CallbackContext> handler in actionTriggered.GetInvocationList()) Engine.Guard(() => handler(context));
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> maps = new List<InputActionMap>();

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }

        public void Enable() => maps.ForEach(m => m.Enable());

        public void Disable() => maps.ForEach(m => m.Disable());
    }
}
