/// <summary>
/// Input device kinds, with gamepads split into PlayStation, Xbox and generic.
/// </summary>
public enum DeviceType
{
    Mouse,
    Keyboard,
    GamepadPlaystation,
    GamepadXbox,
    GamepadGeneric
}
