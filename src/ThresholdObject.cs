using System;

/// <summary>
/// Base of the entries that apply once a count reaches Threshold.
/// </summary>
[Serializable]
public class ThresholdObject
{
    public int Threshold;
}
