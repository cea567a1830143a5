/*
 * Pushes a target backward along its own facing axis, with no attribute scaling; bosses are
 * exempt.
 */
using UnityEngine;

public class BananaSlipEffect : EffectBase
{
    [SerializeField]
    private float force = 200f;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if ((bool) (Object) target && !target.Tags.Contains("boss"))
        {
            Rigidbody2D component = target.GetComponent<Rigidbody2D>();
            if (!(bool) (Object) component)
                return;
            Vector3 vector3 = target.transform.right * this.force * -1f;
            // Multiplying by mass gives every body the same acceleration; e.g. force 200 on mass 2
            // applies 400 along the target's negative right axis.
            Vector3 force = vector3 * component.mass;
            component.AddForce((Vector2) force);
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
