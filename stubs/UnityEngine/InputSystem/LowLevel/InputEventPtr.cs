// Stand-in for Unity Input System's InputEventPtr: one input event, holding the controls it changed.
namespace UnityEngine.InputSystem.LowLevel
{
    public struct InputEventPtr
    {
        private readonly InputControl[] controls;

        internal InputEventPtr(params InputControl[] controls)
        {
            this.controls = controls;
        }

        internal bool Contains(InputControl control) => controls != null && System.Array.IndexOf(controls, control) >= 0;
    }
}
