/*
 * Gives the target a BarkskinBuff with the configured charges and duration, and plays an optional
 * floating text at the root object's position.
 */
using UnityEngine;

public class BarkskinEffect : EffectBase
{
    [SerializeField] private BuffId buffId = BuffId.Barkskin;
    [SerializeField] private string buffIdNew = "Barkskin";
    [SerializeField] private AttributeValue durationBase = new(10f);
    [SerializeField] private int quantity = 3;
    [SerializeField] private Sprite buffIcon;
    [SerializeField] private FloatingTextEffect floatingText;


    private void Awake()
    {
        // An empty id falls back to the name of the enum value.
        if (buffIdNew == "")
        {
            buffIdNew = buffId.ToString();
        }
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
        {
            return;
        }

        if (floatingText)
        {
            floatingText.PlayAtPosition(transform.root.transform.position);
        }

        target.GetComponent<BuffController>()
            .ReceiveBuff(new BarkskinBuff(quantity, durationBase.Value, buffIcon, buffIdNew), owner);
    }

    /// <summary>
    /// Attributes are ignored, so the charges and duration stay at their inspector values.
    /// </summary>
    public override void LoadAttributes(AttributeController attributeController)
    {
    }
}
