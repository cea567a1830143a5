/*
 * Runs an owl's kidnap attack. Activate looks for units within 3 units and picks a random hero
 * that is not the king. If it finds one, an egg is spawned at a random point inside the spawn
 * offset and given that hero. If none is found, the configured effects are applied to the king
 * instead. If the radius search reports nothing, the method does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class OwlKidnapHero : MonoBehaviour
{
  [SerializeField]
  private List<EffectBase> effects = new List<EffectBase>();

  [SerializeField]
  private OwlKidnapEgg kidnapEggRef;

  private float radius = 3f;

  private EntityController entityController;
  private AttributeController attributeController;


  private void OnDrawGizmosSelected()
  {
    Gizmos.color = Color.red;
    Gizmos.DrawWireSphere(transform.position, radius);
  }


  private void Awake()
  {
    entityController = gameObject.GetComponentPlugged<EntityController>();
    attributeController = gameObject.GetComponentPlugged<AttributeController>();
  }


  public void Activate()
  {
    if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, radius, out List<EntityController> units, entityController.Team))
    {
      return;
    }

    var validTargets = units.Where(x => x.IsOfTag("hero")).Where(x => !x.IsOfTag("king"));
    var target = validTargets.Random();

    // If no non-king hero was picked, this falls through to attacking the king.
    if (target)
    {
      TargetIsHero(target);
    }
    else
    {
      TargetIsKing();
    }
  }


  private void TargetIsHero(EntityController kidnappedHero)
  {
    Vector2 spawnOffset = CombatSpawner.Instance.SpawnOffset;
    // Picks x and y independently between spawnOffset and its negation, so the egg lands somewhere
    // in the rectangle around the origin.
    var spawnPos = new Vector3(Random.Range(spawnOffset.x, -spawnOffset.x), Random.Range(spawnOffset.y, -spawnOffset.y));
    var kidnapObj = Instantiate(kidnapEggRef, spawnPos, Quaternion.identity);
    // The egg is activated before SetHero so its Awake has fetched the components that SetHero
    // uses.
    kidnapObj.gameObject.SetActive(true);
    kidnapObj.SetHero(kidnappedHero);
  }


  private void TargetIsKing()
  {
    if (!KingController.Instance)
    {
      return;
    }

    EntityController kingEntity = KingController.Instance.GetComponent<EntityController>();

    // Each effect loads the owl's attributes before it is applied to the king.
    effects.ForEach(x => x.LoadAttributes(attributeController));
    effects.ForEach(x => x.Activate(kingEntity, entityController, this.gameObject));
  }
}
