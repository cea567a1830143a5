/*
 * Defines an icon asset made from the editor menu that holds a sprite and unlock settings.
 * SkinManager decides the unlock state, and the lock text joins a localized prefix with the saved
 * level.
 */
using Lean.Localization;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "New Icon", menuName = "King/Icon")]
public class IconData : SerializedScriptableObject
{
    public int Index;
    public bool IsBorder;
    public int SavedUnlockLevel;
	public bool EventUnlock;
    public bool Hide;
    public Sprite Image;
    public int LevelsToUnlock = 5;

    public bool Unlocked => SkinManager.IsIconUnlocked(this);
    public string GetUnlockInfo()
    {
        // Event icons skip the level text and return a fixed, unlocalized string.
        if (!EventUnlock)
        {
            return $"{LeanLocalization.GetTranslationText("iconSelect_lockedLevel")} {SavedUnlockLevel}";
        }

        return "Unlocked by event";
    }
}
