// Stand-in for Unity Input System's DualShockGamepad: a PlayStation pad, a Gamepad in every other respect.
namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad
    {
    }
}
