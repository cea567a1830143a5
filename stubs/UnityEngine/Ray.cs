// Stand-in for Unity's UnityEngine.Ray and Ray2D: origin plus normalized direction.
namespace UnityEngine
{
    /// <summary>
    /// Both constructors normalize the direction, so GetPoint measures distance in world units.
    /// </summary>
    public struct Ray
    {
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
    }

    public struct Ray2D
    {
        private Vector2 m_Direction;

        public Ray2D(Vector2 origin, Vector2 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector2 origin { get; set; }

        public Vector2 GetPoint(float distance) => origin + m_Direction * distance;
    }
}
