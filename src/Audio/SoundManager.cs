/*
 * Plays sound effects as one-shots on a single AudioSource. Awake fills a static lookup from
 * SoundType to clip arrays, built from the serialized SFXData entries. Play(SoundType) picks a
 * random clip from that lookup and passes it to Play(AudioClip).
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using Utility;

namespace Audio
{
    public class SoundManager : MonoSingleton<SoundManager>
    {
        [SerializeField] private SFXData[] sounds;

        private static readonly Dictionary<SoundType, AudioClip[]>
          SoundTypeToAudioClips = new Dictionary<SoundType, AudioClip[]>();

        private AudioSource source;

        protected override void Awake()
        {
            base.Awake();
            if (!TryGetComponent(out source)) source = gameObject.AddComponent<AudioSource>();
            // The lookup is static, so it is emptied before refilling. If two entries share a
            // Type, the later one replaces the earlier.
            SoundTypeToAudioClips.Clear();
            foreach (var data in sounds)
            {
                SoundTypeToAudioClips[data.Type] = data.AudioClips;
            }
        }

        public static void Play(SoundType soundType)
        {
            // A type with no entry throws KeyNotFoundException. The integer Random.Range excludes
            // its upper bound, so the index runs from 0 to Length - 1.
            var clips = SoundTypeToAudioClips[soundType];
            Audio.SoundManager.Play(clips[Random.Range(0, clips.Length)]);
        }

        /// <summary>
        /// Plays a one-shot clip; callers pass the volume of its channel from AudioVolumes. Without a
        /// SoundManager in the scene nothing plays.
        /// </summary>
        public static void Play(AudioClip clip, float volume = 1f, bool randomPitch = false)
        {
            if (!clip || !Instance) return;
            Instance.source.pitch = randomPitch ? Random.Range(0.9f, 1.1f) : 1f;
            Instance.source.PlayOneShot(clip, volume);
        }
    }
}
