/// <summary>
/// Four volume channels: music, effects, shop and bard, numbered 0 to 3.
/// </summary>
public enum VolumeType
{
    MusicVolume,
    EffectVolume,
    ShopVolume,
    BardVolume
}
