using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple script to disable a gameobject in fime
/// </summary>
public class DisableInTime : MonoBehaviour
{
    public float delayToDisable;
    public GameObject target;

    /// <summary>
    /// Runs on every enable, so the timer restarts each time the object is shown again.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(DisableRoutine());
    }

    IEnumerator DisableRoutine()
    {
        yield return new WaitForSeconds(delayToDisable);
        // Target may differ from this object; if it is, re-enabling it does not restart this
        // timer.
        target.SetActive(false);
    }
}
