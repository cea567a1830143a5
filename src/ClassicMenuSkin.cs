using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//The classic look on the base menu: each of its buttons gets a plate behind it, the sprite
//under its foreground, ordered just behind, dimmed at rest and brightened while highlighted.
//The background wood is hidden once the global dissolve is complete.
public class ClassicMenuSkin : MonoBehaviour
{
    /// <summary>
    /// Shared with the toggle card, which drives this global; 1 means the classic look is fully
    /// shown.
    /// </summary>
    private static readonly int DissolveId = Shader.PropertyToID("_ClassicDissolve");
    private const float Rest = 0.85f; //the plate's dim at rest
    private class Entry
    {
        public Image Background;
        public Image Plate;
        public Navigate_Button Button;
        /// <summary>
        /// Kept so the wood can return to its own colour, alpha included, when the dissolve goes
        /// back below 1.
        /// </summary>
        public Color WoodColor;
    }
    [Tooltip("The base screen's buttons (Play, Crownpendium, Credits and the top icon buttons)")]
    [SerializeField] private List<Navigate_Button> buttons = new List<Navigate_Button>();
    [SerializeField] private Sprite plate;
    [SerializeField] private Material material;
    private readonly List<Entry> entries = new List<Entry>();
    private bool woodHidden;

    private void Awake()
    {
        foreach (Navigate_Button button in buttons)
        {
            if (!button) continue;
            // Falls back to a child named "Background" when the button has no target image;
            // buttons with neither get no plate.
            Image wood = button.TargetImage ? button.TargetImage
                       : button.transform.Find("Background")?.GetComponent<Image>();
            if (!wood) continue;
            // Same layer as the wood so cameras and culling treat the plate like the rest of the
            // button.
            GameObject go = new GameObject("Classic Plate", typeof(RectTransform)) { layer = wood.gameObject.layer };
            RectTransform rt = (RectTransform)go.transform;
            rt.SetParent(wood.transform, false);    //same rect as the background
            rt.SetAsFirstSibling();                 //behind everything the button has
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero; rt.offsetMax = Vector2.zero;
            Image img = go.AddComponent<Image>();
            img.sprite = plate;
            img.type = Image.Type.Sliced;
            img.material = material;
            // Off so the plate never takes clicks meant for the button above it.
            img.raycastTarget = false;
            img.color = new Color(Rest, Rest, Rest, 1f);
            entries.Add(new Entry { Background = wood, Plate = img, Button = button, WoodColor = wood.color });
        }
    }

    private void LateUpdate()
    {
        //The plate is lit while its button shows the highlight sprite, dimmed otherwise.
        foreach (Entry entry in entries)
        {
            if (!entry.Plate) continue;
            float target = entry.Button && entry.Button.highlightImg && entry.Background.sprite == entry.Button.highlightImg
                ? 1f : Rest;
            // Writes only on change, so an unchanged plate doesn't dirty its graphic every frame.
            if (entry.Plate.color.r != target)
            {
                entry.Plate.color = new Color(target, target, target, 1f);
            }
        }

        // Global float starts at 0 until someone sets it, so the wood stays visible until the
        // first full dissolve.
        bool hidden = Shader.GetGlobalFloat(DissolveId) >= 1f;
        // Acts only on a change of state, so the wood colour is not rewritten every frame.
        if (hidden == woodHidden) return;
        woodHidden = hidden;
        foreach (Entry entry in entries)                      //the wood underneath drops away once the dissolve is done
        {
            if (!entry.Background) continue;
            Color color = entry.WoodColor;
            if (hidden) color.a = 0f;
            entry.Background.color = color;
        }
    }
}
