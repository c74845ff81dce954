using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HfxLocalization.UI
{
    /// <summary>
    /// Pops floating text particles such as damage and coin numbers: FireParticle puts a Text child
    /// at a screen position, which then rises at its style's velocity, fades out over its style's
    /// lifetime and is destroyed. Styles are picked by index (the game uses 0 damage, 1 critical
    /// hit, 2 coin, 3 bonus gold).
    /// </summary>
    public class StringParticleAnimator : MonoBehaviour
    {
        /// <summary>
        /// How one kind of particle looks and moves; velocity is in pixels per second, lifetime
        /// in seconds.
        /// </summary>
        [Serializable]
        public struct ParticleStyle
        {
            public Color color;
            public float scale;
            public Vector2 velocity;
            public float lifetime;

            public ParticleStyle(Color color, float scale, Vector2 velocity, float lifetime)
            {
                this.color = color;
                this.scale = scale;
                this.velocity = velocity;
                this.lifetime = lifetime;
            }
        }

        /// <summary>
        /// A particle on screen and the seconds it has lived.
        /// </summary>
        private class Particle
        {
            public Text text;
            public ParticleStyle style;
            public float age;
        }

        [SerializeField] private ParticleStyle[] m_Styles =
        {
            new ParticleStyle(Color.white, 1.0f, new Vector2(0.0f, 150.0f), 1.0f),
            new ParticleStyle(new Color(1.0f, 0.3f, 0.2f, 1.0f), 1.5f, new Vector2(0.0f, 180.0f), 1.2f),
            new ParticleStyle(new Color(1.0f, 0.85f, 0.2f, 1.0f), 1.0f, new Vector2(0.0f, 120.0f), 0.8f),
            new ParticleStyle(new Color(1.0f, 0.85f, 0.2f, 1.0f), 1.5f, new Vector2(0.0f, 100.0f), 1.5f),
        };

        private readonly List<Particle> m_Particles = new List<Particle>();

        public void FireParticle(string text, Vector2 screenPos, int styleIndex)
        {
            ParticleStyle style = m_Styles[styleIndex];
            GameObject go = new GameObject();
            go.name = "StringParticle";
            go.transform.SetParent(transform, false);
            go.transform.position = screenPos;
            go.transform.localScale = new Vector3(style.scale, style.scale, 1.0f);
            Text label = go.AddComponent<Text>();
            label.text = text;
            label.color = style.color;
            m_Particles.Add(new Particle { text = label, style = style });
        }

        private void Update()
        {
            for (int i = m_Particles.Count - 1; i >= 0; --i)
            {
                Particle particle = m_Particles[i];
                particle.age += Time.deltaTime;
                if (particle.age >= particle.style.lifetime)
                {
                    Destroy(particle.text.gameObject);
                    m_Particles.RemoveAt(i);
                    continue;
                }
                Transform t = particle.text.transform;
                t.position = t.position + (Vector3)(particle.style.velocity * Time.deltaTime);
                Color color = particle.style.color;
                color.a *= 1.0f - particle.age / particle.style.lifetime;
                particle.text.color = color;
            }
        }
    }
}
