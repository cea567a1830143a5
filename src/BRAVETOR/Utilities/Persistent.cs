/*
 * Keeps this object alive across scene loads by marking it DontDestroyOnLoad in Awake.
 */
using UnityEngine;

namespace BRAVETOR.Utilities
{
    public class Persistent : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
