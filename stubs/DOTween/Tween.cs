// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening): values reach their ends over scaled or unscaled time, with delays, eases, loops, callbacks, and sequences played in order.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float delay, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease;
        internal bool independentUpdate, autoKill = true, isPlaying = true, active = true, started, completed, nested;
        internal object id, target;
        internal TweenCallback onStepComplete;

        public TweenCallback onComplete;

        internal abstract float Duration { get; }

        // Loops 0 plays once, like 1; -1 loops forever.
        internal int LoopCount => loops == 0 ? 1 : loops;

        internal float FullDuration => LoopCount < 0 ? float.PositiveInfinity : delay + Duration * LoopCount;

        // A tween whose target was destroyed is skipped and then killed, as DOTween's safe mode does.
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        public bool IsActive() => active;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && !completed)
            {
                // An endless tween has no final end, so this stub completes it at the end of the
                // pass it is in. Loops becomes the number of passes begun so far, and at least
                // one. For example, position 2.5 with delay 0.5 and Duration 1 gives (2.5 - 0.5) /
                // 1 = 2, plus 1, so 3. Goto(3.5) then finishes that third pass. DOTween's
                // Complete, by contrast, has no effect on tweens with infinite loops.
                if (LoopCount < 0) loops = Math.Max(1, (int)((position - delay) / Math.Max(Duration, 1e-6f)) + 1);
                Goto(FullDuration);
            }
            active = false;
            isPlaying = false;
            OnKilled();
        }

        public Tween Play()
        {
            if (active) isPlaying = true;
            return this;
        }

        public Tween Pause()
        {
            isPlaying = false;
            return this;
        }

        public void Restart()
        {
            if (!active) return;
            Rewind();
            position = 0f;
            completed = false;
            completedLoops = 0;
            isPlaying = true;
        }

        /// <summary>
        /// This stub waits through a CustomYieldInstruction that Unity polls each frame, whereas
        /// DOTween's WaitForCompletion is an extension method that returns a coroutine's
        /// YieldInstruction. Here the waiting ends once the tween has completed or is no longer
        /// active.
        /// </summary>
        public CustomYieldInstruction WaitForCompletion() => new CompletionYield(this);

        internal virtual void OnKilled()
        {
        }

        internal abstract void Startup();

        internal abstract void Render(int loop, float elapsed, float duration);

        internal abstract void Rewind();

        // Moves the tween to a time measured from its creation, delay included.
        internal void Goto(float to)
        {
            position = to;
            float t = to - delay;
            if (t < 0f) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            float d = Duration;
            int count = LoopCount;
            int loop;
            float local;
            bool done = false;
            if (d <= 0f)
            {
                loop = Math.Max(count, 1) - 1;
                local = 0f;
                done = count >= 0;
            }
            else
            {
                loop = (int)(t / d);
                local = t - loop * d;
                if (count >= 0 && loop >= count)
                {
                    loop = count - 1;
                    local = d;
                    done = true;
                }
            }
            Render(loop, loopType == LoopType.Yoyo && loop % 2 == 1 ? d - local : local, d);
            int finished = done ? count : loop;
            if (finished < completedLoops) completedLoops = finished;
            while (active && completedLoops < finished)
            {
                completedLoops++;
                onStepComplete?.Invoke();
            }
            bool wasCompleted = completed;
            completed = done;
            if (done && !wasCompleted && active) onComplete?.Invoke();
        }

        private sealed class CompletionYield : CustomYieldInstruction
        {
            private readonly Tween tween;

            public CompletionYield(Tween tween) => this.tween = tween;

            public override bool keepWaiting => tween.active && !tween.completed;
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<float[]> getter;
        private readonly Action<float[]> setter;
        private readonly float duration;
        private readonly bool isColor, isAngle;
        private readonly float[] endValue;
        private float[] startValue, fromValue;

        internal Tweener(object target, float[] endValue, float duration, Func<float[]> getter, Action<float[]> setter, bool isColor = false, bool isAngle = false)
        {
            this.target = target;
            this.endValue = endValue;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.isColor = isColor;
            this.isAngle = isAngle;
            TweenManager.Add(this);
        }

        internal override float Duration => duration;

        // A float sets every axis of a vector tween, or the alpha of a colour tween.
        public Tweener From(float fromValue, bool setImmediately = true, bool isRelative = false)
        {
            var values = new float[endValue.Length];
            for (int i = 0; i < values.Length; i++) values[i] = isColor && i < 3 ? float.NaN : fromValue;
            return From(values, setImmediately, isRelative);
        }

        public Tweener From(Vector3 fromValue, bool setImmediately = true, bool isRelative = false) =>
            From(new[] { fromValue.x, fromValue.y, fromValue.z }, setImmediately, isRelative);

        public Tweener From(Color fromValue, bool setImmediately = true, bool isRelative = false) =>
            From(new[] { fromValue.r, fromValue.g, fromValue.b, fromValue.a }, setImmediately, isRelative);

        private Tweener From(float[] values, bool setImmediately, bool isRelative)
        {
            if (TargetGone) return this;
            float[] current = getter();
            fromValue = (float[])current.Clone();
            for (int i = 0; i < fromValue.Length && i < values.Length; i++)
            {
                if (!float.IsNaN(values[i])) fromValue[i] = isRelative ? current[i] + values[i] : values[i];
            }
            if (started) startValue = fromValue;
            if (setImmediately) setter(fromValue);
            return this;
        }

        internal override void Startup()
        {
            if (TargetGone) return;
            startValue = fromValue ?? getter();
            if (!isAngle) return;
            for (int i = 0; i < endValue.Length; i++) endValue[i] = startValue[i] + ((endValue[i] - startValue[i]) % 360f + 540f) % 360f - 180f;
        }

        internal override void Render(int loop, float elapsed, float d)
        {
            if (TargetGone || startValue == null) return;
            float e = EaseCurve.Evaluate(ease, d > 0f ? elapsed / d : 1f);
            var value = new float[endValue.Length];
            for (int i = 0; i < value.Length; i++) value[i] = startValue[i] + (endValue[i] - startValue[i]) * e;
            setter(value);
        }

        internal override void Rewind()
        {
            if (started && startValue != null && !TargetGone) setter(startValue);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        private float duration, lastPosition, lastElapsed = -1f;
        private int lastLoop = -1;

        internal Sequence()
        {
            ease = Ease.Linear;
            TweenManager.Add(this);
        }

        internal override float Duration => duration;

        public Sequence Append(Tween t)
        {
            lastPosition = duration;
            return Insert(duration, t);
        }

        public Sequence Join(Tween t) => Insert(lastPosition, t);

        public Sequence AppendInterval(float interval)
        {
            lastPosition = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            lastPosition = duration;
            items.Add((duration, null, callback));
            return this;
        }

        private Sequence Insert(float at, Tween t)
        {
            if (t == null || !t.active || t.nested) return this;
            t.nested = true;
            if (t.loops < 0) t.loops = 1;
            items.Add((at, t, null));
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Render(int loop, float elapsed, float d)
        {
            float p = d > 0f ? d * EaseCurve.Evaluate(ease, elapsed / d) : elapsed;
            if (lastLoop < 0)
            {
                lastLoop = loop;
            }
            else if (loop != lastLoop)
            {
                // Finish the pass that was playing; a restart loop then rewinds, a yoyo loop turns around where it ended.
                bool wasBackwards = loopType == LoopType.Yoyo && lastLoop % 2 == 1;
                Run(lastElapsed, wasBackwards ? 0f : d, true);
                if (loopType == LoopType.Restart)
                {
                    Run(d, 0f, false);
                    lastElapsed = -1f;
                }
                else
                {
                    lastElapsed = wasBackwards ? 0f : d;
                }
                lastLoop = loop;
            }
            Run(lastElapsed, p, true);
            lastElapsed = p;
        }

        internal override void Rewind()
        {
            if (lastLoop >= 0) Run(Math.Max(lastElapsed, 0f), 0f, false);
            lastLoop = -1;
            lastElapsed = -1f;
        }

        internal override void OnKilled()
        {
            foreach ((float _, Tween tween, TweenCallback _) in items)
            {
                if (tween != null) tween.active = false;
            }
        }

        // Plays the items between two times of one pass: forwards in order, backwards in reverse order.
        private void Run(float from, float to, bool callbacks)
        {
            bool forwards = to >= from;
            for (int n = 0; n < items.Count && active; n++)
            {
                (float at, Tween tween, TweenCallback callback) = items[forwards ? n : items.Count - 1 - n];
                if (callback != null)
                {
                    bool crossed = forwards ? at > from && at <= to : at < from && at >= to;
                    if (callbacks && crossed) callback();
                    continue;
                }
                float end = at + tween.FullDuration;
                if (forwards && at <= to && end >= from) tween.Goto(Math.Min(to - at, tween.FullDuration));
                else if (!forwards && tween.started && at <= from && end >= to) tween.Goto(Math.Max(to - at, 0f));
            }
        }
    }
}
