/*
 * A ScriptableObject asset that describes one hero skin: a sprite pair, a main color, weapon
 * sprites and keyed extras for sprites, sounds, colors, strings and prefabs. Sprite, weapon, sound
 * and color lookups fall back to baseSkin when this skin has no value, repeating until they reach
 * a skin whose baseSkin is itself. During the April Fools event outside Tutorial, the hero sprite
 * and the main color come from SkinManager's BardSkin. LoadData fills the data at runtime and can
 * mark the asset as its own base.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "New Skin", menuName = "King/Skin")]
public class SkinData : SerializedScriptableObject
{
    public string HeroID;
    public int Index;
    public int Cost = 1;
    public List<string> Tags = new List<string>();

    public bool ExternalUnlock;
    public bool Hide;

    /// <summary>
    /// Fallback chains end only at a skin whose baseSkin refers to itself.
    /// </summary>
    [SerializeField] private SkinData baseSkin;

    [SerializeField] private SkinPair heroBaseSkin;
    [SerializeField] private Color heroBaseColor = Color.white;
    [SerializeField] private List<Sprite> weapons = new List<Sprite>();

    [SerializeField] private Dictionary<string, SkinPair> extras = new Dictionary<string, SkinPair>();
    [SerializeField] private Dictionary<string, SkinSFX> extraSFX = new Dictionary<string, SkinSFX>();
    [SerializeField] private Dictionary<string, SkinColor> extraColor = new Dictionary<string, SkinColor>();
    [SerializeField] private Dictionary<string, string> extraString = new Dictionary<string, string>();
    [SerializeField] private Dictionary<string, GameObject> extraObject = new Dictionary<string, GameObject>();

    public bool Unlocked => SkinManager.IsSkinUnlocked(this);

    public static bool IsAprilFools =>
        EventSetter.Instance.Event == EventOptions.AprilFools &&
        WickedSaveManager.CurrentGameMode != "Tutorial";

    public Sprite GetHeroSkin(SkinController skinController)
    {
        return GetHeroSkin(skinController.IsShadow);
    }

    public Sprite GetHeroSkin(bool isShadow = false)
    {
        Sprite skin;
        if (IsAprilFools)
        {
            var aprilFoolsSkin = SkinManager.Instance.BardSkin;
            // BardSkin itself skips the redirect, so it does not call back into itself.
            if (aprilFoolsSkin != this)
            {
                return aprilFoolsSkin.GetHeroSkin(isShadow);
            }
        }

        skin = heroBaseSkin.Get(isShadow);
        // A skin with no sprite and baseSkin B returns B's sprite, while a base skin with no
        // sprite returns null.
        if (skin != null || baseSkin == this)
        {
            return skin;
        }

        return baseSkin.GetHeroSkin(isShadow);
    }

    public Color GetMainColor()
    {
        if (IsAprilFools)
        {
            var aprilFoolsSkin = SkinManager.Instance.BardSkin;
            if (aprilFoolsSkin != this)
            {
                // The main color has no baseSkin fallback, and the redirect reads BardSkin's own
                // field directly.
                return aprilFoolsSkin.heroBaseColor;
            }
        }

        return heroBaseColor;
    }

    public List<Sprite> GetWeaponsSkin()
    {
        // An empty weapons list counts as missing and falls back.
        if (!weapons.IsEmpty() || baseSkin == this)
            return weapons;

        return baseSkin.GetWeaponsSkin();
    }

    public Sprite GetExtraSkin(SkinController skinController)
    {
        return GetExtraSkin(skinController.ExtraID, skinController.IsShadow);
    }

    public Sprite GetExtraSkin(string extraId, bool isShadow = false)
    {
        Sprite skin = null;
        // A missing key and an entry with no matching sprite both fall back to baseSkin.
        if (extras.TryGetValue(extraId, out var skinPair))
        {
            skin = skinPair.Get(isShadow);
        }

        if (skin != null || baseSkin == this)
        {
            return skin;
        }

        return baseSkin.GetExtraSkin(extraId, isShadow);
    }

    public Sprite SmartGetSkin(SkinController skinController)
    {
        // An empty ExtraID means the plain hero sprite is used.
        if (skinController.ExtraID != "")
        {
            return GetExtraSkin(skinController);
        }

        return GetHeroSkin(skinController);
    }

    public SkinSFX GetSFX(string id)
    {
        if (extraSFX.TryGetValue(id, out var result))
            return result;
        // Null comes back only once the chain reaches its self-based skin without a match.
        if (baseSkin == this)
            return null;
        return baseSkin.GetSFX(id);
    }

    public Color GetColor(string id, bool isShadow = false)
    {
        Color skin = Color.clear;
        if (extraColor.TryGetValue(id, out var skinPair))
        {
            skin = skinPair.Get(isShadow);
        }

        // A stored color equal to Color.clear is treated as missing and resolved from baseSkin.
        if (skin != Color.clear || baseSkin == this)
        {
            return skin;
        }

        return baseSkin.GetColor(id, isShadow);
    }

    /// <summary>
    /// GetString and GetObject read only this skin, with no baseSkin fallback, and return null for
    /// a missing key.
    /// </summary>
    public string GetString(string id)
    {
        return extraString.TryGetValue(id, out var result) ? result : null;
    }

    public GameObject GetObject(string id)
    {
        return extraObject.TryGetValue(id, out var result) ? result : null;
    }

    public void LoadData(string heroID, SkinPair heroBaseSkin, Color heroBaseColor, List<Sprite> weapons,
        Dictionary<string, SkinPair> extras, bool isBaseSkin)
    {
        HeroID = heroID;
        this.heroBaseSkin = heroBaseSkin;
        this.weapons = weapons;
        this.extras = extras;
        this.heroBaseColor = heroBaseColor;

        // When isBaseSkin is false, baseSkin is left as it was.
        if (isBaseSkin)
        {
            baseSkin = this;
        }
    }
}
