/*
 * Shows a counter buff on the entity equal to half its armor, truncated. The buff is created at
 * Start and its value is updated whenever the "armor" attribute changes.
 */
using UnityEngine;

public class ArtificerTurretCounter : MonoBehaviour
{
    [SerializeField] private Sprite buffIcon;
    private BuffController buffController;
    private AttributeController attributeController;
    private GenericCounterBuff genericCounterBuff;
    private EntityController entityController;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        buffController = gameObject.GetComponentPlugged<BuffController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        // The int cast truncates, so armor 5 gives 2 and armor 1 gives 0. The divisor equals
        // ArtificerTurretBuild's default armorCost but is not read from it.
        var currentCount = (int)(attributeController.GetAttribute("armor").Value / 2);
        genericCounterBuff = new GenericCounterBuff(currentCount, "turretCount", buffIcon);
        // Keeps the buff shown at a count of zero, so later SetValue calls still update a
        // displayed buff.
        genericCounterBuff.RemoveOnZero = false;
        buffController.ReceiveBuff(genericCounterBuff, entityController);

        attributeController.OnAttributeChange += AttChange;
    }

    private void AttChange(string attKey)
    {
        if (attKey != "armor") return;
        var currentCount = (int)(attributeController.GetAttribute("armor").Value / 2);
        genericCounterBuff.SetValue(currentCount);
    }
}
