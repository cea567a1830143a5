/*
 * Only active in the "JKJK" game mode; in any other mode, Awake destroys the GameObject. In Start,
 * it adds four direction tags to the entity. Then, for each non-null bag item, it adds the item's
 * attribute effects to the AttributeController and instantiates the item's skill, if any, as an
 * active child of the entity.
 */
using System.Collections.Generic;
using UnityEngine;

public class JKJKBuff : MonoBehaviour
{
    private EntityController entityController;
    private AttributeController attributeController;

    private void Awake()
    {
        if (WickedSaveManager.CurrentGameMode != "JKJK")
        {
            Destroy(gameObject);
            return;
        }

        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    // Start is called before the first frame update
    void Start()
    {
        var tagList = entityController.Tags;
        tagList.AddRange(new List<string> { "front", "left", "right", "back" });

        foreach (ItemData itemData in BagData.Instance.GetBagItems())
        {
            if (itemData == null) continue;

            foreach (ItemAux itemAux in itemData.itemEffects)
            {
                attributeController.AddAttributeValue(itemAux.Attribute.Key, itemAux.Attribute.Value);
            }

            var skill = itemData.GetSkill();
            if (skill)
            {
                GameObject.Instantiate(skill, entityController.transform).SetActive(true);
            }
        }
    }
}
