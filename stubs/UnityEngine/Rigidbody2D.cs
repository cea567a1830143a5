// Stand-in for Unity's UnityEngine.Rigidbody2D: moved by its velocity each fixed step (no gravity, no collision response).
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;

        public void AddForce(Vector2 force)
        {
            if (bodyType == RigidbodyType2D.Dynamic) linearVelocity += force / mass * Time.fixedDeltaTime;
        }
    }
}
