/*
 * Keeps one persistent music player and fades its volume and pitch. The static volume and pitch
 * hold the wanted values, and Awake copies them onto the AudioSource. SetVolume and SetPitch store
 * the target and, when an instance exists, hand the change to Restart, which applies it at once or
 * runs Slide to move the live value frame by frame.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// Plays the looping game music across scenes. Volume and pitch are kept statically, so a
    /// value set before the manager exists applies when it wakes.
    /// </summary>
    public class MusicManager : MonoBehaviour
    {
        [SerializeField] private AudioClip music;

        private static MusicManager instance;
        private static float volume = AudioVolumes.MusicVolume;
        private static float pitch = 1f;

        private AudioSource source;
        private Coroutine volumeRoutine;
        private Coroutine pitchRoutine;

        public static float Volume => volume;

        public static float Pitch
        {
            get => pitch;
            set
            {
                pitch = value;
                // Writes through to the live source, so each Slide step for pitch keeps the static
                // value and the source in step.
                if (instance) instance.source.pitch = value;
            }
        }

        public static MusicManager GetInstance() => instance;

        private void Awake()
        {
            // A later copy destroys itself, so the music already playing is not interrupted.
            if (instance && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
            if (!TryGetComponent(out source)) source = gameObject.AddComponent<AudioSource>();
            source.loop = true;
            source.volume = volume;
            source.pitch = pitch;
            if (music) source.clip = music;
        }

        private void Start()
        {
            StartMusic();
        }

        public void StartMusic()
        {
            // With no clip, or with the source already playing, this leaves the source alone, so
            // calling it again does not restart the track.
            if (source.clip && !source.isPlaying) source.Play();
        }

        public void StopMusic()
        {
            source.Stop();
        }

        /// <summary>
        /// Fades the music to the volume over duration real seconds (0 sets it at once).
        /// </summary>
        public static void SetVolume(float target, float duration)
        {
            volume = target;
            if (!instance) return;
            instance.Restart(ref instance.volumeRoutine, () => instance.source.volume, v => instance.source.volume = v, target, duration);
        }

        /// <summary>
        /// Slides the pitch from its current value to target over duration real seconds.
        /// </summary>
        public static void SetPitch(float target, float duration)
        {
            if (!instance)
            {
                pitch = target;
                return;
            }

            instance.Restart(ref instance.pitchRoutine, () => pitch, v => Pitch = v, target, duration);
        }

        private void Restart(ref Coroutine routine, Func<float> get, Action<float> set, float target, float duration)
        {
            // Stopping the old fade first keeps two fades from writing the same value at once.
            if (routine != null) StopCoroutine(routine);
            routine = null;
            // Coroutines cannot start on an inactive object, so a disabled manager jumps straight
            // to the target.
            if (duration <= 0f || !isActiveAndEnabled)
            {
                set(target);
                return;
            }

            routine = StartCoroutine(Slide(get(), target, duration, set));
        }

        private static IEnumerator Slide(float from, float to, float duration, Action<float> set)
        {
            // Unscaled time keeps fades moving while timeScale is 0; e.g. 0.2 to 1 over 2 seconds
            // gives 0.6 after 1 second, and since the loop exits short of the end, the final set
            // lands exactly on the target.
            for (float elapsed = 0f; elapsed < duration; elapsed += UnityEngine.Time.unscaledDeltaTime)
            {
                set(Mathf.Lerp(from, to, elapsed / duration));
                yield return null;
            }

            set(to);
        }
    }
}
