/*
 * Sets the body sprite of the target's GraphicsContainer to newSprite, and does nothing when the
 * target or its container is missing. A deprecation warning is logged on every activation, before
 * these checks.
 */
using UnityEngine;
using DG.Tweening;

    public class ChangeSpriteEffect : EffectBase
    {
        [SerializeField] Sprite newSprite;

        public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
        {
            Debug.LogWarning("DEPRECATED! USE SkinSwapEffect!");
            
            if (!target)
            {
                return;
            }

            GraphicsContainer graphicsContainer = target.GetComponent<GraphicsContainer>();
            if (!graphicsContainer)
            {
                return;
            }

            // The swap happens at once, and this effect never puts the old sprite back.
            graphicsContainer.BodySpriteRenderer.sprite = newSprite;
        }

        public override void LoadAttributes(AttributeController attributeController) { }
    }
