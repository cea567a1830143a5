/// <summary>
/// Registers itself, lists its keys and accepts keyed values, which are treated as percentages by
/// default.
/// </summary>
public interface IAttributeReceiver
{
    void RegisterReceiver();
    string[] GetAttributeKeys();
    void ReceiveAttribute(string attributeKey, float value, bool percentage = true);
}
