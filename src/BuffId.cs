/// <summary>
/// Enumerator which stores all buff types.
/// </summary>
public enum BuffId
{
    /// <summary>
    /// Damage over time; Reduced by Counterspell
    /// Has been changed to bleed.
    /// </summary>
    Poison1 = 0,

    /// <summary>
    /// Values are explicit and have gaps, so a numeric value may name no member. Keep existing
    /// numbers when adding buffs.
    /// </summary>
    Bleed = 1,

    /// <summary>
    /// Used to damage buff, can be given directly or automatically (by claiming "damage up" item).
    /// </summary>
    DmgUp = 2,//2

    /// <summary>
    /// Pyromancer status effect, used for damage value display. Stacks for one.
    /// </summary>
    PyroBurn = 4,

    /// <summary>
    /// Berserk effect, increases attack speed.
    /// </summary>
    AtkSpeedBerserk = 6,

    /// <summary>
    /// Damage over time boosts.
    /// </summary>
    Bloodboil = 8,
    Frostbite = 9,
    FrostbiteImmunity = 10,
    BlizzardSlow = 11,

    /// <summary>
    /// Causes the unit to do no basic attacks.
    /// </summary>
    Barkskin = 13,
    Disarm = 14,//14

    /// <summary>
    /// Crystal bearer synergy, used to store bonus healing and increase healing amount.
    /// </summary>
    SynergyBarrier = 16,
    HotHand = 17,//17

    /// <summary>
    /// Heavenly synergy, increases damage by 100% and removes 1/3 of damage taken and reduces its own cooldown by 2 turns.
    /// </summary>
    Heavenly = 19,

    /// <summary>
    /// Protagonist effect, used for damage value display. Does nothing.
    /// </summary>
    Protagonist = 20,//20

    /// <summary>
    /// Neckrocan Explosion, used instakill effect and hide effect.
    /// </summary>
    ImpExplosion = 23,

    HopliteBreak = 24,

    /// <summary>
    /// Berserk skill cooldown.
    /// Used to lower berserk cooldown to 2 turns if wandering door item is used as an item.
    /// </summary>
    BerserkCooldown = 25,//25

    RogueTokenSteal = 27,//27

    MoshpitBuff = 29,//29

    /// <summary>
    /// Used to store attack speed malus for 3 turns.
    /// </summary>
    HasteSlowGeneric = 31,//31

    /// <summary>
    /// Used to stop next attack physical or magical attack.
    /// </summary>
    Block = 33,//33

    /// <summary>
    /// Used for special hero stack value,
    /// used for increased resist for pyro,
    /// used for stored damage for force user,
    /// used for berserk duration for plauge doc.
    /// </summary>
    HeroSpecific1 = 34,
    /// <summary>
    /// Three generic hero-specific slots share one enum with fixed numbers 34 to 36.
    /// </summary>
    HeroSpecific2 = 35,//35
    HeroSpecific3 = 36,//36

    /// <summary>
    /// Color change, used to display silenced and resisted heroes.
    /// </summary>
    ColorChange = 37,

    HuntressHunted = 40,

    /// <summary>
    /// Growth of the Druid... Haste Player
    /// </summary>
    DruidHaste = 42,

    /// <summary>
    /// Buff to grant haste then slow after _x_ turns.
    /// </summary>
    CastOnStillSlow = 43,
}
