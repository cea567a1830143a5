/*
 * Computes the stats of a mutation as a child of its owner's attribute controller. Each
 * recalculation clears the attributes, copies the owner's level and hereditary attributes such as
 * hp, and adds level-based normal or duel values. Once in the party, it also receives party items
 * scaled by a factor. It recalculates when a hereditary owner attribute changes, when the owner's
 * level changes, and when any party attribute changes after entering the party.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MutationAttributeOperator : MonoBehaviour, IEnterParty
{
    [SerializeField]
    private float factor = 1f;

    /// <summary>
    /// A negative factorDuel means "use factor in duels too".
    /// </summary>
    [SerializeField]
    private float factorDuel = -1f;

    [SerializeField]
    private List<string> hereditaryAttributesRework = new() { "hp" };

    [SerializeField]
    private List<AttKeyValueList> normalAttributes = new()
    {
        //Normal Attributes
        new AttKeyValueList("hp", new int[] { 10, 20, 30 }),
        new AttKeyValueList("ad", new int[] { 3, 5, 7 }),
    };

    [SerializeField]
    private List<AttKeyValueList> duelAttributes = new()
    {
        //Duel Attributes
        new AttKeyValueList("hp", new int[] { 20, 35, 40 }),
        new AttKeyValueList("ad", new int[] { 5, 8, 11 }),
    };

    [SerializeField]
    private List<AttKeyValue> duelsExtraAttributes = new();

    [SerializeField]
    private AttributeController parentAttributeController;

    private AttributeController attributeController;

    private bool inParty;

    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();

        // With no parent assigned, it takes the attribute controller handed to the
        // MutationSelectionController on this object.
        if (!parentAttributeController)
        {
            MutationSelectionController mutationSelectionController = gameObject.GetComponentPlugged<MutationSelectionController>();
            parentAttributeController = mutationSelectionController.AttributeController;
        }

        // When the parent has a TooltipAttributeOperator, this registers as one of its tooltip
        // children instead of entering the party here. Otherwise it enters the party immediately,
        // so party items apply from the first calculation.
        if (parentAttributeController && parentAttributeController.TryGetComponent(out TooltipAttributeOperator tooltipAttributeOperator))
        {
            tooltipAttributeOperator.tooltipChildren.Add(this);
        }
        else
        {
            EnterParty();
        }
    }

    IEnumerator Start()
    {
        parentAttributeController.OnAttributeChange += OwnerAttributeChange;
        parentAttributeController.OnLevelChange += OwnerLevelChange;

        // The first full calculation runs one frame after the owner subscriptions are made.
        yield return null;

        CalculateKrasisStats();
    }

    private void OnDestroy()
    {
        ItemManager.Instance.OnPartyAttributeChange -= OnPartyAttributeChange;

        parentAttributeController.OnAttributeChange -= OwnerAttributeChange;
        parentAttributeController.OnLevelChange -= OwnerLevelChange;
    }

    private void OwnerAttributeChange(string attKey)
    {
        // List.Find returns null when no key matches, so non-hereditary changes are ignored.
        if (hereditaryAttributesRework.Find((string x) => x == attKey) == null)
        {
            return;
        }

        CalculateKrasisStats();
    }

    private void OnPartyAttributeChange(string key, AttributeValue value, bool removing)
    {
        CalculateKrasisStats();
    }

    private void OwnerLevelChange(int level)
    {
        CalculateKrasisStats();
    }

    public void EnterParty(bool isLoad = false)
    {
        // The flag is set before calculating, so this first pass already receives party items.
        inParty = true;

        CalculateKrasisStats();
        ItemManager.Instance.OnPartyAttributeChange += OnPartyAttributeChange;
    }

    public void CalculateKrasisStats()
    {
        // Clearing first makes each recalculation start over instead of stacking on the previous
        // result.
        attributeController.ClearAllAttributes();
        attributeController.SetLevel(parentAttributeController.GetLevel());

        //Inherit Hereditary Attributes
        foreach (string attKey in hereditaryAttributesRework)
        {
            attributeController.AddAttributeValue(attKey, new AttributeValue(parentAttributeController.GetAttribute(attKey)));
        }

        //Normal or Duel attributes?
        List<AttKeyValueList> localAttributes = DuelProgressManager.IsGameModeDuel ? duelAttributes : normalAttributes;

        foreach (AttKeyValueList attKeyValueList in localAttributes)
        {
            // The level used is the owner's, copied above.
            attributeController.AddAttributeValue(attKeyValueList.GetAttKeyLevel(attributeController.GetLevel()));
        }

        if (inParty)
        {
            ItemManager.Instance.ReceivePartyItems(attributeController, GetFactor());
        }
    }

    private float GetFactor()
    {
        // For example, with factor 1 and factorDuel -1 a duel uses 1, while factorDuel 0.5 would
        // use 0.5.
        if (DuelProgressManager.IsGameModeDuel && factorDuel >= 0)
        {
            return factorDuel;
        }

        return factor;
    }
}
