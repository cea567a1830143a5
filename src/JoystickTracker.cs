/// <summary>
/// Holds two shared static touch ids; -1 is the value both start at and that Reset restores.
/// </summary>
public static class JoystickTracker {
    public static int MovementTouchId = -1;
    public static int RotationTouchId = -1;

    public static void Reset() {
        MovementTouchId = -1;
        RotationTouchId = -1;
    }
}
