// Stand-in for DOTween's DOTween, DOVirtual and settings extensions (DG.Tweening); tweens are advanced by a hidden DontDestroyOnLoad runner made on first use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        // Safe mode is always on and nothing is recycled or logged, so the settings change nothing here.
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => new Settings();

        public static Sequence Sequence() => new Sequence();

        public static int Kill(object targetOrId, bool complete = false) => TweenManager.ForTarget(targetOrId, t => t.Kill(complete));

        private sealed class Settings : IDOTweenInit
        {
            /// <summary>
            /// Both capacities are ignored here, while DOTween sizes its tween pools from them.
            /// </summary>
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) => this;
        }
    }

    public static class DOVirtual
    {
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType) =>
            from + (to - from) * EaseCurve.Evaluate(easeType, lifetimePercentage);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>
        /// The delay is stored even on a Sequence or on a tween that has already started, where
        /// DOTween ignores it.
        /// </summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>
        /// Loops are stored even after the tween has started, where DOTween ignores the call.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static Runner runner;
        private static bool hadRunner;

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                // The runner is gone only when Engine.Reset destroyed everything: the old tweens went with it.
                if (hadRunner) tweens.Clear();
                hadRunner = true;
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            tweens.Add(t);
        }

        internal static int ForTarget(object targetOrId, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.nested || !(ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId)))) continue;
                action(t);
                count++;
            }
            return count;
        }

        private static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.nested || !t.isPlaying) continue;
                if (t.TargetGone)
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Goto(t.position + (t.independentUpdate ? unscaledDeltaTime : deltaTime));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                    continue;
                }
                if (!t.completed) continue;
                if (t.autoKill) t.Kill();
                else t.isPlaying = false;
            }
            tweens.RemoveAll(t => !t.active || t.nested);
        }

        private sealed class Runner : MonoBehaviour
        {
            /// <summary>
            /// Tweens advance only in Update here, while DOTween also drives late and fixed updates
            /// for tweens set to those update types.
            /// </summary>
            private void Update() => TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
