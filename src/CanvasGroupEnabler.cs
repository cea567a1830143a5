/*
 * Shows a CanvasGroup by making it opaque, interactable and raycast-blocking. If the group has an
 * Animator, it then restarts from the first frame the clip currently playing on layer 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasGroupEnabler : MonoBehaviour
{
    public CanvasGroup group;

    public static CanvasGroupEnabler current;

    public void EnableGroup()
    {
        group.alpha = 1;
        group.interactable = true;
        group.blocksRaycasts = true;
        PlayAnimationScreen();
    }

    public void DisableGroup()
    {
    }

    private void PlayAnimationScreen()
    {
        var anim = group.gameObject.GetComponent<Animator>();

        if (anim)
        {
            var animationsStateInfos = anim.GetCurrentAnimatorClipInfo(0);
            if (animationsStateInfos.Length > 0)
                anim.Play(animationsStateInfos[0].clip.name, 0, 0f);
        }
    }
}
