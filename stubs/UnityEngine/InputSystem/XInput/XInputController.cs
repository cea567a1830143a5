// Stand-in for Unity Input System's XInputController: an Xbox pad, a Gamepad in every other respect.
namespace UnityEngine.InputSystem.XInput
{
    public class XInputController : Gamepad
    {
    }
}
