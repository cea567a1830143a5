using UnityEngine;

namespace ELNEDOR
{
    [CreateAssetMenu(fileName = "New SFX Data", menuName = "SFX Data")]
    public class SFXData : ScriptableObject
    {
        public AudioClip[] AudioClips;
        public SoundType Type;
    }
}
