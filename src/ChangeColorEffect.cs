/*
 * Tints a sprite on activation and ignores the target and owner. It uses the serialized renderer
 * when one is set, and otherwise the GraphicsContainer body renderer cached in Awake.
 */
using UnityEngine;

public class ChangeColorEffect : EffectBase
{
    [SerializeField]
    private Color color = Color.white;

    [SerializeField]
    private SpriteRenderer optionalRenderer;

    private GraphicsContainer graphicsContainer;

    private void Awake()
    {
        // GraphicsContainer is looked up only when no renderer is assigned, and Activate branches
        // on the same check.
        if (optionalRenderer) return;
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    }

    public override void Activate(EntityController target, EntityController owner, GameObject activator = null)
    {
        if (optionalRenderer)
        {
            optionalRenderer.color = color;
            return;
        }

        graphicsContainer.BodySpriteRenderer.color = color;
    }

    public override void LoadAttributes(AttributeController attributeController) { }
}
