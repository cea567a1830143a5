/*
 * Gives a pet a scaled share of the party's item attributes. On entering the party it receives the
 * existing party items at GetFactor, then mirrors each later party attribute add or remove,
 * multiplied by the same factor. Its attribute level follows the hero level minus one.
 */
using UnityEngine;

public class PetAttributeOperator : MonoBehaviour, IEnterParty
{
    [SerializeField]
    private float factor = 0.5f;
    [SerializeField]
    private float factorDuel = -1;

	private AttributeController attributeController;
	private HeroDataRework heroData;

	private void Awake()
	{
		attributeController = gameObject.GetComponentPlugged<AttributeController>();
		heroData = gameObject.GetComponentPlugged<HeroDataRework>();
		// Registers itself in the tooltip operator's children.
		gameObject.GetComponentPlugged<TooltipAttributeOperator>().tooltipChildren.Add(this);
    }

	private void Start() => heroData.OnLevelChange += OnLevelChange;
	public void EnterParty(bool isLoad = false)
    {
        // On load, items are not received again; only the subscription is restored.
        if (!isLoad)
            ItemManager.Instance.ReceivePartyItems(attributeController, GetFactor());
        
        // Unsubscribing first stops repeated EnterParty calls from adding the handler twice.
        ItemManager.Instance.OnPartyAttributeChange -= OnPartyAttributeChange;
        ItemManager.Instance.OnPartyAttributeChange += OnPartyAttributeChange;
    }

    private void OnDestroy()
    {
        if (ItemManager.Instance != null)
            ItemManager.Instance.OnPartyAttributeChange -= OnPartyAttributeChange;
    }
    
    private void OnPartyAttributeChange(string key, AttributeValue value, bool removing)
    {
        if(removing) attributeController.RemoveAttributeValue(key, value * GetFactor());
        else attributeController.AddAttributeValue(key, value * GetFactor());
    }

    /// <summary>
    /// Hero level 1 maps to attribute level 0.
    /// </summary>
    private void OnLevelChange(int level) => attributeController.SetLevel(level - 1);

    /// <summary>
    /// A negative factorDuel (default -1) means there is no duel override, so duels also use
    /// factor. For example, factorDuel 0.25 applies only in duel mode.
    /// </summary>
    private float GetFactor() => DuelProgressManager.IsGameModeDuel && factorDuel >= 0 ? factorDuel : factor;
}
