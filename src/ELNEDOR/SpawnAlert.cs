/*
 * Blinking alert that removes itself. Trigger starts a blink coroutine over the child sprite
 * renderers and attaches a DestroyAfterSeconds for the full duration.
 */
using System.Collections;
using UnityEngine;
using Utility;

namespace ELNEDOR
{
    public class SpawnAlert : MonoBehaviour
    {
        private SpriteRenderer[] spriteRenderers;

        private void Awake()
        {
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        public void Trigger(float duration)
        {
            StartCoroutine(BlinkRoutine(duration / 2));
            var destroyer = gameObject.AddComponent<DestroyAfterSeconds>();
            destroyer.Seconds = duration;
        }

        /// <summary>
        /// Each call shows the sprites for half its argument, hides them for the other half, then
        /// recurses with that half. Trigger(4) passes 2: on 1s, off 1s, then on 0.5s, off 0.5s, and
        /// so on, which adds up to the 4 seconds before destruction.
        /// </summary>
        private IEnumerator BlinkRoutine(float duration)
        {
            var seconds = duration / 2;
            foreach (var spriteRenderer in spriteRenderers)
            {
                spriteRenderer.enabled = true;
            }
            yield return new WaitForSeconds(seconds);
            foreach (var spriteRenderer in spriteRenderers)
            {
                spriteRenderer.enabled = false;
            }
            yield return new WaitForSeconds(seconds);
            yield return BlinkRoutine(seconds);
        }
    }
}
