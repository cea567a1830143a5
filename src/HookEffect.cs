/*
 * Pushes a non-boss target toward the owner's position, or toward this object's position stored at
 * the last LoadAttributes when there is no owner, with a force that grows with distance.
 */
using UnityEngine;

public class HookEffect : EffectBase
{
    [SerializeField]
    private float force = 2f;

    private Vector2 charPosition;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || target.Tags.Contains("boss"))
            return;

        if (owner)
            charPosition = owner.transform.position;

        var direction = (Vector2)target.transform.position;
        direction -= charPosition;

        // Example: target at (3,0) and character at (0,0) give (-3,0), and force 2 applies (-6,0).
        direction *= -1f; // enemies goes towards to the character
        target.GetComponent<Rigidbody2D>().AddForce(direction * force);
    }

    public override void LoadAttributes(AttributeController attributeController)
        => charPosition = gameObject.transform.position;
}
