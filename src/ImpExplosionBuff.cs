/*
 * Buff that waits for its host to die and, if the host also carries the imp DoT buff, spreads that
 * burn to nearby units. On death it spawns the effect object and removes the host from the units
 * found in the radius. It then gives each remaining unit a new DoT buff and a new copy of this
 * buff, so the spread can chain from unit to unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImpExplosionBuff : BuffBase {
    public float DamageBase = 1f;
    public float Radius = 2f;
    /// <summary>
    /// if the damage is below the stacked damage scaled into X-targets they gain this fraction
    /// </summary>
    float scale = 0.5f;
    public Sprite SpriteBurn;
    public GameObject FXObject;

    Health health;
    BuffController controller;
    EntityController owner;
    EntityController target;
    BuffIcon icon;

    public ImpExplosionBuff() {
        Id = "ImpExplosion";
    }

    public override bool Activate(BuffController buffController, EntityController _owner) {
        this.controller = buffController;
        health = buffController.GetComponent<Health>();
        // The host's death is what triggers Explosion.
        health.OnDiedEvent += Explosion;
        target = buffController.GetComponent<EntityController>();
        this.owner = _owner;

        if (Sprite) {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite, true);
        }

        return true;
    }

    public override void Stack(BuffBase newInstance) {
    }

    public override void Deactivate() {
    }

    private void Explosion(Health a) {
        if (!controller.TryGetBuff(ImpDoTBuff.StaticId, out var info)) {
            return;
        }
        // Nothing happens, not even the effect object, when the radius search reports failure.
        if (!TargetSelectionHelper.GetAllUnitsInRadius(controller.transform.position, Radius, out var targets, owner.Team)) {
            return;
        }

        if (FXObject) {
            GameObject.Instantiate(FXObject, controller.transform.position,Quaternion.identity);
        }

        // If the host was the only unit found, the effect still spawns but no burn spreads.
        targets.Remove(target);
        if(targets.IsEmpty()) {
            return;
        }

        var doTinfo = (ImpDoTBuff)info;

        // Each target gets at least the dead host's base DoT damage, or else half of the
        // accumulated burn split evenly: accumulated 40 over 4 targets gives 5 each, so a base of
        // 6 would win.
        var DamagePerTarget = Mathf.Max(doTinfo.DamageBase, doTinfo.DamageAccumulated * scale / targets.Count);
        foreach (var t in targets) {
            var tController = t.GetComponent<BuffController>();
            var _info = new ImpDoTBuff() {
                DamageBase = DamageBase,
                DamageAccumulated = DamagePerTarget,
                Id = ImpDoTBuff.StaticId,
                Sprite = SpriteBurn
            };

            tController.ReceiveBuff(_info, owner);
            // The copy keeps the default radius rather than this instance's Radius.
            tController.ReceiveBuff(new ImpExplosionBuff() {
                DamageBase = DamageBase,
                SpriteBurn = SpriteBurn,
                FXObject = FXObject,
                Sprite = Sprite
            }, owner);
        }
    }
}
