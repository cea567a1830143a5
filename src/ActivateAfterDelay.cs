/*
 * Waits activationDelay seconds after Start, then enables every listed object. When FadeInFlag is
 * set, objects with a SpriteRenderer fade in from alpha 0 to their current alpha over FadeInDelay.
 * On destruction, tweens on those sprites are killed so they stop with this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using TMPro;

public class ActivateAfterDelay : MonoBehaviour
{
    [SerializeField] private float activationDelay = 2f;
    [SerializeField] private float FadeInDelay = 2f;
    [SerializeField] private List<GameObject> objectsToActivate = new List<GameObject>();
    [SerializeField] private bool FadeInFlag = false;
    
    void Start()
    {
        StartCoroutine(Timer());
    }

    private void OnDestroy()
    {
        foreach (GameObject obj in objectsToActivate)
        {
            if (FadeInFlag && obj.TryGetComponent<SpriteRenderer>(out var sprite))
            {
                sprite.DOKill();
            }
        }
    }

    private IEnumerator Timer()
    {   
        yield return new WaitForSeconds(activationDelay);
        foreach (GameObject obj in objectsToActivate)
        {
            obj.SetActive(true);
            if (FadeInFlag && obj.TryGetComponent<SpriteRenderer>(out var sprite))
            {
                // From(0) starts at transparent and ends at the alpha read just before the tween.
                sprite.DOFade(sprite.color.a, FadeInDelay).From(0);
            }
        }
    }
}
