/*
 * Copies attributes from the caster to a target, scaled by copyScale. LoadAttributes must run
 * first to record the source controller. Activate then either delegates to the target's
 * CloneAttributes or, with preserveMult, copies the values itself and also copies the source's
 * level.
 */
using System.Collections.Generic;
using UnityEngine;

public class CopyAttributesEffect : EffectBase
{
    [SerializeField]
    private List<string> attributesToCopy = new List<string>();
    [SerializeField]
    private float copyScale = 1f;
    [SerializeField]
    private bool preserveMult;
    /// <summary>
    /// Source of the copied values; Activate does nothing until LoadAttributes sets it.
    /// </summary>
    private AttributeController attributeControllerRef;

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!(bool) (Object) target || !(bool) (Object) this.attributeControllerRef)
            return;
        AttributeController component = target.GetComponent<AttributeController>();
        if (!(bool) (Object) component)
            return;
        if (!this.preserveMult)
            component.CloneAttributes(this.attributesToCopy, this.attributeControllerRef, this.copyScale);
        else
            this.CopyStuff(component);
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        this.attributeControllerRef = attributeController;
    }

    private void CopyStuff(AttributeController targetAtt)
    {
        // An empty list means every attribute of the source is copied.
        bool copyAll = this.attributesToCopy.IsEmpty<string>();
        foreach (KeyValuePair<string, AttributeValue> current in this.attributeControllerRef.GetAttributeValues())
        {
            if (copyAll || this.attributesToCopy.Contains(current.Key))
            {
                AttributeValue attributeValue = new AttributeValue(current.Value);
                // Only one part is scaled: Flat when it is nonzero, otherwise Mult. For example,
                // Flat 10 at scale 0.5 becomes 5, while Flat 0 with Mult 0.2 becomes Mult 0.1.
                if ((double) attributeValue.Flat != 0.0)
                    attributeValue.Flat *= this.copyScale;
                else
                    attributeValue.Mult *= this.copyScale;
                targetAtt.SetAttribute(current.Key, attributeValue);
            }
        }
        targetAtt.SetLevel(this.attributeControllerRef.GetLevel());
    }
}
