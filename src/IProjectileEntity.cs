/*
 * Projectile contract: an EntityController, a Rigidbody2D and a Transform, plus hooks for target
 * effects, collisions and DOTween sequences.
 */
using UnityEngine;

public interface IProjectileEntity
{
    EntityController Entity { get; set; }
    Rigidbody2D RigidBody { get; set; }
    Transform transform { get; }

    void TriggerEffects(EntityController target);
    void HitSomething(Collider2D other);
    void PlaySequence(DG.Tweening.Sequence sequence);
}
