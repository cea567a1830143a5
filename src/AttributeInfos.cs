/*
 * Serializable bonus data: a main AttributeValue on a ThresholdObject base, plus extra bonuses
 * that each name an attribute key and its value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;


[System.Serializable]
public class AttributeBonusInfo : ThresholdObject
{
    public AttributeValue Bonus = new();

    public List<AttributeBonusInfoAux> ExtraBonuses = new List<AttributeBonusInfoAux>();
}

[System.Serializable]
public class AttributeBonusInfoAux
{
    public string AttributeType;
    public AttributeValue Value = new();
}
