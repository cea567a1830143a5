/*
 * A buff that mirrors the owner's "koiCharges" attribute. Each time that attribute changes, the
 * new value is reported to MythicKoiController and drawn on the owner's CastingBar. Activate
 * caches the components, subscribes to attribute changes and shows the icon when a sprite is set.
 * Deactivate and Stack do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MythicKoiBuff : BuffBase
{
    private BuffController controller;
    private BuffIcon icon;
    private AttributeController attributeController;
    private CastingBar castingBar;

    public MythicKoiBuff()
    {
        Id = "MythicKoiBuff";
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        attributeController = controller.GetComponent<AttributeController>();
        attributeController.OnAttributeChange += OnAttributeChange;

        castingBar = controller.GetComponent<CastingBar>();

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite);
        }

        return true;
    }

    public override void Deactivate()
    {

    }

    public override void Stack(BuffBase newInstance)
    {

    }

    private void OnAttributeChange(string attKey)
    {
        if (attKey != "koiCharges") return;

        float currentCharges = attributeController.GetAttribute("koiCharges").Value;
        MythicKoiController.SetCharges(currentCharges);

        // Charges on a 0 to 100 scale fill the bar from 0 to 1. For example, 40 charges fill it to
        // 0.4.
        castingBar.SetValue(currentCharges / 100);

        // The bar is white below 50 charges and red from 50 up.
        castingBar.SetColor(currentCharges < 50 ? Color.white : Color.red);
    }
}
