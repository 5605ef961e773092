// Stand-in for UnityEngine.AnimationClip (engine): a clip's length, loop flag and events.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>
        /// Settable here and 1 by default; in Unity length and isLooping are read-only and come
        /// from the clip's data.
        /// </summary>
        public float length { get; set; } = 1f;
        public bool isLooping { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationEvent[] events
        {
            get => m_Events.ToArray();
            set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); }
        }

        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }
}
