/// <summary>
/// Reports creative mode only outside duel mode and only when the creative difficulty modifier is
/// on.
/// </summary>
public class IsCreativeModeAux
{
    public static bool IsCreativeMode => !DuelProgressManager.IsGameModeDuel && DifficultyManager.GetModifierStatus(DifficultyModifierOptions.CreativeMode);
}
