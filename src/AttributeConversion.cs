/*
 * Moves the value of one attribute onto another. Whenever the source attribute changes, its
 * current value is removed from the source and added, scaled, to the target attribute. The flat
 * and mult parts each have their own rate, and a flag can route either part into the other part.
 * Awake runs one conversion before OnEnable subscribes, so a value present at startup is moved
 * too.
 */
using UnityEngine;
public class AttributeConversion : MonoBehaviour
{
    [SerializeField]
    private string fromAttributeName = "armor";
    [SerializeField]
    private string toAttributeName = "dmg";
    [SerializeField]
    private float flatConversionRate = 1;
    [SerializeField]
    private float multConversionRate = 1;
    [SerializeField]
    private bool flatToMult = false;
    [SerializeField]
    private bool multToFlat = false;
    private AttributeController attributeController;
    private bool internalWork = false;
    private void Awake()
    {
        attributeController = gameObject.GetComponentPlugged<AttributeController>();
        OnArmorChanged(fromAttributeName);
    }
    private void OnEnable()
    {
        attributeController.OnAttributeChange += OnArmorChanged;
    }
    private void OnDisable()
    {
        attributeController.OnAttributeChange -= OnArmorChanged;
    }
    private void OnArmorChanged(string attributeKey)
    {
        if (attributeKey != fromAttributeName)
            return;

        // Any change notice for the source key that arrives while a conversion is running is
        // dropped, so the removal and addition below cannot start a nested conversion.
        if (internalWork) return;
        internalWork = true;

        AttributeValue previousAttributeValue = attributeController.GetAttribute(fromAttributeName);
        attributeController.RemoveAttributeValue(fromAttributeName, (AttributeValue)previousAttributeValue);

        AttributeValue newFloated = new AttributeValue(); 

        // Example with both flags false and rates of 1: source Flat 10 and Mult 0.2 become +10
        // Flat and +0.2 Mult on the target; with flatToMult true and flatConversionRate 0.01, the
        // 10 Flat becomes +0.1 Mult instead.
        if (flatToMult)
            newFloated.Mult += previousAttributeValue.Flat * flatConversionRate;
        else
            newFloated.Flat += previousAttributeValue.Flat * flatConversionRate;

        if (multToFlat)
            newFloated.Flat += previousAttributeValue.Mult * multConversionRate;
        else
            newFloated.Mult += previousAttributeValue.Mult * multConversionRate;

        attributeController.AddAttributeValue(toAttributeName, newFloated);

        internalWork = false;
    }
}
