using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// Unit vector pointing from one position to another (zero when they coincide).
    /// </summary>
    public static Vector3 DirectionTo(this Vector3 from, Vector3 to)
    {
        return (to - from).normalized;
    }
}
