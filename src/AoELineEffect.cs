/*
 * Builds a temporary rectangular trigger between an origin and a target, waits for a delay, then
 * runs a list of child effects on each enemy unit overlapping it. Activate creates the area and
 * starts a coroutine; after the delay, AffectOnArea checks what overlaps and destroys the area.
 * The delay starts as activationDelay and is replaced by a cooldown-scaled value once
 * LoadAttributes runs. The same value sets how long the optional visual takes to fill.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AoELineEffect : EffectBase
{
    [SerializeField]
    private Vector2 shape = new Vector2(4f, 2f);
    [SerializeField]
    private float activationDelay = -1f;
    [SerializeField]
    private bool attachToActivator;
    [SerializeField]
    private List<EffectBase> effects = new List<EffectBase>();
    [SerializeField]
    private bool flexibleRange;
    [SerializeField]
    private AoELineVisualPlugin visualAuxiliar;
    /// <summary>
    /// This is the delay actually used. It starts as the raw activationDelay, and LoadAttributes
    /// sets it to -1 (a one-frame wait) whenever activationDelay is not positive.
    /// </summary>
    private float currentActivationDelay;

    private void Awake() => this.currentActivationDelay = this.activationDelay;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !owner)
            return;
        // The direction runs from the owner to the target even when an activator supplies the
        // origin, so the line starts at the activator but points along the owner-to-target vector.
        BoxCollider2D boxCollider = this.CreateArea((Vector2) (target.transform.position - owner.transform.position), owner, activator);
        this.StartCoroutine(this.DelayAuxiliar(this.currentActivationDelay, boxCollider, owner, activator));
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // Positive delays are scaled through the attribute controller's cooldown calculation; any
        // other value becomes -1. Child effects are loaded from the same controller.
        this.currentActivationDelay = this.activationDelay > 0.0 ? attributeController.CalculateCooldown(this.activationDelay) : -1f;
        foreach (EffectBase effect in this.effects)
            effect.LoadAttributes(attributeController);
    }

    private IEnumerator DelayAuxiliar(float delay, BoxCollider2D boxCollider, EntityController owner, GameObject activator = null)
    {
        // A non-positive delay yields null, which still postpones the overlap check by one frame.
        yield return delay > 0.0 ? new WaitForSeconds(delay) : null;
        this.AffectOnArea(boxCollider, owner, activator);
    }

    private BoxCollider2D CreateArea(Vector3 direction, EntityController owner, GameObject activator = null)
    {
        Transform origin = activator?.transform ?? owner.transform;
        // With flexibleRange the length is the distance from the origin to the target.
        float distance = this.flexibleRange ? Vector3.Distance(owner.transform.position + direction, origin.position) : this.shape.x;
        Ray ray = new Ray(origin.position, direction);
        GameObject areaInstance = new GameObject("AoELine");
        BoxCollider2D boxCollider2D = areaInstance.AddComponent<BoxCollider2D>();
        boxCollider2D.isTrigger = true;
        if (this.visualAuxiliar)
        {
            AoELineVisualPlugin aoeLineVisualPlugin = UnityEngine.Object.Instantiate<AoELineVisualPlugin>(this.visualAuxiliar, areaInstance.transform.position, Quaternion.identity, areaInstance.transform);
            // The fill lasts as long as the activation delay, with a minimum of 0.1 seconds. The
            // plugin reads this value in its Start, which runs after this assignment.
            aoeLineVisualPlugin.Duration = Mathf.Max(0.1f, this.currentActivationDelay);
            aoeLineVisualPlugin.gameObject.SetActive(true);
        }
        // Converts radians to degrees; e.g. direction (3, 4) gives about 53.13 degrees.
        float angle = Mathf.Atan2(direction.y, direction.x) * 57.29578f;
        // Parenting to the origin makes the area follow the activator or owner while the delay
        // runs.
        if (this.attachToActivator)
            areaInstance.transform.parent = origin;
        // Centres the box halfway along the ray. With flexibleRange, origin (0,0) and target (3,4)
        // give distance 5 and centre (1.5, 2). The scale set below then stretches the default 1x1
        // box to that length.
        areaInstance.transform.position = ray.GetPoint(distance / 2f);
        areaInstance.transform.eulerAngles = new Vector3(0.0f, 0.0f, angle);
        areaInstance.transform.gameObject.SetActive(true);
        areaInstance.transform.localScale = new Vector3(distance, this.shape.y);
        return boxCollider2D;
    }

    private void AffectOnArea(BoxCollider2D boxCollider, EntityController owner, GameObject activator = null)
    {
        ContactFilter2D contactFilter = new ContactFilter2D().NoFilter();
        List<Collider2D> results = new List<Collider2D>();
        Physics2D.OverlapCollider(boxCollider, contactFilter, results);
        // Only entities of type Unit on a team other than the owner's are affected. Colliders
        // without an EntityController are dropped.
        foreach (EntityController entityController in results.Select(x => x.GetComponent<EntityController>()).Where(x => x != null).Where(x => x.Type == EntityType.Unit).Where(x => x.Team != owner.Team))
        {
            foreach (EffectBase effect in this.effects)
                effect.Activate(entityController, owner, activator);
        }
        // The area is removed right after this single check, so it hits only once.
        UnityEngine.Object.Destroy(boxCollider.gameObject);
    }

    /// <summary>
    /// Returns the delay in use, including any scaling from the last LoadAttributes.
    /// </summary>
    public float GetDelay() => this.currentActivationDelay;
}
