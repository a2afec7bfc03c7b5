// Stand-in for the ProjectMercury particle engine, an outside library not served by any package
// registry. A ParticleEffect is a list of emitters loaded from XML content; Trigger releases
// particles at a point, Update moves and ages them by seconds, and SpriteBatchRenderer draws every
// live particle through a SpriteBatch.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    public class ParticleEffect
    {
        public List<Emitter> Emitters = new List<Emitter>();

        public Emitter this[int index]
        {
            get { return Emitters[index]; }
        }

        public void Initialise()
        {
            foreach (Emitter emitter in Emitters)
                emitter.Initialise();
        }

        public void LoadContent(ContentManager content)
        {
            foreach (Emitter emitter in Emitters)
                emitter.LoadContent(content);
        }

        public void Trigger(Vector2 position)
        {
            foreach (Emitter emitter in Emitters)
                emitter.Trigger(position);
        }

        public void Update(float seconds)
        {
            foreach (Emitter emitter in Emitters)
                emitter.Update(seconds);
        }

        public void Clear()
        {
            foreach (Emitter emitter in Emitters)
                emitter.Particles.Clear();
        }
    }

    public struct Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Age;
    }
}

namespace ProjectMercury.Emitters
{
    /// <summary>Releases particles in every direction.</summary>
    public class Emitter
    {
        static readonly Random random = new Random();

        public string ParticleTextureAssetName;
        /// <summary>The most particles alive at once.</summary>
        public int Budget = 100;
        /// <summary>A particle's life in seconds.</summary>
        public float Term = 1f;
        public int ReleaseQuantity = 1;
        /// <summary>Pixels a second.</summary>
        public float ReleaseSpeed = 50f;
        public float ReleaseScale = 1f;
        /// <summary>Red, green and blue, 0 to 1.</summary>
        public Vector3 ReleaseColour = Vector3.One;
        /// <summary>Pixels a second squared.</summary>
        public Vector2 Gravity;

        [ContentSerializerIgnore]
        public Texture2D ParticleTexture;
        [ContentSerializerIgnore]
        public List<Particle> Particles = new List<Particle>();

        public void Initialise()
        {
            Particles = new List<Particle>(Budget);
        }

        public void LoadContent(ContentManager content)
        {
            ParticleTexture = content.Load<Texture2D>(ParticleTextureAssetName);
        }

        /// <summary>The angle, in radians, that a new particle leaves at.</summary>
        protected virtual float ReleaseAngle(Random random)
        {
            return (float)(random.NextDouble() * MathHelper.TwoPi);
        }

        public void Trigger(Vector2 position)
        {
            lock (random)
                for (int i = 0; i < ReleaseQuantity && Particles.Count < Budget; i++)
                {
                    float angle = ReleaseAngle(random);
                    float speed = ReleaseSpeed * (0.5f + (float)random.NextDouble() * 0.5f);
                    Particles.Add(new Particle()
                    {
                        Position = position,
                        Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed
                    });
                }
        }

        public void Update(float seconds)
        {
            for (int i = Particles.Count - 1; i >= 0; i--)
            {
                Particle p = Particles[i];
                p.Age += seconds;
                if (p.Age >= Term)
                {
                    Particles.RemoveAt(i);
                    continue;
                }
                p.Velocity += Gravity * seconds;
                p.Position += p.Velocity * seconds;
                Particles[i] = p;
            }
        }
    }

    /// <summary>Releases particles within ConeAngle around Direction (radians).</summary>
    public class ConeEmitter : Emitter
    {
        public float Direction;
        public float ConeAngle = MathHelper.PiOver4;

        protected override float ReleaseAngle(Random random)
        {
            return Direction + ((float)random.NextDouble() - 0.5f) * ConeAngle;
        }
    }
}

namespace ProjectMercury.Renderers
{
    public class SpriteBatchRenderer
    {
        public IGraphicsDeviceService GraphicsDeviceService;
        SpriteBatch batch;

        public void LoadContent(ContentManager content)
        {
            batch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
        }

        public void RenderEffect(ParticleEffect effect)
        {
            Matrix transform = Matrix.Identity;
            RenderEffect(effect, ref transform);
        }

        /// <summary>Draws each live particle, fading it out over its life.</summary>
        public void RenderEffect(ParticleEffect effect, ref Matrix transform)
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transform);
            foreach (Emitter emitter in effect.Emitters)
            {
                Vector2 origin = new Vector2(emitter.ParticleTexture.Width, emitter.ParticleTexture.Height) / 2f;
                foreach (Particle p in emitter.Particles)
                    batch.Draw(emitter.ParticleTexture, p.Position, null, new Color(emitter.ReleaseColour) * (1f - p.Age / emitter.Term),
                        0f, origin, emitter.ReleaseScale, SpriteEffects.None, 0f);
            }
            batch.End();
        }
    }
}
