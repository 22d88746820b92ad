// Part of the Unity engine stand-in: an Animator that keeps what it was told (no animation is played).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1;
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>Stand-in member: the last state passed to Play.</summary>
        [field: NonSerialized] public string state { get; private set; }

        /// <summary>Stand-in member: the normalized time passed with that state (negative infinity when none).</summary>
        [field: NonSerialized] public float stateTime { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
            stateTime = normalizedTime;
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;

        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) ? (int)v : 0;
    }
}
