/*
 * At Start, sets the skill's repeat count from a per-level list. With the defaults, level 0 gives
 * 3 and level 2 gives 5.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepeaterPerLevel : MonoBehaviour
{
    [SerializeField] private List<int> repeats = new() { 3, 4, 5 };
    [SerializeField] private RepeaterSkill repeaterSkill;
    private AttributeController attributeController;

    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
    }

    private void Start()
    {
        // Without an AttributeController the level stays 0, so the first entry is used.
        int level = 0;
        if (attributeController)
        {
            level = attributeController.GetLevel();
        }

        repeaterSkill.SetRepeater(repeats.SafeIndex(level));
    }
}
