// Stand-in for the Unity engine (ParticleSystem with its main and shape modules, MinMaxCurve and
// ParticleSystemRenderer). No particles are made: the system only keeps whether it was played and
// the module settings written to it.
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        HemisphereShell = 3
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            internal float m_Constant;

            public MinMaxCurve(float constant)
            {
                m_Constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // As in Unity, a module is a handle onto its particle system: what is written through a
        // copy of it lands on the system.
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float startSizeMultiplier
            {
                get { return m_System.m_StartSizeMultiplier; }
                set { m_System.m_StartSizeMultiplier = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_System.m_StartLifetime; }
                set { m_System.m_StartLifetime = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return m_System.m_StartSpeed; }
                set { m_System.m_StartSpeed = value; }
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public ParticleSystemShapeType shapeType
            {
                get { return m_System.m_ShapeType; }
                set { m_System.m_ShapeType = value; }
            }
        }

        float m_StartSizeMultiplier = 1;
        MinMaxCurve m_StartLifetime = 5;
        MinMaxCurve m_StartSpeed = 5;
        ParticleSystemShapeType m_ShapeType;
        bool m_Playing;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        // Nothing is emitted.
        public int particleCount
        {
            get { return 0; }
        }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        float m_LengthScale = 2;

        public float lengthScale
        {
            get { return m_LengthScale; }
            set { m_LengthScale = value; }
        }
    }
}
