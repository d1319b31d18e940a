// Stand-in for Unity's rendering and particle modules: renderers with their materials, textures, sprites and
// particle systems whose settings are plain readable state (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Settings live in plain fields. The particle modules are views that write straight into their
    /// ParticleSystem. A renderer's material array is replaced by copies on the first read of
    /// materials or by SetMaterials.
    /// </summary>
    public class Material : Object
    {
        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class Renderer : Component
    {
        internal Material[] m_materials = new Material[0];
        private bool m_instanced;

        // Like Unity, the first read gives this renderer its own copies of its materials.
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    var copies = new Material[m_materials.Length];
                    for (int i = 0; i < copies.Length; i++)
                    {
                        copies[i] = m_materials[i] == null ? null : new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
                    }
                    m_materials = copies;
                    m_instanced = true;
                }
                return (Material[])m_materials.Clone();
            }
        }

        public Material[] sharedMaterials => (Material[])m_materials.Clone();

        public void SetMaterials(Material[] materials, int count)
        {
            m_materials = new Material[count];
            System.Array.Copy(materials, m_materials, count);
            m_instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmitting
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// A settable field here; Unity's isPlaying is read-only.
        /// </summary>
        public bool isPlaying = true;
        internal float m_startSize = 1f;
        internal float m_startSpeed = 5f;
        internal Color m_startColor = Color.white;
        internal Vector3 m_shapePosition;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            ParticleSystem[] systems = withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
            foreach (ParticleSystem system in systems)
            {
                system.isPlaying = false;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient { color = color };
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxCurve startSize
            {
                get { return m_system.m_startSize; }
                set { m_system.m_startSize = value.constant; }
            }

            public MinMaxCurve startSpeed
            {
                get { return m_system.m_startSpeed; }
                set { m_system.m_startSpeed = value.constant; }
            }

            public MinMaxGradient startColor
            {
                get { return m_system.m_startColor; }
                set { m_system.m_startColor = value.color; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public Vector3 position
            {
                get { return m_system.m_shapePosition; }
                set { m_system.m_shapePosition = value; }
            }
        }
    }
}
