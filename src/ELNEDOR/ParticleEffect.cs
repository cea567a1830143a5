/*
 * Particle effect that removes itself: each time it is enabled it attaches a DestroyAfterSeconds
 * set to the particle system's main duration. SetColor changes the start color of particles
 * emitted from then on.
 */
using UnityEngine;
using Utility;

namespace ELNEDOR
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleEffect : MonoBehaviour
    {
        private ParticleSystem particlesSystem;

        private void Awake()
        {
            particlesSystem = GetComponent<ParticleSystem>();
        }

        private void OnEnable()
        {
            var destroyer = gameObject.AddComponent<DestroyAfterSeconds>();
            destroyer.Seconds = particlesSystem.main.duration;
        }

        public void SetColor(Color color)
        {
            var main = particlesSystem.main;
            main.startColor = color;
        }
    }
}
