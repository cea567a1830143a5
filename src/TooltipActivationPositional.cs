/*
 * When the tooltip operator reports a party hero, hides every cluster's presets and unhides only
 * the cluster matching the hero's Index. A null hero or an index of -1 leaves visibility
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;


public class TooltipActivationPositional : MonoBehaviour
{
    [SerializeField] private List<TooltipActivationPositionalAux> clusters = new List<TooltipActivationPositionalAux>();

    private TooltipAttributeOperator tooltipAttributeOperator;
    private void Awake()
    {
        tooltipAttributeOperator = gameObject.GetComponentPlugged<TooltipAttributeOperator>();
    }

    private void Start()
    {
        // Subscribes in Start, after Awake has found the operator.
        tooltipAttributeOperator.OnPartyHeroChange += OnPartyHeroChange;
    }

    private void OnPartyHeroChange(PartyHero partyHero)
    {
        if (!partyHero || partyHero.Index == -1)
        {
            return;
        }
        foreach (TooltipActivationPositionalAux cluster in clusters)
        {
            cluster.SetHidden(true);
        }

        // The hero's Index is used directly as a position in clusters, so clusters needs an entry
        // for each possible index.
        clusters[partyHero.Index].SetHidden(false);
    }
}
