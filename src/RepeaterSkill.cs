/*
 * Wraps another skill so that one successful use is followed by more uses at a delay, giving
 * repeaterCount uses in total. The delay is scaled by the listed attributes. When interruptOnStun
 * is set, the SkillController's OnStop event cuts the remaining repeats.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepeaterSkill : BaseSkill
{
    [SerializeField] private float repeatDelay = 0.2f;

    [SerializeField] private List<string> scales = new List<string> { "cdr" };

    [SerializeField] private int repeaterCount = 3;

    [SerializeField] private bool interruptOnStun = true;

    [SerializeField] private BaseSkill skillToRepeat;

    private Coroutine repeaterRef = null;

    private AttributeController attributeController;
    private SkillController skillController;

    void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        skillController = gameObject.GetComponentPlugged<SkillController>();
    }
    private void OnEnable()
    {
        if (interruptOnStun)
        {
            skillController.OnStop += CancelRepeater;
        }
    }
    private void OnDisable()
    {
        if (interruptOnStun)
        {
            skillController.OnStop -= CancelRepeater;
        }
    }

    void CancelRepeater()
    {
        if(repeaterRef != null)
        {
            StopCoroutine(repeaterRef);
        }
    }
    public override bool TrySkill(out float cooldown)
    {
        // The wrapped skill's first use decides success and supplies the cooldown. A failed first
        // use starts no repeats.
        if (!skillToRepeat.TrySkill(out cooldown))
        {
            return false;
        }

        // A chain still running from an earlier use is stopped first, so only one chain runs at a
        // time.
        CancelRepeater();
        repeaterRef = StartCoroutine(Repetition());

        return true;
    }

    System.Collections.IEnumerator Repetition()
    {
        // The delay is computed once per chain through the cooldown formula with the scales list,
        // which defaults to "cdr".
        float repeatDelayMod = attributeController.CalculateCooldown(new AttributeValue(repeatDelay), scales);


        // The loop starts at 1 because the first use has already happened: repeaterCount 3 gives
        // two repeats, each after the delay. Their results are ignored.
        for (int i = 1; i < repeaterCount; i++)
        {
            yield return new WaitForSeconds(repeatDelayMod);

            skillToRepeat.TrySkill(out _);
        }
    }
    public void SetRepeater(int value)
    {
        repeaterCount = value;
    }
}
