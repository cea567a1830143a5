/*
 * While held, this buff sets the holder's EntityController Type to HiddenUnit and can switch off
 * its graphics object, and Deactivate restores the saved type and switches the graphics back on.
 * With a positive Duration, a coroutine runs on the BuffController and removes the buff by Id once
 * Time.time passes the end time in timer. Stack can move that end time later.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Takes the holder out of targeting as a HiddenUnit and, with HideVisualsFlag, hides its graphics.
/// A Duration of zero or less keeps it until it is removed.
/// </summary>
public class HideBuff : BuffBase
{
    public float Duration;
    public bool HideVisualsFlag = true;

    private float timer;
    private BuffController controller;
    private EntityController entityController;
    private GraphicsContainer graphicsContainer;
    private EntityType originalType;
    private Coroutine timerCoroutine;

    public HideBuff()
    {
        // Timer removes the buff through this fixed Id.
        Id = "Hide";
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;
        entityController = buffController.GetComponent<EntityController>();
        graphicsContainer = buffController.GetComponent<GraphicsContainer>();

        originalType = entityController.Type;
        entityController.Type = EntityType.HiddenUnit;

        if (HideVisualsFlag)
        {
            HideVisuals();
        }

        if (Duration > 0f)
        {
            timerCoroutine = buffController.StartCoroutine(Timer());
        }

        return true;
    }

    /// <summary>
    /// A new stack only ever lengthens the hide, never shortens it.
    /// </summary>
    public override void Stack(BuffBase newInstance)
    {
        // Example: the hide ends at 10 and now is 8. A new Duration of 3 gives 11, so the end
        // moves to 11. A Duration of 1 gives 9, so 10 stays.
        var newTimer = Time.time + (newInstance as HideBuff).Duration;
        if (newTimer > timer) timer = newTimer;
    }

    public override void Deactivate()
    {
        if (timerCoroutine != null)
        {
            controller.StopCoroutine(timerCoroutine);
        }

        entityController.Type = originalType;
        // This runs even when HideVisualsFlag was off, so the graphics object ends up active
        // either way.
        UnhideVisuals();
    }

    public void HideVisuals()
    {
        SetVisuals(false);
    }

    public void UnhideVisuals()
    {
        SetVisuals(true);
    }

    private void SetVisuals(bool visible)
    {
        if (!graphicsContainer || !graphicsContainer.GetGraphicsContainer())
        {
            return;
        }

        graphicsContainer.GetGraphicsContainer().gameObject.SetActive(visible);
    }

    private IEnumerator Timer()
    {
        timer = Time.time + Duration;

        // The loop reads timer every frame, so an end time pushed later by Stack applies without
        // restarting the coroutine.
        while (Time.time < timer)
        {
            yield return null;
        }

        controller.RemoveBuff(Id);
    }
}
