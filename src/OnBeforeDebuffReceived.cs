/*
 * Fires nextSkill whenever the entity's BuffController is about to receive a debuff, and also
 * whenever the optional cooldownLegoSkill resets its cooldown while a debuff is already present.
 * Both subscriptions are added in OnEnable and removed in OnDisable.
 */
using UnityEngine;

public class OnBeforeDebuffReceived : MonoBehaviour
{
    [SerializeField]
    private BaseSkill nextSkill = null;

    [SerializeField]
    private CooldownLegoSkill cooldownLegoSkill = null;

    private BuffController buffController = null;

    private void Awake()
    {
        // Resolved in Awake, which Unity runs before OnEnable, so the subscription there has a
        // controller to attach to.
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private void OnEnable()
    {
        buffController.OnBeforeDebuffReceive += OnBeforeDebuffReceive;

        if (cooldownLegoSkill)
        {
            cooldownLegoSkill.OnCooldownReset += CheckForDebuff;
        }
    }

    private void OnDisable()
    {
        buffController.OnBeforeDebuffReceive -= OnBeforeDebuffReceive;

        if (cooldownLegoSkill)
        {
            cooldownLegoSkill.OnCooldownReset -= CheckForDebuff;
        }
    }

    private void CheckForDebuff()
    {
        if (buffController.HasDebuff())
        {
            Activate();
        }
    }

    private void OnBeforeDebuffReceive(BuffBase buff)
    {
        Activate();
    }

    private void Activate()
    {
        nextSkill?.TrySkill(out _);
    }
}
