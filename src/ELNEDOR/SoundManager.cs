using System.Collections.Generic;
using UnityEngine;
using Utility;

namespace ELNEDOR
{
    public class SoundManager : MonoSingleton<SoundManager>
    {
        [SerializeField] private SFXData[] sounds;

        private static readonly Dictionary<SoundType, AudioClip[]>
          SoundTypeToAudioClips = new Dictionary<SoundType, AudioClip[]>();

        protected override void Awake()
        {
            base.Awake();
            SoundTypeToAudioClips.Clear();
            foreach (var data in sounds)
            {
                SoundTypeToAudioClips[data.Type] = data.AudioClips;
            }
        }

        public static void Play(SoundType soundType)
        {
            var clips = SoundTypeToAudioClips[soundType];
            Audio.SoundManager.Play(clips[Random.Range(0, clips.Length)]);
        }
    }
}
