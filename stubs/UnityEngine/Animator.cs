// Part of the Unity engine stand-in: an Animator that keeps the last state it was told to play (no animation is played).
using System;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1;

        /// <summary>Stand-in member: the last state passed to Play.</summary>
        [field: NonSerialized] public string state { get; private set; }

        /// <summary>Stand-in member: the normalized time passed with that state (negative infinity when none).</summary>
        [field: NonSerialized] public float stateTime { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
            stateTime = normalizedTime;
        }

        // Nothing reads the parameters back, so setting one has no effect.
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
        public void SetInteger(string name, int value) { }
        public void SetTrigger(string name) { }
    }
}
