/*
 * Attaches a parasite to the hit target. It spawns as a child of the target, just beyond the
 * activator on the line from the target, and faces along that line. When the target is flipped,
 * the parasite's x scale is mirrored. Its team comes from the owner when there is one, and
 * otherwise from the team and party position cached in LoadAttributes. Its attributes follow the
 * cached owner controller first, then this object's own owner controller, and otherwise are cloned
 * from this object.
 */
using UnityEngine;

public class InvokeParasite : EffectBase
{
    [SerializeField]
    EntityController parasiteEntityRef;

    int team;
    int position;

    AttributeController projectileAttributeController;
    AttributeController ownerAttributeController;

    void Awake()
    {
        projectileAttributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target || !activator)
            return;

        Transform targetTransform = target.transform;
        Vector3 dir = activator.transform.position - target.transform.position;
        // dir points from the target to the activator, so the spawn point sits 0.1 units past the
        // activator, on the far side from the target.
        Vector3 pos = dir.normalized * 0.1f + activator.transform.position;

        EntityController parasiteEntity = Instantiate(parasiteEntityRef, pos, Quaternion.identity, targetTransform); //visual child of hero

        parasiteEntity.transform.right = dir;
        Vector3 scaleHolder = parasiteEntity.transform.localScale;
        // A negative x scale on the target means it is flipped. Flipping the child's local x
        // cancels that mirroring.
        scaleHolder.x *= targetTransform.localScale.x < 0f ? -1 : 1;
        parasiteEntity.transform.localScale = scaleHolder;

        if (owner) 
            parasiteEntity.LinkTeam(owner);
        else 
        {
            parasiteEntity.SetTeam(team);
            parasiteEntity.DefinePartyDataPosition(position);
        }

        AttributeController parasiteAttributeController = parasiteEntity.GetComponent<AttributeController>();

        // ownerAttributeController is set only by LoadAttributes. Before that, the projectile's
        // owner link or a clone is used instead.
        if (ownerAttributeController)
            parasiteAttributeController.SetNewOwner(ownerAttributeController);
        else if (projectileAttributeController.ownerAttributeController)
            parasiteAttributeController.SetNewOwner(projectileAttributeController.ownerAttributeController);
        else
            parasiteAttributeController.CloneAttributes(projectileAttributeController);

        parasiteEntity.gameObject.SetActive(true);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        // A null controller ends the method after clearing the cached owner, so team and position
        // keep their earlier values.
        ownerAttributeController = attributeController;
        var ownerEntity = attributeController?.gameObject.GetComponentPlugged<EntityController>();

        if (!ownerEntity)
            return;

        team = ownerEntity.Team;
        position = ownerEntity.GetPartyDataPosition();
    }
}
