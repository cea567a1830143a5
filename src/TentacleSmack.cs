using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tentacle that turns to a target, swings, and after smackDelay runs its effects on it. A call
/// during a swing is ignored.
/// </summary>
public class TentacleSmack : MonoBehaviour
{
    [SerializeField] private float smackDelay = 0.5f;
    [SerializeField] private List<EffectBase> effects = new List<EffectBase>();

    private EntityController entityController;
    private AttributeController attributeController;
    private GraphicsContainer graphicsContainer;
    private bool smacking;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    }

    public void Activate(EntityController target)
    {
        if (smacking || !target)
        {
            return;
        }

        StartCoroutine(Smack(target));
    }

    private IEnumerator Smack(EntityController target)
    {
        smacking = true;

        if (graphicsContainer)
        {
            graphicsContainer.LookAt(target.transform.position);
            graphicsContainer.AttackAnimation();
        }

        yield return new WaitForSeconds(smackDelay);

        // The target may have died during the swing.
        if (target)
        {
            foreach (var effect in effects)
            {
                if (attributeController)
                {
                    effect.LoadAttributes(attributeController);
                }

                effect.Activate(target, entityController, gameObject);
            }
        }

        smacking = false;
    }
}
