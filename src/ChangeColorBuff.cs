/*
 * A buff that tints the entity's graphics until an expiry time and then removes itself. The expiry
 * is checked every frame by a coroutine running on the BuffController, so Stack can push it later
 * while the buff is active.
 */
using System.Collections;
using UnityEngine;

public class ChangeColorBuff : BuffBase
{
    public float Duration;
    public Color Color;

    private float timer;
    private BuffController controller;
    private GraphicsContainer graphicsContainer;

    public ChangeColorBuff()
    {
        Id = "ColorChange";
    }

    public override bool Activate(BuffController buffController, EntityController owner)
    {
        controller = buffController;

        graphicsContainer = controller.GetComponent<GraphicsContainer>();

        graphicsContainer.SetColor(Color);

        buffController.StartCoroutine(BuffMaintainer());

        return true;
    }

    public override void Stack(BuffBase newInstance)
    {
        var instance = (ChangeColorBuff)newInstance;

        // The expiry only moves later. With 3 seconds left, a new 5-second instance moves the
        // expiry to now + 5 and switches the colour; a 2-second instance is ignored.
        var newTimer = Time.time + instance.Duration;

        if (newTimer > timer)
        {
            timer = newTimer;
            graphicsContainer.SetColor(instance.Color);
        }
    }

    public override void Deactivate()
    {
        graphicsContainer.ResetColor();
    }

    private IEnumerator BuffMaintainer()
    {
        // Reread on every frame, so extensions made by Stack take effect.
        timer = Time.time + Duration;

        while (Time.time < timer) yield return null;

        // Removing through the controller calls Deactivate, which restores the colour, and then
        // clears the stored entry.
        controller.RemoveBuff(Id);
    }
}
