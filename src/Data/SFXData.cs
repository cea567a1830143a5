/*
 * Asset that pairs a SoundType with the clips SoundManager picks from at random.
 */
using UnityEngine;

namespace Data
{
    [CreateAssetMenu(fileName = "New SFX Data", menuName = "SFX Data")]
    public class SFXData : ScriptableObject
    {
        public AudioClip[] AudioClips;
        public SoundType Type;
    }
}
