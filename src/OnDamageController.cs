/*
 * Reports damage dealt through an event and passes the same amount up a chain of owner
 * controllers, each of which raises its own event.
 */
using System;
using UnityEngine;

public class OnDamageController : MonoBehaviour
{
    public OnDamageController OwnerOnDamageController;
    public Action<float> OnDamageCaused;

    public void DamageCaused(float amount)
    {
        // Zero or negative amounts are dropped before any listener or owner sees them.
        if (amount <= 0) return;
        OnDamageCaused?.Invoke(amount);
        if (OwnerOnDamageController)
        {
            OwnerOnDamageController.DamageCaused(amount);
        }
    }
    
    public void SetNewOwner(OnDamageController owner)
    {
        OwnerOnDamageController = owner;
    }
}
