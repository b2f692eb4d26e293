// Stand-in for UnityEngine's ParticleSystem (engine not available here): draws nothing; Play runs for main.duration seconds of game time (forever when looping).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float m_Duration = 1f;
        bool m_Loop;
        bool m_Playing;
        bool m_Paused;
        float m_StartTime;

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }

        public uint randomSeed { get; set; }

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && (m_Loop || Time.time - m_StartTime < m_Duration); }
        }

        public void Play()
        {
            if (!m_Paused || !m_Playing) m_StartTime = Time.time;
            m_Playing = true;
            m_Paused = false;
        }

        /// <summary>
        /// withChildren is ignored; Unity also plays child particle systems when it is true.
        /// </summary>
        public void Play(bool withChildren)
        {
            Play();
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        /// <summary>
        /// withChildren is ignored; Unity also stops child systems when it is true.
        /// </summary>
        public void Stop(bool withChildren)
        {
            Stop();
        }

        public void Pause()
        {
            m_Paused = true;
        }

        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }
    }
}
