/*
 * SetTokenTarget tints the sprite from the synergy, then asks the token panel singleton for that
 * synergy's display and tweens toward its position. The token object is destroyed right away when
 * there is no panel or display, and otherwise when the tween completes.
 */
using DG.Tweening;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// A token that flies from the Maw to its synergy's display in the token panel, then vanishes.
    /// </summary>
    public class TokenFeedback : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private float flightTime = 0.6f;
        [SerializeField] private float maxDelay = 0.3f;

        public void SetTokenTarget(SynergyData synergy)
        {
            if (spriteRenderer && synergy)
            {
                spriteRenderer.sprite = synergy.Sprite;
                spriteRenderer.color = synergy.Color;
            }

            ShopTokenDisplay display = ShopTokenPanel.Instance ? ShopTokenPanel.Instance.GetTokenDisplay(synergy) : null;
            if (!display)
            {
                Destroy(gameObject);
                return;
            }

            // A random delay of up to maxDelay staggers tokens spawned together.
            transform.DOMove(display.transform.position, flightTime)
                .SetDelay(Random.Range(0f, maxDelay))
                .SetEase(Ease.InQuad)
                .OnComplete(() => Destroy(gameObject));
        }
    }
}
