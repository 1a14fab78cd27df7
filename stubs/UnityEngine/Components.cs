// Stand-in for the Unity engine's animation, audio and terrain components (UnityEngine: Animator,
// AudioSource, Tree). Not the real engine: no animation clips or sound, only the state the scripts
// set, kept readable.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the parameters the scripts set: integers, and the triggers in the order they were set.</summary>
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        private readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
        }

        /// <summary>The integer parameter's value (0 if never set).</summary>
        public int GetInteger(string name)
        {
            return integers.TryGetValue(name, out int value) ? value : 0;
        }

        /// <summary>The names passed to SetTrigger, oldest first.</summary>
        public IReadOnlyList<string> Triggers
        {
            get { return triggers; }
        }
    }

    /// <summary>
    /// A sound source: Play starts it, Pause stops it; volume in 0..1. PlayCount lets the host hear
    /// each Play, also a replay of a sound already playing.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        public bool isPlaying { get; private set; }

        /// <summary>How many times Play was called (for the host).</summary>
        public int PlayCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
            PlayCount++;
        }

        public void Pause()
        {
            isPlaying = false;
        }
    }
}
