// Stand-in for Unity's coroutine types (Coroutine, YieldInstruction, WaitForSeconds...) and AsyncOperation, with the scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool finished;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object wait;
        private double until;
        private int yieldFrame, ranPhase = -1;
        private static int phase;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            finished = true;
            owner.routines.Remove(this);
        }

        // Runs until the next yield that has to wait; nested enumerators run in place.
        internal void Run()
        {
            ranPhase = phase;
            while (!finished)
            {
                if (stack.Count == 0)
                {
                    Stop();
                    foreach (Coroutine waiting in Engine.coroutines.ToArray())
                    {
                        if (waiting.wait == this && !waiting.finished && !waiting.owner.destroyed && waiting.owner.go.activeInHierarchy) waiting.Run();
                    }
                    return;
                }
                IEnumerator e = stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (finished) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                wait = e.Current;
                yieldFrame = Engine.inStep ? Time.frameCount : Time.frameCount - 1;
                switch (wait)
                {
                    case CustomYieldInstruction custom:
                        if (Waiting(custom)) return;
                        continue;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (!other.finished) return;
                        continue;
                    case AsyncOperation operation:
                        if (!operation.isDone) return;
                        continue;
                    case WaitForSeconds w:
                        until = Time.timeD + w.seconds;
                        return;
                    case WaitForSecondsRealtime r:
                        until = Time.unscaledD + r.waitTime;
                        return;
                    default:
                        return;
                }
            }
        }

        private bool Waiting(CustomYieldInstruction custom)
        {
            try
            {
                return custom.keepWaiting;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                Stop();
                return true;
            }
        }

        private bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= yieldFrame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.timeD + 1e-5 >= until;
                case WaitForSecondsRealtime _: return Time.unscaledD + 1e-5 >= until;
                case CustomYieldInstruction custom: return !Waiting(custom) && !finished;
                case Coroutine other: return other.finished;
                case AsyncOperation operation: return operation.isDone;
                default: return true;
            }
        }

        // One scheduler pass: after Update (regular waits) or at the end of the frame (WaitForEndOfFrame).
        internal static void RunPhase(bool endOfFrame)
        {
            phase++;
            foreach (Coroutine c in Engine.coroutines.ToArray())
            {
                if (c.finished || c.ranPhase == phase) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) c.Stop();
                else if (c.Ready(endOfFrame)) c.Run();
            }
            Engine.coroutines.RemoveAll(c => c.finished);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    // Coroutines wait on isDone; the stand-in that owns the work calls Complete() (on the main thread).
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unlike Unity's AsyncOperation, this stub has no completed event, allowSceneActivation or
        /// priority.
        /// </summary>
        public bool isDone { get; private set; }
        public float progress { get; internal set; }

        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
        }
    }
}
