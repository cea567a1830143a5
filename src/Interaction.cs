/// <summary>
/// The possible reward types for a node
/// </summary>
public enum InteractionNodeRewardType
{
    /// <summary>
    /// Gold is 0 and is the default reward type.
    /// </summary>
    Gold,
    GoldLoss,
    GoldPool,
    Token,
    Item,
    ItemRarity,
    ItemRefined,
    ItemWithLevel,
    HeroRemove,
    HeroGetTokens,
    HeroDuplicate
}

/// <summary>
/// The target of a reward for a node
/// </summary>
public enum InteractionNodeRewardTarget
{
    /// <summary>
    /// Self is 0 and is the default target.
    /// </summary>
    Self,
    Opposite
}

/// <summary>
/// The possible interaction of the player with the reward
/// </summary>
public enum Interaction
{
    /// <summary>
    /// Noone is 0 and is the default interaction.
    /// </summary>
    Noone,
    Default,
    Treasure
}
