/*
 * A buff that drives its holder toward a point by placing a copy of a SirenTauntMovement under the
 * BuffController, and destroys the copy on Deactivate. With a positive Duration, a coroutine on
 * the BuffController counts down to timer, blinks the icon in the last quarter and then removes
 * the buff. Stack moves the taunt point to the new instance's point and extends the end only if
 * the new one ends later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SirenTauntBuff : BuffBase
{
    public float Duration;
    public SirenTauntMovement TauntMovementRef;
    public Vector2 TauntPosition = Vector2.zero;

    private float timer;
    private BuffController controller;
    private BuffIcon icon;

    private SirenTauntMovement tauntMovement;

    public SirenTauntBuff()
    {
        // Every taunt shares this fixed Id.
        Id = "SirenTauntBuff";
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        // TauntPosition is set on the copy before it is activated.
        tauntMovement = UnityEngine.Object.Instantiate(TauntMovementRef, controller.transform);
        tauntMovement.TauntPosition = TauntPosition;
        tauntMovement.gameObject.SetActive(true);

        if (Duration > 0f)
            buffController.StartCoroutine(BuffMaintainer());

        if (Sprite)
        {
            icon = buffController.RequestBuffIcon(Id);
            icon.SetUp(Sprite, true);
        }

        return true;
    }

    public override void Stack(BuffBase newInstance)
    {
        // Example: current end at 10 s and now 8 s. A new Duration of 1 gives 9 and 10 is kept,
        // while 5 gives 13 and replaces it.
        var newTimer = Time.time + (newInstance as SirenTauntBuff).Duration;
        tauntMovement.TauntPosition = (newInstance as SirenTauntBuff).TauntPosition;
        
        if (newTimer > timer)
            timer = newTimer;

        if (icon)
            icon.StopBlinking();
    }

    public override void Deactivate()
    {
        UnityEngine.Object.Destroy(tauntMovement.gameObject);
    }

    private IEnumerator BuffMaintainer()
    {
        timer = Time.time + Duration;

        while (Time.time < timer)
        {
            // With Duration 4, blinking begins once under 1 s is left.
            if (icon && timer < Time.time + (Duration / 4f))
                icon.StartBlinking();

            yield return null;
        }

        controller.RemoveBuff(Id);
    }
}
