/*
 * Cancels the linked toggle skill once every summon from the latest wave has died. Each new wave
 * resets the alive count, unhooks the death handler from the previous wave, and hooks it onto the
 * new summons, so deaths from earlier waves no longer count down.
 */
using System.Collections.Generic;
using UnityEngine;

public class EarlyComeback : MonoBehaviour
{
    [SerializeField] DirectionalSummonEffect directionalSummon;
    [SerializeField] ToogleGameObjectsSkill toogleGameObjects;
    int aliveCount;
    void Awake()
    {
        directionalSummon.OnSummonCreation += OnSummon;
    }
    void OnSummon(List<EntityController> summons)
    {
        aliveCount = summons.Count;
        foreach (EntityController oldSummon in oldSummons)
        {
            if(oldSummon!=null)
                oldSummon.GetComponent<Health>().OnDiedEvent -= OnSummonDeath;
        }
        foreach (EntityController sumonController in summons)
        {
            sumonController.GetComponent<Health>().OnDiedEvent += OnSummonDeath; 
        }
        oldSummons = new List<EntityController>(summons);
    }

    void OnSummonDeath(Health health)
    {
        aliveCount--;
        if (aliveCount <= 0)
        {
            toogleGameObjects?.CancelToogle();
        }
    }
    void OnDestroy()
    {
        foreach (EntityController oldSummon in oldSummons)
        {
            if (oldSummon != null)
                oldSummon.GetComponent<Health>().OnDiedEvent -= OnSummonDeath;
        }
    }
    /// <summary>
    /// The last wave's summons, kept so their death handlers can be removed later.
    /// </summary>
    List<EntityController> oldSummons = new List<EntityController>();
}
