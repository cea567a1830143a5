/*
 * Scales another controller's attributes by a factor. Starting key values, the full attribute
 * dictionary and single lookups are all read from ownerAttributeController and returned with their
 * values multiplied by factor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DerivativeAttributeController : AttributeController
{
    [SerializeField]
    private float factor = 0.5f;

    /// <summary>
    /// Each starting value is multiplied by factor; with the default 0.5, an owner value of 10
    /// becomes 5.
    /// </summary>
    public override List<AttKeyValue> GetStartingKeyValues()
        => new List<AttKeyValue>(ownerAttributeController.GetStartingKeyValues()).Select(i => new AttKeyValue
        {
            Key = i.Key,
            Value = i.Value * factor,
        }).ToList();
    public override Dictionary<string, AttributeValue> GetAttributeValues()
    {
        Dictionary<string, AttributeValue> dictionary = new Dictionary<string, AttributeValue>(ownerAttributeController.GetAttributeValues());
        
        // The keys are copied into a new list because assigning dictionary[key] while enumerating
        // Keys directly would invalidate the enumerator.
        foreach (string key in new List<string>(dictionary.Keys)) {
            
            AttributeValue value = new AttributeValue(dictionary[key]);
            
            // Only one component is scaled: Flat when it is nonzero, otherwise Mult. For example,
            // Flat 4 and Mult 2 with factor 0.5 give Flat 2 and Mult 2.
            if (value.Flat != 0)
                value.Flat *= factor;
            else
                value.Mult *= factor;

            dictionary[key] = value;
        }

        return dictionary;
    }

    public override AttributeValue GetAttribute(string attributeKey)
    {
        AttributeValue attributeValue = new AttributeValue(ownerAttributeController.GetAttribute(attributeKey));
        
        if (attributeValue.Flat != 0)
            attributeValue.Flat *= factor;
        else
            attributeValue.Mult *= factor;

        return attributeValue;
    }
}
