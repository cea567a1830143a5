/// <summary>
/// Button colours where None is -1, so Green through Yellow take the values 0 to 4.
/// </summary>
public enum ButtonColor
{
    None = -1,

    Green,
    Red,
    Purple,
    Grey,
    Yellow
}
