/*
 * When the assigned owner's Health dies, this entity either has its own Health made to die or has
 * its GameObject destroyed, depending on killNotDestroy. The subscription lasts only while this
 * component is enabled.
 */
using UnityEngine;

public class LinkOwnerDestruction : MonoBehaviour
{
    [SerializeField] private Health ownerHealth;
    [SerializeField] private bool killNotDestroy;
    
    private EntityController entity;

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
    }

    private void OnEnable()
    {
        ownerHealth.OnDiedEvent += Activate;
    }

    private void OnDisable()
    {
        ownerHealth.OnDiedEvent -= Activate;
    }

    private void Activate(Health a)
    {
        if (killNotDestroy)
        {
            entity.GetComponent<Health>()?.Die();
            return;
        }

        Destroy(entity.gameObject);
    }
}
