using System;
using System.Collections.Generic;

/// <summary>
/// Adds Type's value scaled by Scale percent, one entry per level (the last one covers higher
/// levels).
/// </summary>
[Serializable]
public class AttributeScale
{
    public string Type = "ap";
    public List<float> Scale = new List<float> { 0f };
}
