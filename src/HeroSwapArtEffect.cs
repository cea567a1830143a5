/*
 * Effect that changes the body and weapon sprites and the hand tint on the GraphicsContainer found
 * on this effect's own game object, not on the target. The target is checked only to skip
 * activation when it is absent.
 */
using UnityEngine;

public class HeroSwapArtEffect : EffectBase
{
    [SerializeField] private Sprite bodySprite;
    [SerializeField] private Sprite weaponSprite;
    [SerializeField] private Color handColor = Color.white;
    private GraphicsContainer graphicsContainer;

    private void Awake()
    {
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator=null)
    {
        if (!target)
        {
            return;
        }

        if (bodySprite)
        {
            // A sprite field left empty leaves the current sprite unchanged.
            graphicsContainer.BodySpriteRenderer.sprite = bodySprite;
        }

        if (weaponSprite)
        {
            graphicsContainer.WeaponSpriteRenderer.sprite = weaponSprite;
        }

        // White acts as "no change", so this effect can never set the hand colour to white.
        if (handColor != Color.white)
        {
            graphicsContainer.handSpriteRenderer.color = handColor;
        }
    }

    public override void LoadAttributes(AttributeController attributeController)
    {
        
    }
}
