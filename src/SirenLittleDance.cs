/*
 * When given a target, plays music and makes this object's graphics face left and right in turn
 * every 0.3 s for duration seconds. The music stops one second after the dance ends. The coroutine
 * runs on this component and uses the target only to decide whether to start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SirenLittleDance : EffectBase
{
    [SerializeField]
    private float duration = 3f;

    [SerializeField]
    private AudioSource music;

    private GraphicsContainer graphicsContainer;

    private Coroutine littleDanceCoroutine;

    private void Awake()
    {
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (!target)
            return;

        littleDanceCoroutine = StartCoroutine(LittleDance());
    }

    public override void LoadAttributes(AttributeController attributeController) { }

    private IEnumerator LittleDance()
    {
        // On its first synchronous run the field still holds the previous dance's handle, so an
        // earlier dance is stopped before this one begins.
        if (littleDanceCoroutine != null)
            StopCoroutine(littleDanceCoroutine);

        // Starts 99 units to the side opposite the current facing: side 1 gives -99, and the sign
        // flips each step.
        var lookDir = 99f * graphicsContainer.GetLookingSide() * -1;
        var timer = duration + Time.time;

        music.Play();
        music.volume = AudioVolumes.EffectVolume;
        do
        {
            yield return new WaitForSeconds(.3f);
            graphicsContainer.LookAt(new Vector3(lookDir, 0f), true);
            lookDir *= -1;
        }
        while (timer > Time.time);

        yield return new WaitForSeconds(1f);

        music.Stop();
    }
}
