/// <summary>
/// Party entry hook. isLoad stays false unless a caller explicitly passes true.
/// </summary>
public interface IEnterParty
{
    void EnterParty(bool isLoad = false);
}
