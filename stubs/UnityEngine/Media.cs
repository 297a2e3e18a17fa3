// Stand-in for the Unity engine's Animator, ParticleSystem, AudioSource and AudioClip: they keep
// their state and timing; with no clips, particles or sound device, nothing is seen or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>The states played, the last one current (read by the host).</summary>
        public readonly List<string> Played = new List<string>();
        public void Play(string stateName) { Played.Add(stateName); }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true, loop = true;
        public float startLifetime = 5, startSpeed = 5, duration = 5;
        public Color startColor = Color.white;
        internal float m_PlayedAt = -1;
        public bool isPlaying { get { return m_PlayedAt >= 0 && (loop || Time.time < m_PlayedAt + duration); } }
        public void Play() { m_PlayedAt = Time.time; }
        public void Stop() { m_PlayedAt = -1; }
    }

    public class AudioClip : Object
    {
        float m_Length;
        public float length { get { return m_Length; } }

        /// <summary>A blank clip of lengthSamples samples at frequency.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        float m_StartedAt = -1;

        public bool isPlaying { get { return m_StartedAt >= 0 && (loop || clip != null && Time.time < m_StartedAt + clip.length / pitch); } }
        public float time
        {
            get { return m_StartedAt < 0 || clip == null ? 0 : (Time.time - m_StartedAt) * pitch % clip.length; }
            set { if (m_StartedAt >= 0) m_StartedAt = Time.time - value / pitch; }
        }

        public void Play()
        {
            m_StartedAt = Time.time;
            Engine.Log.Add("play " + (clip == null ? "" : clip.name));
        }
        public void Stop() { m_StartedAt = -1; }
    }
}
