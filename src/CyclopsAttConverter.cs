/*
 * Converts the hero's "ap" and "ad" attributes into other stats. All of "ap" is moved into
 * "cyclopAuraInt", "ad" sets the boulder throw range, and at level 2 every change in "ad" also
 * adds health. Awake caches the attribute controller and the skill's base range. OnEnable
 * subscribes UpdateAttributes to every attribute change, and Start runs both conversions once for
 * values that existed before the first change.
 */
using UnityEngine;

public class CyclopsAttConverter : MonoBehaviour
{
    [SerializeField]
    private BaseSkill intShineSkill = default;
    [SerializeField]
    private float strToHPScale = 150f; // Percentage of the stat. A scaling of 200% would be 200, while 50% would be 50
    [SerializeField]
    private HoldForEnemyInRangeSkill throwBoulderRange = null;
    /// <summary>
    /// Range gained per point of "ad"; with 0.2, 10 ad adds 2 to the base range.
    /// </summary>
    [SerializeField]
    private float boulderRangeScale = .2f;

    private AttributeController attributeController;
    private bool lockFlag; // We use this because we're changing attributes within the listener for those attributes, and that can be a nested recursion
    /// <summary>
    /// Last "ad" value turned into health; it starts at 0, so the first level-2 conversion counts
    /// the whole "ad" value.
    /// </summary>
    private float previousStrValue;
    private float intScale = 100; // 100% scaling
    private float rangeBase;

    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        // Read once, before any "ad" bonus is applied, so later range updates add to this base
        // instead of compounding.
        rangeBase = throwBoulderRange.GetRange();
    }

    private void Start()
    {
        // The shine skill is cast only if some int exists, either still unconverted in "ap" or
        // already moved into the aura value.
        if (attributeController.GetAttribute("ap").Value > 0 || attributeController.GetAttribute("cyclopAuraInt").Value > 0)
        {
            intShineSkill.TrySkill(out _);
        }

        UpdateAttributes("ap");
        UpdateAttributes("ad");
    }

    private void OnEnable()
    {
        attributeController.OnAttributeChange += UpdateAttributes;
    }

    private void OnDisable()
    {
        attributeController.OnAttributeChange -= UpdateAttributes;
    }

    // We want to always listen to Attribute Updates once the hero starts
    private void UpdateAttributes(string attKey)
    {
        if (lockFlag)
        {
            return;
        }

        lockFlag = true;

        if (attKey == "ap")
        {
            UpdateInt();
        }
        else if (attKey == "ad")
        {
            UpdateStrToRange();

            // Health is only granted from "ad" while the hero is at level 2; at other levels
            // previousStrValue is left untouched.
            if (attributeController.GetLevel() == 2)
            {
                UpdateStrToHP();
            }
        }

        lockFlag = false;
    }

    private void UpdateInt()
    {
        var currentInt = new AttributeValue(attributeController.GetAttribute("ap"));

        // With intScale at 100, 8 ap adds 8 to "cyclopAuraInt". "ap" is then replaced by a new
        // default value, so later "ap" gains pile up in the aura attribute.
        attributeController.AddAttributeValue("cyclopAuraInt", currentInt * intScale / 100);
        attributeController.SetAttribute("ap", new AttributeValue());
    }

    private void UpdateStrToHP()
    {
        var currentStr = new AttributeValue(attributeController.GetAttribute("ad"));
        // If ad rose from 10 to 14, strDif is 4, and 4 * 150 / 100 = 6 hp is added; a drop in ad
        // gives a negative amount.
        var strDif = currentStr.Value - previousStrValue;

        attributeController.AddAttributeValue("hp", new AttributeValue(strDif * strToHPScale / 100, 0));
        previousStrValue = currentStr.Value;
    }

    private void UpdateStrToRange()
    {
        // Recomputed from the base each time: a base of 5 plus 10 ad * 0.2 gives 7.
        throwBoulderRange.SetRange(rangeBase + attributeController.GetAttribute("ad").Value * boulderRangeScale);
    }

    /// <summary>
    /// Editor context-menu hooks that change ap or ad by one to exercise the listeners above.
    /// </summary>
    [ContextMenu("Add Int")]
    private void AddInt()
    {
        attributeController.AddAttributeValue("ap", new AttributeValue(1, 0));
    }

    [ContextMenu("Sub Int")]
    private void SubInt()
    {
        attributeController.RemoveAttributeValue("ap", new AttributeValue(1, 0));
    }

    [ContextMenu("Add Str")]
    private void AddStr()
    {
        attributeController.AddAttributeValue("ad", new AttributeValue(1, 0));
    }

    [ContextMenu("Sub Str")]
    private void SubStr()
    {
        attributeController.RemoveAttributeValue("ad", new AttributeValue(1, 0));
    }
}
