/*
 * Keeps a cooldown-reduction buff on the entity that is recomputed every 0.2 seconds from the
 * units around it. Every unit within 30 of this transform, except the entity itself, adds
 * hastePerHero if it has the "hero" tag and hastePerPet otherwise. A unit within doubleRadius
 * counts twice. The buff is changed only when the total differs from the last value applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class DuelProtagonistVariant : MonoBehaviour
{
    [SerializeField]
    private float doubleRadius = 2f;
    [SerializeField]
    private float hastePerHero = 10f;
    [SerializeField]
    private float hastePerPet = 2f;
    [SerializeField]
    private Sprite buffIcon;

    private float oldHaste;
    private EntityController entity;
    private BuffController buffController;

    private GenericAttributeBuff genericAttributeBuff;

    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private void Start()
    {
        genericAttributeBuff = new GenericAttributeBuff
        {
            Id = "ProtagonistDuel",
            Sprite = buffIcon,
            AttributeKey = "cdr",
            ShowNumber = true
        };

        buffController.ReceiveBuff(genericAttributeBuff, entity);

        // Runs for the component's lifetime. Unity stops it when the GameObject is deactivated,
        // and Start does not run again to restart it.
        StartCoroutine(Refresh());
    }

    private IEnumerator Refresh()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 30f, out List<EntityController> candidates);
            // Removing itself keeps the entity from counting toward its own bonus.
            candidates.Remove(entity);
            float haste = 0f;
            foreach (EntityController entityController in candidates)
            {
                // Example: one hero within 2 and two pets farther out give 10 × 2 + 2 + 2 = 24.
                float aux = entityController.IsOfTag("hero") ? hastePerHero : hastePerPet;
                if (Vector2.Distance(entityController.transform.position, transform.position) <= doubleRadius)
                {
                    haste += aux * 2f;
                }
                else
                {
                    haste += aux;
                }
            }

            // oldHaste starts at 0, so while no one is nearby the buff keeps its initial value and
            // ChangeAttribute is never called.
            if (haste != oldHaste)
            {
                genericAttributeBuff.ChangeAttribute(new AttributeValue(0f, haste));
                oldHaste = haste;
            }
        }
    }
}
