/*
 * Swaps two object sets for a set time. Activation disables disabledObjects and enables
 * enableObjects, and the ToogleOff coroutine reverses both after duration seconds. A new
 * activation stops the running timer and starts a fresh one. CancelToogle reverts at once.
 * Activation always succeeds with zero cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToogleGameObjectsSkill : BaseSkill
{
    [SerializeField] float duration = 6;
    [SerializeField] List<GameObject> disabledObjects = new List<GameObject>();
    [SerializeField] List<GameObject> enableObjects = new List<GameObject>();
    Coroutine toogleRef;
    public override bool TrySkill(out float cooldown)
    {
        foreach (GameObject disable in disabledObjects)
        {
            disable.SetActive(false);
        }
        foreach (GameObject enable in enableObjects)
        {
            enable.SetActive(true);
        }
        // Without this, an earlier timer could revert the objects partway through the new
        // activation.
        if (toogleRef != null)
        {
            StopCoroutine(toogleRef);
        }
        // With a duration of zero or less, the swap stays until CancelToogle is called.
        if (duration > 0)
        {
            toogleRef = StartCoroutine(ToogleOff());
        }
        cooldown = 0;
        return true;
    }
    IEnumerator ToogleOff()
    {
        yield return new WaitForSeconds(duration);
        foreach (GameObject disable in disabledObjects)
        {
            disable.SetActive(true);
        }
        foreach (GameObject enable in enableObjects)
        {
            enable.SetActive(false);
        }
    }
    /// <summary>
    /// Applies the reverted states even if the skill never ran.
    /// </summary>
    public void CancelToogle()
    {
        if (toogleRef != null)
        {
            StopCoroutine(toogleRef);
        }
        foreach (GameObject disable in disabledObjects)
        {
            disable.SetActive(true);
        }
        foreach (GameObject enable in enableObjects)
        {
            enable.SetActive(false);
        }
    }
}
