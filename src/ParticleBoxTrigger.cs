using UnityEngine;

/// <summary>
/// Sits on something the player can pick (hero, item or token): while it is held, the particle
/// boxes of the slots that can take it light up.
/// </summary>
public class ParticleBoxTrigger : MonoBehaviour
{
    public enum Kind
    {
        Hero,
        Item,
        Token
    }

    public Color? ParticleColor { get; private set; }

    public Kind TriggerKind
    {
        get
        {
            if (GetComponent<ShopTokenDisplay>()) return Kind.Token;
            if (GetComponent<PartyItem>() || GetComponent<ShopItem>()) return Kind.Item;
            return Kind.Hero;
        }
    }

    public void TriggerApply()
    {
        if (ParticleBoxManager.Instance) ParticleBoxManager.Instance.ActivateTriggers(this);
    }

    public void TriggerRemove()
    {
        if (ParticleBoxManager.Instance) ParticleBoxManager.Instance.DeactivateTriggers();
    }

    public void TriggerSetColor(Color color)
    {
        ParticleColor = color;
    }
}
