/*
 * Gives the entity a permanent attribute buff sized by a count that is refreshed every 0.2
 * seconds. The count is the units found within radius 30 for its team, excluding hero and saberpet
 * tags, plus sumBases. A counter buff shows the same number.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaberStatBoost : MonoBehaviour
{
    [SerializeField]
    private string buffId = "saber-ap";

    [SerializeField]
    private string attId = "ap";

    [SerializeField]
    private Sprite buffSprite = null;

    [SerializeField]
    private AttributeValue attValuePerPet = new(1);

    [SerializeField]
    private int baseCount = 3;

    /// <summary>
    /// Static, so every enabled SaberStatBoost shares it: each adds its baseCount in OnEnable and
    /// removes it in OnDisable.
    /// </summary>
    private static int sumBases = 0;

    private int lastUpdateCount;

    private EntityController entityController;

    private BuffController buffController;

    private GenericAttributeBuff genericAttributeBuff;
    private GenericCounterBuff genericCounterBuff;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private void OnEnable()
    {
        sumBases += baseCount;
    }

    private void OnDisable()
    {
        sumBases -= baseCount;
    }

    private void Start()
    {
        // Only the first component on an entity to reach Start creates the buffs and the updater;
        // the others return here but still add their baseCount to sumBases.
        if (buffController.TryGetBuff(buffId, out var buff))
        {
            return;
        }

        genericAttributeBuff = new GenericAttributeBuff()
        {
            Id = buffId,
            AttributeKey = attId,
            AttributeValue = attValuePerPet * sumBases,
            Duration = -1
        };

        genericCounterBuff = new GenericCounterBuff(sumBases, buffId + "Icon", buffSprite)
        {
            RemoveOnZero = false
        };

        buffController.ReceiveBuff(genericAttributeBuff, entityController);
        buffController.ReceiveBuff(genericCounterBuff, entityController);

        StartCoroutine(StatUpdater());
    }

    private IEnumerator StatUpdater()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);

            if (TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 30, out var hitTargets, entityController.Team, true))
            {
                // ignore heroes + pets
                var amount = hitTargets.Where(x => !x.IsOfTag("hero") && 
                    !x.IsOfTag("saberpet")).Sum(x => 1);

                // For example, two enabled components with baseCount 3 give sumBases 6; with two
                // counted units the amount is 8, so the buff becomes attValuePerPet times 8.
                amount += sumBases;
                genericAttributeBuff.ChangeAttribute(attValuePerPet * amount);
                
                // The second argument is true only when the count differs from the previous
                // update.
                genericCounterBuff.SetValue(amount, lastUpdateCount != amount);
                
                lastUpdateCount = amount;
            }
        }
    }
}
