/*
 * Tints this object's SpriteRenderer once, in Start, with the color its skin lists under colorID
 * in the non-shadow variant. Awake fills any reference left empty from this GameObject.
 */
using UnityEngine;

public class SkinColorReplacer : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private SkinController skinController;
    [SerializeField] private string colorID = "";

    private void Awake()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = gameObject.GetComponentPlugged<SpriteRenderer>();
        }
        if (skinController == null)
        {
            skinController = gameObject.GetComponentPlugged<SkinController>();
        }
    }
    
    private void Start()
    {
        var skinData = skinController.GetSkinData();
        // Later skin changes do not retint, because the color is read only here.
        spriteRenderer.color = skinData.GetColor(colorID);
    }
}
