/*
 * Destroys its object Seconds after Start; ForceDestroy removes it at once.
 */
using UnityEngine;

namespace Utility
{
    public class DestroyAfterSeconds : MonoBehaviour
    {
        [SerializeField] private float seconds = 1f;

        public float Seconds
        {
            get { return seconds; }
            set { seconds = value; }
        }

        /// <summary>
        /// The timer is scheduled only here, so changing Seconds after Start has no effect.
        /// </summary>
        private void Start()
        {
            Destroy(gameObject, Seconds);
        }
        
        public void ForceDestroy()
        {
            Destroy(gameObject);
        }
    }
}
