/*
 * Sets a SpriteRenderer's sprite from a SkinController: at Start when activateOnStart is on, and
 * whenever ReplaceSkin or ResetSkin is called.
 */
using UnityEngine;

public class SkinSimpleReplacer : MonoBehaviour
{
    [SerializeField] private string extraID = "";
    [SerializeField] private bool activateOnStart = true;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private SkinController skinController;

    private void Awake()
    {
        if (spriteRenderer == null) spriteRenderer = gameObject.GetComponentPlugged<SpriteRenderer>();
        if (skinController == null) skinController = gameObject.GetComponentPlugged<SkinController>();
    }

    private void Start()
    {
        // Start skips the swap when the flag is off or a reference is missing; ReplaceSkin has no
        // such check.
        if (!activateOnStart || skinController == null || spriteRenderer == null) return;
        ReplaceSkin(extraID);
    }

    public void ReplaceSkin(string skinID)
    {
        // An empty ID calls the controller's parameterless GetSprite; any other ID asks for that
        // named sprite.
        spriteRenderer.sprite = skinID == "" ? skinController.GetSprite() : skinController.GetSprite(skinID);
    }

    public void ResetSkin()
    {
        // Returns to the configured extraID.
        ReplaceSkin(extraID);
    }
}
