/*
 * At Start, picks an extra ID from possibleIDs, shows that ID's sprite, and passes the same ID to
 * the SkinController.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinRandomReplacer : MonoBehaviour
{
    [SerializeField] private List<string> possibleIDs = new() { "" };
    [SerializeField] private SkinController skinController;
    [SerializeField] private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        // Fills in any reference left empty in the inspector from this GameObject.
        if (spriteRenderer == null) spriteRenderer = gameObject.GetComponentPlugged<SpriteRenderer>();
        if (skinController == null) skinController = gameObject.GetComponentPlugged<SkinController>();
    }

    private void Start()
    {
        // The same chosen ID drives both the sprite and the controller, so the two stay
        // consistent.
        var selectedSkin = possibleIDs.Random();
        spriteRenderer.sprite = skinController.GetSprite(selectedSkin);
        skinController.ChangeExtraID(selectedSkin);
    }
}
