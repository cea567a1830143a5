/// <summary>
/// Accepts an EffectBase that is passed to the implementing object.
/// </summary>
public interface IEffect
{
    void ReceiveEffect(EffectBase newEffect);
}
