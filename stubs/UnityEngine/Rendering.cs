// Stand-in for Unity's rendering types (Renderer, Material, Sprite, ParticleSystem, CanvasGroup, Video.VideoPlayer) (see README): they keep their values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>Stand-in only: a blank material.</summary>
        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0f;
    }

    /// <summary>Like Unity, reading material(s) first swaps the shared materials for this renderer's own copies.</summary>
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool instanced;

        public Material[] sharedMaterials
        {
            get => m_Materials ?? new Material[0];
            set
            {
                m_Materials = value;
                instanced = false;
            }
        }

        public Material material
        {
            get
            {
                if (sharedMaterials.Length == 0)
                {
                    sharedMaterials = new[] { new Material(name) };
                }
                return materials[0];
            }
            set
            {
                sharedMaterials = new[] { value };
                instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    m_Materials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                    instanced = true;
                }
                return m_Materials.ToArray();
            }
            set
            {
                sharedMaterials = value;
                instanced = true;
            }
        }
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary>Stand-in only: a blank placeholder sprite.</summary>
        public static Sprite Create(string name = "Sprite") => new Sprite { name = name };
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Plays nothing in this stub: the body is empty, while Unity's Play starts the particle
        /// system emitting.
        /// </summary>
        public void Play()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Math.Clamp(value, 0f, 1f); }
    }
}

namespace UnityEngine.Video
{
    /// <summary>
    /// Declares no members in this stub, unlike Unity's VideoPlayer, which has playback properties
    /// and methods such as Play.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
    }
}
