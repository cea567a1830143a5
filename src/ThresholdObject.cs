using System;

/// <summary>
/// Base of the entries that apply once a count reaches a threshold.
/// </summary>
[Serializable]
public class ThresholdObject
{
}
