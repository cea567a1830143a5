/*
 * Reacts to every damage event in the game. For positive damage with a target, it sets this
 * entity's team to the opposite of the target's original team and sets the heal effect's base
 * value to healFactor times the damage. It then tries baseSkill. Example: 40 damage gives a heal
 * base of 0.25 × 40 = 10.
 */
using UnityEngine;

[RequireComponent(typeof(EntityController))]
public class DuelVariantDeepLifesteal : MonoBehaviour
{
    [SerializeField] 
    private float healFactor = 0.25f;
    
    [SerializeField] 
    private HealManualEffect healEffect;

    [SerializeField] 
    private BaseSkill baseSkill;

    private EntityController entityController;

    private void Awake()
    {
        entityController = gameObject.GetComponent<EntityController>();
    }

    private void OnEnable()
    {
        Health.GlobalDamageAfter += Activate;
    }

    private void OnDisable()
    {
        Health.GlobalDamageAfter -= Activate;
    }

    private void Activate(DamagePayload payload)
    {
        if (payload.Value <= 0)
        {
            return;
        }

        if (!payload.Target)
        {
            return;
        }
        
        // Original team 1 maps to 2, and any other team maps to 1.
        entityController.SetTeam(payload.Target.OriginalTeam == 1 ? 2 : 1);
        healEffect.SetValue(healFactor * payload.Value);
        baseSkill.TrySkill(out _);
    }
}
