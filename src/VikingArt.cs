/*
 * Turns nearby boulders into statues by channelling. Start loops forever: it waits a second, then
 * runs TryFind to completion, so no new search begins while a channel is in progress. TryFind
 * picks the closest eligible boulder within 2 units and fills the casting bar over 2 seconds. On
 * success it casts the next skill and marks the boulder perfect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VikingArt : MonoBehaviour
{
    [SerializeField]
    private Sprite statueSprite;
    [SerializeField]
    private BaseSkill nextSkill;
    private CastingBar castingBar;

    private void Awake() => this.castingBar = this.gameObject.GetComponentPlugged<CastingBar>();

    private IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            yield return this.TryFind();
        }
    }

    private IEnumerator TryFind()
    {
        VikingArt vikingArt = this;
        List<EntityController> entitiesList;
        if (TargetSelectionHelper.GetAllEntitiesInRadius(vikingArt.transform.position, 2f, out entitiesList))
        {
            // Eligible boulders are Skill or Projectile entities tagged boulder that are not
            // fragile, already perfect or grabbed. The nearest one wins.
            CyclopsBoulderController cyclopsBoulderController = entitiesList.Where(x =>
            {
                if (x.Type != EntityType.Skill)
                    return x.Type == EntityType.Projectile;
                return true;
            }).Where(x => x.IsOfTag("boulder")).Select(x => x.GetComponent<CyclopsBoulderController>()).Where(x => !x.IsFragile).Where(x => !x.IsPerfect).Where(x => !x.IsGrabbed).OrderBy(x => Vector2.Distance((Vector2) x.transform.position, (Vector2) vikingArt.transform.position)).FirstOrDefault();
            if (cyclopsBoulderController)
            {
                float timer = Time.time + 2f;
                while (Time.time < timer)
                {
                    // A destroyed, grabbed or already perfect boulder aborts the channel and
                    // resets the bar.
                    if (!cyclopsBoulderController || cyclopsBoulderController.IsGrabbed || cyclopsBoulderController.IsPerfect)
                    {
                        vikingArt.castingBar.SetValue(0.0f);
                        yield break;
                    }
                    // The bar shows the fraction of 2 seconds elapsed; e.g. with 0.5 s left it
                    // shows 0.75.
                    vikingArt.castingBar.SetValue((float) (1.0 - ((double) timer - (double) Time.time) / 2.0));
                    yield return null;
                }
                float cooldown;
                vikingArt.nextSkill?.TrySkill(out cooldown);
                cyclopsBoulderController.SpriteRenderer.sprite = vikingArt.statueSprite;
                // Marking the boulder perfect keeps later searches from choosing it again.
                cyclopsBoulderController.IsPerfect = true;
                vikingArt.castingBar.SetValue(0.0f);
            }
        }
    }
}
