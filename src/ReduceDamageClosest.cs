/*
 * Registers a damage modifier on the entity's Health that scales incoming payloads by
 * damageReduction, depending on how far the payload's owner stands from this entity.
 */
using UnityEngine;

public class ReduceDamageClosest : MonoBehaviour
{
    [SerializeField]
    private float distance = 2f;

    [SerializeField]
    private float damageReduction = 0.8f;

    [SerializeField]
    private bool invert = false;

    private EntityController entityController;
    private BuffController buffController;
    private Health health;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
        health = gameObject.GetComponentPlugged<Health>();
    }

    private void Start()
    {
        // The SigilReduction marker buff, added just below, lets only one of these components per
        // entity register the modifier.
        if (buffController.TryGetBuff("SigilReduction", out var buff))
        {
            return;
        }

        buffController.ReceiveBuff(new EmptyBuff("SigilReduction"), entityController);

        health.OnBeforeDamageDealt += new System.ValueTuple<int, System.Func<DamagePayload, DamagePayload>>(1, payload =>
        {
            if (payload.Owner && entityController && payload.Owner != entityController)
            {
                // Reduction applies when "farther than distance" equals invert. With invert false,
                // an attacker 1.5 away turns 50 damage into 40; with invert true, only attackers
                // beyond 2 are reduced.
                if ((Vector3.Distance(payload.Owner.transform.position, entityController.transform.position) > distance) == invert)
                {
                    payload.Value *= damageReduction;
                }
            }

            return payload;
        });
    }
}
