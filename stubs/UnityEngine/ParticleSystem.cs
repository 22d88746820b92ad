// Part of the Unity engine stand-in: a ParticleSystem that only keeps whether it plays (no particles are made).
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [field: NonSerialized] public bool isPlaying { get; private set; }

        /// <summary>Always 0: the stand-in emits no particles.</summary>
        public int particleCount => 0;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
