/*
 * Moves the entity to layerNew when activated and restores layerOriginal after duration seconds.
 * Re-activating restarts the timer. A layerOriginal of -1 means the entity's own layer is captured
 * after Start through WickedExtensions.Wait1Frame rather than set in the inspector. A duration of
 * zero or less leaves the new layer in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToogleLayerSkill : BaseSkill
{
    [SerializeField] float duration = 6;
    [SerializeField] int layerOriginal;
    [SerializeField] int layerNew;
    EntityController entityController;
    Coroutine toogleRef;
    void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }
    protected override void Start()
    {
        base.Start();
        if (layerOriginal == -1)
        {
            StartCoroutine(WickedExtensions.Wait1Frame(SetUpLayerOriginal));
        }
    }
    void SetUpLayerOriginal()
    {
        layerOriginal = entityController.gameObject.layer;
    }
    public override bool TrySkill(out float cooldown)
    {
        entityController.gameObject.layer = layerNew;
        if (toogleRef != null)
        {
            StopCoroutine(toogleRef);
        }
        if (duration > 0)
        {
            toogleRef = StartCoroutine(ToogleOff());
        }
        cooldown = 0;
        return true;
    }
    IEnumerator ToogleOff()
    {
        yield return new WaitForSeconds(duration);
        entityController.gameObject.layer = layerOriginal;
    }
}
