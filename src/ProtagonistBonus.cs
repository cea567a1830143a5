/*
 * Every 0.2 s it counts the units found in a radius around this entity, caps the count at stackcap
 * and shows it on a "Protagonist" counter buff. The "cdr" attribute changes only by the difference
 * from the previous count, so the bonus follows the count without being re-added on each tick. The
 * buff is added again when the count rises from zero and removed when it drops to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProtagonistBonus : MonoBehaviour
{
    [SerializeField] private Sprite buffIcon;

    [SerializeField] private float attkSpeedPerTarget = 20.0f;
    [SerializeField] private int stackcap = 10;
    [SerializeField] private float radius;

    private EntityController entity;
    private AttributeController attributeController;
    private BuffController buffController;
    private int enemyCount;
    private GenericCounterBuff counterBuff;


    private void Awake()
    {
        // Grows by 5 per loop: with a default of 20, loop 2 gives 30.
        attkSpeedPerTarget += MapGlobalInfo.currentLoop * 5;
        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private void Start()
    {
        counterBuff = new GenericCounterBuff(0, "Protagonist", buffIcon);
        StartCoroutine(Refresh());
    }

    private IEnumerator Refresh()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            TargetSelectionHelper.GetAllUnitsInRadius(transform.position, radius, out List<EntityController> enemies, entity.Team, false, false);

            // The cap limits the bonus. With stackcap 10 and 14 units nearby, the count is 10.
            int count = Mathf.Min(stackcap, enemies.Count);

            if (count != enemyCount)
            {
                // Example: going from 3 to 5 gives a difference of 2, which adds (0, 40) at 20 per
                // target. Going from 5 to 1 removes a value built from the positive 4 × 20 = 80.
                int difference = count - enemyCount;
                enemyCount = count;

                // Re-adds the buff after it was removed at a count of zero.
                if (!buffController.TryGetBuff("Protagonist", out _))
                {
                    buffController.ReceiveBuff(counterBuff, entity);
                }

                counterBuff.SetValue(enemyCount);

                if (enemyCount == 0)
                {
                    // The value is set first and the buff then removed, so the stored counter
                    // already reads 0.
                    buffController.RemoveBuff("Protagonist");
                }

                if (difference > 0)
                {
                    attributeController.AddAttributeValue("cdr", new AttributeValue(0f, attkSpeedPerTarget * difference));
                }
                else
                {
                    attributeController.RemoveAttributeValue("cdr", new AttributeValue(0f, attkSpeedPerTarget * difference * -1));
                }
            }

        }
    }
}
