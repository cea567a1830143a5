/*
 * In Start, after Awake has cached GraphicsContainer, replaces the body sprite with xmasSkin when
 * the XmasEvent difficulty modifier is on.
 */
using UnityEngine;

public class KingSpriteChanger : MonoBehaviour
{
    [SerializeField]
    private Sprite xmasSkin;
    [SerializeField]
    private Sprite jkjkSkin;
    [SerializeField]
    private Sprite jkjkWeaponSkin;

    private GraphicsContainer graphicsContainer;

    private void Awake()
    {
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
    }

    private void Start()
    {
        if (DifficultyManager.GetModifierStatus(DifficultyModifierOptions.XmasEvent))
            graphicsContainer.BodySpriteRenderer.sprite = xmasSkin; 
    }
}
