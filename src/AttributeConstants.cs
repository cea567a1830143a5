/// <summary>
/// Holds the string keys under which attributes are stored and looked up in an
/// AttributeController's dictionaries. Values are matched by key, so the same key has to be used
/// both to add a value and to remove it.
/// </summary>
public class AttributeConstants
{
    //BASE_STATS
    public const string AttackDamage = "ad";
    public const string MagicDamage = "ap";
    public const string Damage = "dmg";
    /// <summary>
    /// This is the only key that the one-argument CalculateCooldown sums. The attack speed buff
    /// adds its Mult under this key.
    /// </summary>
    public const string Cooldown = "cdr";
    public const string NoCooldown = "nocdr";
    public const string MovementSpeed = "mSpeed";
    public const string MovementSlow = "mSlow";
    /// <summary>
    /// AttackSpeedModifierEffect reads this key and adds it to its own base duration.
    /// </summary>
    public const string Duration = "duration";
    public const string HealPower = "heal";
    public const string HealReduction = "healReduction";
    public const string ProjectileSize = "pSize";
    public const string ProjectileSpeed = "pSpeed";
    public const string Radius = "radius";
    public const string Armor = "armor";
    public const string MaxHealth = "hp";
    public const string RangeMelee = "melee";
    public const string RangeLong = "long";
    public const string RangeMedium = "medium";
    public const string RangeShort = "short";

    public const string Cold = "cold";
    public const string ColdActive = "coldActive";
    public const string Block = "block";
    public const string Barkskin = "barkskin";
    public const string Bleed = "bleed";
    public const string PocketCleric = "pocketCleric";
    public const string Root = "root";
    public const string Haste = "haste";
    public const string FixedCooldown = "fixedcdr";
    public const string HasteSlow = "hasteSlow";
    public const string Stun = "stun";
    public const string Burn = "burn";
    public const string Gold = "gold";
}
