/*
 * Puts a biomass cost in front of nextSkill. The skill fires only when the pool holds at least
 * biomassCost, and the biomass is spent only after nextSkill succeeds.
 */
using UnityEngine;

public class ConsumeBiomassSkill : BaseSkill
{
    [SerializeField]
    float biomassCost = 25f;
    [SerializeField]
    BaseSkill nextSkill;

    BiomassController biomassController;

    private void Awake()
    {
        // Owned entities draw from their owner's pool, and entities without an owner use their
        // own.
        EntityController owner = gameObject.GetComponentPlugged<EntityController>().GetOwner();
        if (owner)
            biomassController = owner.GetComponent<BiomassController>(); 
        else
            biomassController = gameObject.GetComponentPlugged<BiomassController>(); 
    }

    public override bool TrySkill(out float cooldown)
    {
        cooldown = 0f;
        if (!biomassController)
            return false;
        if (!biomassController.HasEnoughBiomass(biomassCost))
            return false;
        // When nextSkill fails, no biomass is spent and cooldown keeps whatever nextSkill wrote.
        if (!nextSkill.TrySkill(out cooldown))
            return false;

        biomassController.TryConsumeBiomass(biomassCost);
        return true;
    }
}
