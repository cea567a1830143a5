using Heroes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A party slot of the old shop window; it holds one HeroData.
/// </summary>
public class SlotContainer : MonoBehaviour, IHeroHolder
{
    [SerializeField] private Image icon;

    public HeroData HeroData { get; private set; } = new HeroData();

    public Hero GetHero() => HeroData.Hero;

    public void SetHero(Hero hero)
    {
        HeroData = new HeroData(hero);
        Refresh();
    }

    /// <summary>
    /// Puts the given hero data in this slot and returns what was here before.
    /// </summary>
    public HeroData Swap(HeroData heroData)
    {
        HeroData old = HeroData;
        HeroData = heroData ?? new HeroData();
        Refresh();
        return old;
    }

    public void Clear()
    {
        HeroData.Clear();
        Refresh();
    }

    private void Refresh()
    {
        if (!icon) return;
        icon.enabled = HeroData.IsValid();
        if (HeroData.IsValid()) icon.sprite = HeroData.Hero.Sprite;
    }
}
