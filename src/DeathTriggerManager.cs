/*
 * Scene singleton that runs every serialized DeathTrigger for a dying unit, then raises
 * OnEntityDie with that unit's EntityController.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class DeathTriggerManager : MonoBehaviour
{
    [SerializeField] List<DeathTrigger> triggers = new List<DeathTrigger>();

    public Action<EntityController> OnEntityDie;

    public static DeathTriggerManager Instance;

    void Awake()
    {
        // A later copy destroys its whole GameObject, and the first instance keeps handling
        // deaths.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public void Trigger(Health dyingUnitHealth)
    {
        foreach (var trigger in triggers)
        {
            trigger.Activate(dyingUnitHealth);
        }

        OnEntityDie?.Invoke(dyingUnitHealth.GetComponent<EntityController>());
    }
}
