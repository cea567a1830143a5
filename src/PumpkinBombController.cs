/*
 * Grows the pumpkin by finalSizeFactor over explosionDelay and blinks it during the last two
 * thirds. Then it hides the pumpkin and casts the next skill.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PumpkinBombController : MonoBehaviour
{
    [SerializeField]
    private float explosionDelay = 2f;
    [SerializeField]
    private float finalSizeFactor = 2f;
    [SerializeField]
    private BaseSkill nextSkill;
    private SpriteRenderer spriteRenderer;
    private EntityController entityController;

    private void Awake()
    {
        spriteRenderer = gameObject.GetComponentPlugged<SpriteRenderer>();
        entityController = gameObject.GetComponentPlugged<EntityController>();
    }

    private IEnumerator Start()
    {
        entityController.transform.DOScale(transform.localScale * finalSizeFactor, explosionDelay);
        // With the default 2 seconds, the pumpkin stays solid for about 0.67 s and then blinks
        // until 2 s. Each cycle lasts half of the remaining time, so the blinks speed up toward
        // the end.
        float third = explosionDelay / 3f;
        yield return new WaitForSeconds(third);
        float lastTime = Time.time + (explosionDelay - third);
        var originalColor = spriteRenderer.color;
        while (Time.time < lastTime)
        {
            var tickDelay = lastTime - Time.time;
            spriteRenderer.color = Color.clear;
            yield return new WaitForSeconds(tickDelay / 4f);
            spriteRenderer.color = originalColor;
            yield return new WaitForSeconds(tickDelay / 4f);
        }
        spriteRenderer.color = Color.clear;
        // nextSkill is optional; nothing is cast when it is unset.
        nextSkill?.TrySkill(out _);
    }
}
