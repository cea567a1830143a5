/*
 * Holds references to a hero's data, its mutation attribute operators and its Krasis attribute
 * controllers, plus a level-up handler that takes the new level.
 */
using System.Collections.Generic;
using UnityEngine;

public class KrasisTooltipAttributeOnLevelUp : MonoBehaviour
{
    [SerializeField]
    private HeroDataRework heroDataRework;

    [SerializeField]
    private List<MutationAttributeOperator> mutationAttributes = new();

    [SerializeField]
    private List<AttributeController> krasisAttributes = new();

    private void OnOwnerLevelUp(int newLevel)
    {

    }
}
