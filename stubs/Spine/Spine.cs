// Stand-in for the Spine runtime: a skeleton animation that plays the named animation and queues
// the next one after it; the skeleton art is missing, so every animation lasts a placeholder 1 s.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        internal readonly List<KeyValuePair<string, float>> m_Queue = new List<KeyValuePair<string, float>>();
        internal readonly List<bool> m_Loops = new List<bool>();
        internal float m_StartedAt;

        /// <summary>Plays name on the track when the current one ends, plus delay seconds.</summary>
        public void AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            m_Queue.Add(new KeyValuePair<string, float>(animationName, delay));
            m_Loops.Add(loop);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public const float PlaceholderLength = 1;
        public readonly Spine.AnimationState state = new Spine.AnimationState();
        public bool loop;
        string m_Name;

        public string AnimationName
        {
            get { return m_Name; }
            set { m_Name = value; state.m_Queue.Clear(); state.m_Loops.Clear(); state.m_StartedAt = Time.time; }
        }

        void Update()
        {
            if (state.m_Queue.Count == 0 || loop) return;
            KeyValuePair<string, float> next = state.m_Queue[0];
            if (Time.time + 1e-4f < state.m_StartedAt + PlaceholderLength + next.Value) return;
            state.m_Queue.RemoveAt(0);
            m_Name = next.Key;
            loop = state.m_Loops[0];
            state.m_Loops.RemoveAt(0);
            state.m_StartedAt = Time.time;
        }
    }
}
