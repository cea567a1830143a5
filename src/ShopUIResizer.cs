/*
 * Shrinks a shop UI element while the reduced-UI setting is on and restores its scene scale when
 * it is off. The scale is re-applied whenever ReducedUIToogle.OnChanged fires while the element is
 * enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopUIResizer : MonoBehaviour
{
    [SerializeField]
    ShopUIResizerType type;
    static readonly Dictionary<ShopUIResizerType, float> scaleByType = new Dictionary<ShopUIResizerType, float>()
    {
        { ShopUIResizerType.Party, 1f },
        { ShopUIResizerType.Maw, 0.8f },
    };
    static readonly float baseReduction = 0.75f;
    
    Vector3 originalScale;
    
    void Awake()
    {
        // Captured once, before any reduction, so turning the setting off restores the scene
        // scale.
        originalScale = transform.localScale;
    }

    void OnEnable()
    {
        ReducedUIToogle.OnChanged += ApplyScale;
        ApplyScale();
    }

    void OnDisable()
    {
        ReducedUIToogle.OnChanged -= ApplyScale;
    }

    void ApplyScale()
    {
        if (!ReducedUIToogle.IsEnabled)
        {
            transform.localScale = originalScale;
            return;
        }
        // Party uses 1 and Maw uses 0.8, and any other type falls back to 0.75. The value replaces
        // the scale outright rather than multiplying the original.
        transform.localScale = Vector3.one * (scaleByType.TryGetValue(type, out float result) ? result : baseReduction);
    }
}
