using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Income row for a hero gained in an interaction: name, portrait and level.
/// </summary>
public class EndCombatHudHeroIncome : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI heroName;
    [SerializeField] private TextMeshProUGUI heroLevel;
    [SerializeField] private Image heroImage;

    public void SetHeroName(string name)
    {
        heroName.text = name;
    }

    public void SwapHeroSprite(Sprite sprite)
    {
        heroImage.sprite = sprite;
    }

    public void SetHeroLevel(string level)
    {
        heroLevel.text = level;
    }
}
