/*
 * Ties the turret's casting to its armor. Armor is read at Start and again on every "armor"
 * change. The cast stays enabled only while armor covers armorCost, and each cast subtracts
 * armorCost from armor. The same armor check also picks one of three skin tiers.
 */
using UnityEngine;

public class ArtificerTurretBuild : MonoBehaviour
{
    [SerializeField] private CastOnStillLego castOnStill;
    [SerializeField] private float armorCost = 2;
    private EntityController entityController;
    private AttributeController attributeController;
    private SkinController skinController;

    private float currentArmor = 0;

    private void Awake()
    {
        skinController = gameObject.GetComponentPlugged<SkinController>();
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        castOnStill.OnActivated += TurretCast;
        currentArmor = attributeController.GetAttribute("armor").Value;
        UpdateCast();
        attributeController.OnAttributeChange += ArmorChange;
    }

    private void ArmorChange(string attName)
    {
        if (attName != "armor") return;
        currentArmor = attributeController.GetAttribute("armor").Value;
        UpdateCast();
    }

    private void UpdateCast()
    {
        // Below the cost (2 by default), casting is disabled and the T1 skin is shown. At or above
        // it, armor 5 shows T2 and armor 10 or more shows T3.
        if (currentArmor < armorCost)
        {
            castOnStill.Disable();
            skinController.ChangeExtraID("artificerT1");
        }
        else
        {
            // The check avoids re-enabling a cast that is already enabled, since this runs on
            // every armor change.
            if (!castOnStill.IsEnabled())
                castOnStill.Enable();

            if (currentArmor < 10) skinController.ChangeExtraID("artificerT2");
            else skinController.ChangeExtraID("artificerT3");
        }   
    }

    private void TurretCast()
    {
        // Subtracts the cost from the armor attribute's first component. ArmorChange then
        // re-evaluates the cast and skin if the controller reports the change.
        attributeController.AddAttributeValue("armor", new AttributeValue(-armorCost, 0));
    }
}
