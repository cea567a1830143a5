/// <summary>
/// Menu states. closed is 0, so a default value means the menu is closed.
/// </summary>
public enum MenuState
{
    closed,
    main,
    achievements,
    compendiumItems
}
