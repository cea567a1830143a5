/*
 * Tracks a biomass pool whose cap is rebuilt from a per-level base plus attribute-scaled bonuses
 * whenever one of the scaled attributes changes. Listeners are told about each gain and each new
 * cap. Gains are clamped to the cap, and consumption is refused when the pool is short. Both gains
 * and consumption refresh the casting bar with the fill fraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BiomassController : MonoBehaviour
{
    [SerializeField]
    float maxBiomass = 100f;
    [SerializeField]
    float currentBiomass = 0;

    [SerializeField]
    List<float> baseBiomass = new List<float> { 40f };
    [SerializeField]
    List<AttributeScale> biomassScale = new List<AttributeScale> { new AttributeScale
    {
        Type = "hp", Scale = new List<float> { 200f }
    }};

    CastingBar castingBar;

    AttributeController attributeController;

    public event Action<float> OnBiomassGain;
    public event Action<float> OnBiomassMaxUpdate;

    private void Awake()
    {
        attributeController = GetComponent<AttributeController>();
        castingBar = GetComponent<CastingBar>();
    }

    void OnEnable()
    {
        attributeController.OnAttributeChange += AttributeUpdate;
    }

    private void OnDisable()
    {
        attributeController.OnAttributeChange -= AttributeUpdate;
    }

    void Start()
    {
        // Computes the first cap here, which also raises OnBiomassMaxUpdate with it.
        AttributeUpdate();
    }

    public float GetMaxBiomass()
    {
        return maxBiomass;
    }
    
    void AttributeUpdate(string updatingAttribute) // Callback when any attribute changes
    {
        foreach(AttributeScale scalingAtt in biomassScale) // Simple check if this attribute is being scaled before calling update
        {
            if (scalingAtt.Type == updatingAttribute)
            {
                AttributeUpdate();
                break;
            }
        }
    }

    void AttributeUpdate() // Actual calculation of biomass
    {
        // The base cap is the list entry for the current level, read through SafeIndex. Each scale
        // entry then adds attribute × scale / 100, so hp 500 with a scale of 200 adds 1000.
        maxBiomass = baseBiomass.SafeIndex(attributeController.GetLevel());
        foreach (AttributeScale scalingAtt in biomassScale)
        {
            maxBiomass += attributeController.GetAttribute(scalingAtt.Type) * scalingAtt.Scale.SafeIndex(attributeController.GetLevel()) / 100f;
        }
        OnBiomassMaxUpdate?.Invoke(maxBiomass);
    }

    public void GainBiomass(float value)
    {
        // The gain event fires with the raw amount before the cap check, so listeners see gains
        // even when the pool is already full.
        OnBiomassGain?.Invoke(value);

        if (currentBiomass >= maxBiomass)
            return;

        // With a cap of 100 and a current value of 90, a gain of 25 stops at 100.
        currentBiomass = Mathf.Min(currentBiomass+value, maxBiomass);
        UpdateCastingBar();
    }

    public bool HasEnoughBiomass(float value)
    {
        return value <= currentBiomass;
    }

    public bool TryConsumeBiomass(float value)
    {
        if (!HasEnoughBiomass(value))
            return false;

        currentBiomass -= value;
        UpdateCastingBar();
        return true;
    }

    void UpdateCastingBar()
    {
        // Below level 2 the bar is not updated at all.
        if (attributeController.GetLevel() < 2)
            return;

        float perc = currentBiomass / maxBiomass;
        castingBar.SetValue(perc);
        // Red marks a full pool. Exact equality can hold because gains clamp currentBiomass to
        // exactly maxBiomass.
        castingBar.SetColor(perc == 1 ? Color.red : Color.white);
    }

}
