/*
 * Gives the Utility namespace a plain static DirectionTo that forwards to VectorExtensions.
 */
using UnityEngine;

namespace Utility
{
    public static class Extensions
    {
        public static Vector3 DirectionTo(Vector3 from, Vector3 to)
        {
            return VectorExtensions.DirectionTo(from, to);
        }
    }
}
