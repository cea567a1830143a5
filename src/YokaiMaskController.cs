/*
 * Shows mask sprites for a while and can swap their skin. TurnOnMask makes the renderers ignore
 * sprite masks and, when the alternative skin key exists in the SkinController, replaces skins
 * through the SkinSimpleReplacer on each renderer. A timer then resets the skins and sets the
 * renderers back to showing only inside a mask. A new call restarts the timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class YokaiMaskController : MonoBehaviour
{
    [SerializeField]
    private List<SpriteRenderer> maskRenderers = new ();

    [SerializeField]
    private string activationAlternativeMask = "";

    private Coroutine routineRef;
    private SkinController skinController;
    /// <summary>
    /// Filled on first use and reused afterwards.
    /// </summary>
    private List<SkinSimpleReplacer> replacers = new();

    private void Awake()
    {
        skinController = GetComponent<SkinController>();
    }

    public void TurnOnMask(float duration)
    {
        SwapSkins();
        foreach (var item in maskRenderers)
            item.maskInteraction = SpriteMaskInteraction.None;

        // Stopping the old timer means the reset happens only after the latest duration.
        if (routineRef != null)
            StopCoroutine(routineRef);
            
        routineRef = StartCoroutine(Timer(duration));
    }

    private IEnumerator Timer(float duration)
    {
        yield return new WaitForSeconds(duration);
        ResetSkins();

        foreach (var item in maskRenderers)
            item.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
    }

    private void SwapSkins()
    {
        // With no renderers or an empty key only the skin swap is skipped, and mask interaction
        // still changes.
        if (maskRenderers.IsEmpty() || activationAlternativeMask == "")
            return;
        
        if (!skinController || skinController.GetSprite(activationAlternativeMask) == null)
            return;

        if (replacers.IsEmpty())
        {
            // Renderers without a replacer are left out. If none have one, the list stays empty
            // and the lookup repeats on the next call.
            replacers = maskRenderers.Select(x => x.GetComponent<SkinSimpleReplacer>())
                .Where(x => x != null)
                .ToList();
        }

        foreach (var replacer in replacers)
            replacer.ReplaceSkin(activationAlternativeMask);
    }

    private void ResetSkins()
    {
        // If no skin was ever swapped, there is nothing to reset.
        if (replacers.IsEmpty())
            return;
        
        foreach (var replacer in replacers)
            replacer.ResetSkin();
    }
}
