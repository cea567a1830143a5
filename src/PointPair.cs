using System;
using UnityEngine;

/// <summary>
/// A straight path from startPoint to endPoint.
/// </summary>
[Serializable]
public class PointPair
{
    public Vector2 startPoint;
    public Vector2 endPoint;
}
