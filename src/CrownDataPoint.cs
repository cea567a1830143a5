/*
 * One hero's completion count and best difficulty in one zone, printed as "count (difficulty)".
 */
using System;
using UnityEngine;

[Serializable]
public struct CrownDataPoint
{
    public int Quantity;
    public DifficultyOptions HighestDifficulty;

    public override string ToString()
    {
        return $"{Quantity} ({HighestDifficulty})";
    }
}
