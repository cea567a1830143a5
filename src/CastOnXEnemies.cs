/*
 * Every 0.2 s it collects the units within radius around this object and shows their count on a
 * counter buff, which is removed when the count is zero. Once the weighted count reaches
 * enemiesNeeded, it tries nextSkill. On success it stops polling, removes the buff and restarts
 * polling after the wait time the skill reported. refreshRef holds the polling coroutine so it can
 * be stopped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class CastOnXEnemies : MonoBehaviour
{
    [SerializeField]
    private int enemiesNeeded = 10;
    [SerializeField]
    private float radius = 5;
    [SerializeField]
    private Sprite buffIcon;
    [SerializeField]
    private BaseSkill nextSkill;
    private EntityController entity;
    private AttributeController attributeController;
    private BuffController buffController;
    private GenericCounterBuff counterBuff;
    private Coroutine refreshRef;


    private void Awake()
    {
        entity = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
    }

    private void Start()
    {
        counterBuff = new GenericCounterBuff(0, "BlockOnXEnemies", buffIcon); 
        StartCoroutine(TurnOn());
    }

    private IEnumerator TurnOn(float waitTime = 0)
    {
        yield return new WaitForSeconds(waitTime);
        refreshRef = StartCoroutine(Refresh());
    }

    private IEnumerator Refresh()
    {
        while (true) {
            yield return new WaitForSeconds(0.2f);

            TargetSelectionHelper.GetAllUnitsInRadius(transform.position, radius, out List<EntityController> list, entity.Team, false, false);

            // When the buff is missing, for example after a removal at zero or after a cast, the
            // shared counterBuff instance is handed to the controller again.
            if (!buffController.TryGetBuff("BlockOnXEnemies", out BuffBase existingBuff)) {
                buffController.ReceiveBuff(counterBuff, entity);
            }
            counterBuff.SetValue(list.Count, false);
            if (list.Count == 0)
                buffController.RemoveBuff("BlockOnXEnemies");

            // Bosses weigh 3 and others 1: with enemiesNeeded 10, two bosses plus four other units
            // sum to 10 and trigger the skill.
            if (list.Sum(x=>x.IsOfTag("boss") ? 3: 1) >= enemiesNeeded) {
                if (nextSkill.TrySkill(out float waitTime)) {
                    StopCoroutine(refreshRef);
                    buffController.RemoveBuff("BlockOnXEnemies"); 
                    StartCoroutine(TurnOn(waitTime));
                }
            }
        }
    }
}
