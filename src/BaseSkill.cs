using System;
using UnityEngine;

/// <summary>
/// A skill of a unit. At Start it joins the unit's SkillController, which tries its skills in
/// descending Priority and, after one fires, waits the cooldown it reported. Skills that other
/// components fire (wrapped or chained skills) have autoCast off.
/// </summary>
public abstract class BaseSkill : MonoBehaviour
{
    public int Priority;

    [SerializeField] private bool autoCast = true;

    public Action OnSkillActivated;

    private SkillController skillController;

    protected virtual void Start()
    {
        if (!autoCast)
        {
            return;
        }

        skillController = gameObject.GetComponentPlugged<SkillController>();
        if (skillController)
        {
            skillController.RegisterSkill(this);
        }
    }

    private void OnDestroy()
    {
        if (skillController)
        {
            skillController.RemoveSkill(this);
        }
    }

    /// <summary>
    /// Returns whether the skill fired; cooldown is the time to wait before the unit's next skill.
    /// </summary>
    public abstract bool TrySkill(out float cooldown);
}
