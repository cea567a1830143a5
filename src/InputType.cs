/// <summary>
/// Values of InputTypeManager.inputType that the code names. Touch is the first mobile scheme, the
/// two virtual joysticks.
/// </summary>
public static class InputType
{
    public const int Touch = 0;
}
