/// <summary>
/// Lists its attribute keys and gives a keyed attribute to a receiver; the removal flag takes the
/// attribute back.
/// </summary>
public interface IAttributeGiver
{
    string [] GetAttributeKeys();
    void GiveAttribute(string attributeKey, IAttributeReceiver receiver, bool removal);
}
