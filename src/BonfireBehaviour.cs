/*
 * TurnOn and TurnOff set isLit, toggle fireVisual and start or stop the single Warm coroutine.
 * Start applies the serialized isLit once. Warm passes each unit it finds, no owner, and the
 * bonfire's own GameObject as activator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bonfire of the owl fight. While lit it shows its fire and, every tickDelay seconds, runs its
/// effects on the units of warmedTeam within radius.
/// </summary>
public class BonfireBehaviour : MonoBehaviour
{
    [SerializeField] private GameObject fireVisual;
    [SerializeField] private float radius = 2f;
    [SerializeField] private float tickDelay = 0.5f;
    [SerializeField] private int warmedTeam = 1;
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();
    [SerializeField] private bool isLit;

    private Coroutine warmRoutine;

    public bool IsLit => isLit;

    private void Start()
    {
        if (isLit) TurnOn();
        else TurnOff();
    }

    public void TurnOn()
    {
        isLit = true;

        if (fireVisual) fireVisual.SetActive(true);

        // The null check keeps repeated TurnOn calls from stacking extra Warm loops.
        if (warmRoutine == null)
        {
            warmRoutine = StartCoroutine(Warm());
        }
    }

    public void TurnOff()
    {
        isLit = false;

        if (fireVisual) fireVisual.SetActive(false);

        if (warmRoutine != null)
        {
            StopCoroutine(warmRoutine);
            // Clearing the handle lets a later TurnOn start a fresh loop.
            warmRoutine = null;
        }
    }

    private IEnumerator Warm()
    {
        while (true)
        {
            if (TargetSelectionHelper.GetAllUnitsInRadius(transform.position, radius, out List<EntityController> units, warmedTeam, true))
            {
                foreach (var unit in units)
                {
                    foreach (var effect in effects)
                    {
                        effect.Activate(unit, null, gameObject);
                    }
                }
            }

            // The wait comes after the tick, so the first warmth lands the moment the fire is lit.
            yield return new WaitForSeconds(tickDelay);
        }
    }
}
