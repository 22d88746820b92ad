// Part of the Unity engine stand-in: coroutines, yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Resumes once this much game (scaled) time has passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes after this frame's OnGUI pass.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A coroutine yielding it waits while keepWaiting is true, checked each frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    /// <summary>Waits unscaled (frame step) time.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;

        public WaitForSecondsRealtime(float time) { until = Time.unscaledTimeD + time; }

        public override bool keepWaiting { get { return Time.unscaledTimeD < until - Time.Epsilon; } }
    }

    /// <summary>A coroutine yielding it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, EndOfFrame, Other }

        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        double resumeAt;
        object waitOn;
        int steppedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Runs the innermost routine up to its next yield; a nested routine runs at once, and
        /// when one ends the routine that yielded it (or waits on this coroutine) goes on at once.</summary>
        internal void Step()
        {
            steppedFrame = Engine.frameIndex;
            while (stack.Count > 0 && !done)
            {
                var e = stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex, owner);
                    break;
                }
                if (done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitOn = y;
                wait = y is WaitForSeconds ? Wait.Seconds : y is WaitForEndOfFrame ? Wait.EndOfFrame
                    : y is Coroutine || y is AsyncOperation ? Wait.Other : Wait.Frame;
                if (y is WaitForSeconds w)
                    resumeAt = Time.timeD + w.seconds;
                return;
            }
            done = true;
            foreach (var waiting in Engine.coroutines.ToArray())
                if (waiting.waitOn == this && !waiting.done)
                    waiting.Step();
        }

        /// <summary>Whether it resumes now: in the update pass (endOfFrame false) or after OnGUI.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done || endOfFrame != (wait == Wait.EndOfFrame))
                return false;
            switch (wait)
            {
                case Wait.Seconds: return Time.timeD >= resumeAt - Time.Epsilon;
                case Wait.EndOfFrame: return true;
                case Wait.Other: return waitOn is Coroutine c ? c.done : ((AsyncOperation)waitOn).isDone;
                default: return steppedFrame < Engine.frameIndex;
            }
        }
    }
}
