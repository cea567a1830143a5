/*
 * Grows a summoned entity as its owner gains biomass. Each full minBiomassToTrigger of gained
 * biomass adds a stack. Each stack moves the entity's scale and mass toward 1.5 times their
 * starting values and raises the hp and ad multipliers by powerIncrease. maxStacks follows the
 * owner's biomass cap, and powerIncrease follows the owner's ap. Reaching maxStacks turns the
 * casting bar green and enables the max-power objects. Without an owner, no events are subscribed.
 */
using System.Collections.Generic;
using UnityEngine;

public class KrasisGrowSkill : MonoBehaviour
{
    [SerializeField]
    private float minBiomassToTrigger = 1f;
    [SerializeField]
    private float powerIncreaseBase = 1f;
    [SerializeField]
    private float apScale = 25f;
    [SerializeField]
    List<GameObject> maxPowerSkills = new List<GameObject>();

    [SerializeField]
    float powerIncrease = 1f;
    [SerializeField]
    int currentStacks;
    [SerializeField]
    int maxStacks = 1;
    [SerializeField]
    float accumulatedBiomass;

    float sizeBase;
    float massBase;
    float sizeMax;
    float sizeMaxFactor = 1.5f;
    float massMax;

    EntityController entityController;
    EntityController ownerEntity;
    BiomassController biomassController;
    AttributeController attributeController;
    AttributeController ownerAttributeController;
    MovementController movementController;
    CastingBar castingBar;

    void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        movementController = gameObject.GetComponentPlugged<MovementController>();
        castingBar = gameObject.GetComponentPlugged<CastingBar>();
        // Without an owner, biomassController and ownerAttributeController stay null, so OnEnable
        // subscribes nothing.
        ownerEntity = entityController.GetOwner();

        if (!ownerEntity)
            return;
        biomassController = ownerEntity.GetComponent<BiomassController>();
        // Seeds maxStacks from the owner's current cap before any update event arrives.
        OnBiomassMaxUpdate(biomassController.GetMaxBiomass());
        ownerAttributeController = ownerEntity.GetComponent<AttributeController>();
    }

    void OnEnable()
    {
        if (biomassController)
        {
            biomassController.OnBiomassGain += OnBiomassGain;
            biomassController.OnBiomassMaxUpdate += OnBiomassMaxUpdate;
        }
        if (ownerAttributeController)
        {
            ownerAttributeController.OnAttributeChange += OnAttributeChange;
        }
    }

    void OnDisable()
    {
        if (biomassController)
        {
            biomassController.OnBiomassGain -= OnBiomassGain;
            biomassController.OnBiomassMaxUpdate -= OnBiomassMaxUpdate;
        }
        if (ownerAttributeController)
            ownerAttributeController.OnAttributeChange -= OnAttributeChange;
    }

    void Start()
    {
        // Only the x scale is read as the base size. Both maxima are sizeMaxFactor times their
        // base, so 1 becomes 1.5.
        sizeBase = entityController.transform.localScale.x;
        massBase = movementController.OriginalMass;
        sizeMax = sizeBase * sizeMaxFactor;
        massMax = massBase * sizeMaxFactor;

        castingBar.SetValue(0);
        OnAttributeChange();
    }

    void OnBiomassMaxUpdate(float value)
    {
        // A cap of 100 with a trigger of 1 gives 100 stacks. A cap of 10.5 with a trigger of 2
        // gives 5.25, which rounds up to 6.
        maxStacks = Mathf.CeilToInt(value / minBiomassToTrigger);
    }

    void OnBiomassGain(float value)
    {
        // Once full, further gains are ignored and not accumulated.
        if (currentStacks >= maxStacks)
            return;

        accumulatedBiomass += value;
        // The strict > check means a leftover exactly equal to the trigger waits for more biomass.
        // With a trigger of 1, a gain of 2.5 from zero gives 2 stacks and keeps 0.5, while a gain
        // of exactly 1 gives none.
        while (currentStacks < maxStacks && accumulatedBiomass > minBiomassToTrigger)
        {
            currentStacks += 1;
            accumulatedBiomass -= minBiomassToTrigger; 
            GainStack();
        }
        UpdateCastingBar();
    }

    void UpdateCastingBar()
    {
        // The fill shows the stack fraction, so 30 of 100 stacks gives 0.3.
        castingBar.SetValue((float)currentStacks / maxStacks);
        // OnBiomassGain returns early once the stacks are full, so this block runs on the gain
        // that fills them.
        if(currentStacks >= maxStacks)
        {
            castingBar.SetColor(Color.green);
            maxPowerSkills.ForEach(x => x.SetActive(true));
        }
    }

    void GainStack()
    {
        IncreaseSize(); 
        IncreasePower();
    }

    void OnAttributeChange(string attributeKey)
    {
        if (attributeKey != "ap")
            return;

        OnAttributeChange();
    }

    void OnAttributeChange()
    {
        if (!ownerAttributeController)
            return;

        float ap = ownerAttributeController.GetAttribute("ap").Value;
        // For example, a base of 1 with ap 40 and apScale 25 gives 1 + 40 × 25 / 100 = 11.
        powerIncrease = powerIncreaseBase + ap * apScale / 100f;
    }

    void IncreaseSize()
    {
        // sizeBase is 0 until Start runs, or when the x scale is 0; in either case no growth
        // happens.
        if (sizeBase == 0)
            return;
        if (entityController.transform.localScale.x >= sizeMax)
            return;

        // Size follows the stack fraction instead of growing a fixed step per stack. With size 1
        // and 50 of 100 stacks, the scale becomes 1.25, and mass is interpolated the same way.
        float lerp = (float)currentStacks / maxStacks;

        float value = Mathf.Lerp(sizeBase, sizeMax, lerp);
        float massValue = Mathf.Lerp(massBase, massMax, lerp);
        // Vector3(x, y) sets x and y to the same value and leaves z at 0.
        entityController.transform.localScale = new Vector3(value, value);
        movementController.OriginalMass = massValue;
        // Speed is refreshed after the mass changes.
        movementController.UpdateSpeed();
    }
    void IncreasePower()
    {
        foreach(string key in new List<string> {"hp", "ad" })
        {
            AttributeValue att = attributeController.GetAttribute(key);
            // Each stack adds the current powerIncrease to the multiplier, so the increases add
            // up: three stacks at 2 add 6.
            att.Mult += powerIncrease;
            attributeController.SetAttribute(key, att);
        }
    }
}
