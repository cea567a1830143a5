/*
 * Damages the target by an amount that rises as the owner's health percentage falls. The amount is
 * interpolated between a minimum and a maximum, and full maximum applies once health is at or
 * below maxDamageHPPercentage. LoadAttributes scales both ends by attributes and adds the flat
 * "dmg" attribute. Until it is called, the unscaled values copied in Awake are used.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

using UnityEngine;
    
    public class DamageLowHPEffect : EffectBase
    {
        [SerializeField] private float damage = 5; 
        [SerializeField] private float maxDamage = 10;
        [SerializeField] private float maxDamageHPPercentage = .15f;
        [SerializeField] private List<AttributeScale> damageScales = new List<AttributeScale>
        {
            new AttributeScale()
        };

        [SerializeField] private List<AttributeScale> damageScalesMax = new List<AttributeScale>
        {
            new AttributeScale()
        };

        private float minDamagePct;

        private float loadedMin;
        private float loadedMax;

        private void Awake()
        {
            minDamagePct = 1 - maxDamageHPPercentage;
            loadedMin = damage;
            loadedMax = maxDamage;
        }

        public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
        {
            if (!target || !owner)
            {
                return;
            }

            float pct = owner.GetComponent<Health>().GetPercentage();
            // Remaps health so that the threshold maps to 0 and full health to 1. With threshold
            // 0.15 and the owner at 0.575, pct = 0.425 / 0.85 = 0.5, so Lerp(5, 10, 0.5) gives 7.5
            // damage.
            pct = (pct - maxDamageHPPercentage)/(1f - maxDamageHPPercentage);
            // Health below the threshold gives a negative value, which is clamped to 0 so the full
            // maximum applies.
            pct = Mathf.Max(pct, 0);

            float finalDamage = Mathf.Lerp(loadedMin, loadedMax, 1 - pct);

            // This local named damage hides the damage field inside this method.
            DamagePayload damage = new DamagePayload();
            damage.SetOwner(owner);
            damage.Value = finalDamage;

            Health targetHealth = target.GetComponent<Health>();
            // A target without Health takes nothing, and no error is raised.
            if (targetHealth)
            {
                targetHealth.TakeDamage(damage);
            }
        }

        public override void LoadAttributes(AttributeController attributeController)
        {
            // Each call starts again from the base damage and maxDamage, so calling it more than
            // once does not pile up the bonuses.
            loadedMin = ScaleValue(damage, attributeController);
            loadedMax = ScaleValueMax(maxDamage, attributeController);

            loadedMin += attributeController.GetAttribute("dmg");
            loadedMax += attributeController.GetAttribute("dmg");
        }

        private float ScaleValue(float baseValue, AttributeController attributeController)
        {
            foreach (AttributeScale scale in damageScales)
            {
                AttributeValue att = attributeController.GetAttribute(scale.Type);
                // Each scale adds the attribute value times its entry for the current level,
                // divided by 100. An attribute of 40 with an entry of 25 adds 10.
                AttributeValue scaledAtt = att * scale.Scale.SafeIndex(attributeController.GetLevel()) / 100f;
                baseValue += scaledAtt;
            }

            return baseValue;
        }

        private float ScaleValueMax(float baseValue, AttributeController attributeController)
        {
            // Same formula as ScaleValue, but with damageScalesMax, so the minimum and maximum can
            // scale by different attributes.
            foreach (AttributeScale scale in damageScalesMax)
            {
                AttributeValue att = attributeController.GetAttribute(scale.Type);
                AttributeValue scaledAtt = att * scale.Scale.SafeIndex(attributeController.GetLevel()) / 100f;
                baseValue += scaledAtt;
            }

            return baseValue;
        }
    }
