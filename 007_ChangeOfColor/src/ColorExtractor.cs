/*
 * Defines two sprite shaders that load an effect in Init and, in Draw, set effect parameters
 * before drawing a sprite through the effect's first pass. ColorMultiplier also binds an overlay
 * texture to texture slot 1. It feeds the effect three circle positions, which its Update drifts
 * slowly toward random targets. ColorExtractorShader holds a limit, timer and beacon position for
 * red, green, blue and black. Background writes these values, and Draw copies all of them into the
 * effect on every draw.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveFen.Graphics;
using MiveFen;

namespace ChangeOfColor
{
    public class ColorMultiplier : MiveFen_2DShader
    {
        public override void Init()
        {
            Effect = MiveFen.ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Effect>("Effects/ColorMultiplier");
            m_overlayTexture = MiveFen.ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Texture2D>("Textures/MenuItems/title_text");
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            // With Deferred sorting the sprite is only submitted when SpriteBatch.End runs. That
            // is why End is called while the effect pass is still active, and the pass and effect
            // are ended afterwards.
            MiveFen.ManagerManager.GraphicsManager.SpriteBatch.Begin(toDraw.BlendMode, SpriteSortMode.Deferred, SaveStateMode.None);

            // Slot 1 is used because SpriteBatch sets slot 0 to the sprite's own texture when it
            // draws.
            MiveFen.ManagerManager.GameManager.GraphicsDevice.Textures[1] = m_overlayTexture;
            Effect.Parameters["CirclePos1"].SetValue(m_redCircle);
            Effect.Parameters["CirclePos2"].SetValue(m_blueCircle);
            Effect.Parameters["CirclePos3"].SetValue(m_greenCircle);
            Effect.Begin();

            Effect.CurrentTechnique.Passes[0].Begin();

            toDraw.DrawSprite();

            MiveFen.ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }
        /// <summary>
        /// Every position is drawn at construction with x in [0.25, 0.75) and y in [0.15, 0.55).
        /// For example, NextDouble values of 0.5 and 0.5 give (0.5, 0.35). The circles and their
        /// targets all share this range.
        /// </summary>
        private Vector2 m_redCircle = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f + .25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f + .15f);
        private Vector2 m_blueCircle = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f + .25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f + .15f);
        private Vector2 m_greenCircle = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f + .25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f + .15f);
        private Vector2 m_target1 = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f + .25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f + .15f);
        private Vector2 m_target2 = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f + .25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f + .15f);
        private Vector2 m_target3 = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f + .25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f + .15f);

        private Texture2D m_overlayTexture;

        /// <summary>
        /// Each circle moves toward its own target at 0.05 units per second along the normalized
        /// direction. Once it is within 0.02 of the target, it picks a new random target for that
        /// frame instead of moving. This distance test also keeps Normalize from ever receiving a
        /// zero vector. At 60 frames per second a step is about 0.00083, far below 0.02, so the
        /// threshold is not skipped over. Crossing the widest span of the range, about 0.64, takes
        /// roughly 13 seconds.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            Vector2 toRedTarget = m_target1 - m_redCircle;
            if (toRedTarget.Length() < .02f)
            {
                m_target1 = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f+.25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f+.15f);
            }
            else
            {
                toRedTarget.Normalize();
                m_redCircle += toRedTarget * .05f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            Vector2 toBlueTarget = m_target2 - m_blueCircle;
            if (toBlueTarget.Length() < .02f)
            {
                m_target2 = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f + .25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f + .15f);
            }
            else
            {
                toBlueTarget.Normalize();
                m_blueCircle += toBlueTarget * .05f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            Vector2 toGreenTarget = m_target3 - m_greenCircle;
            if (toGreenTarget.Length() < .02f)
            {
                m_target3 = new Vector2((float)MiveFen.ManagerManager.Random.NextDouble() * .5f + .25f, (float)MiveFen.ManagerManager.Random.NextDouble() * .4f + .15f);
            }
            else
            {
                toGreenTarget.Normalize();
                m_greenCircle += toGreenTarget * .05f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }
    }
    /// <summary>
    /// The properties only store values; nothing reaches the GPU until Draw copies them into the
    /// effect.
    /// </summary>
    public class ColorExtractorShader : MiveFen_2DShader
    {
        public float BlueTimer
        {
            get
            {
                return m_blueTimer;
            }
            set
            {
                m_blueTimer = value;
            }
        }
        public float BlueLimit
        {
            get
            {
                return m_blueLimit;
            }
            set
            {
                m_blueLimit = value;
            }
        }

        public Vector2 BluePosition
        {
            get
            {
                return m_bluePosition;
            }
            set
            {
                m_bluePosition = value;
            }
        }

        public float RedTimer
        {
            get
            {
                return m_redTimer;
            }
            set
            {
                m_redTimer = value;
            }
        }

        public float RedLimit
        {
            get
            {
                return m_redLimit;
            }
            set
            {
                m_redLimit = value;
            }
        }

        public Vector2 RedPosition
        {
            get
            {
                return m_redPosition;
            }
            set
            {
                m_redPosition = value;
            }
        }

        public float GreenTimer
        {
            get
            {
                return m_greenTimer;
            }
            set
            {
                m_greenTimer = value;
            }
        }

        public float GreenLimit
        {
            get
            {
                return m_greenLimit;
            }
            set
            {
                m_greenLimit = value;
            }
        }

        public Vector2 GreenPosition
        {
            get
            {
                return m_greenPosition;
            }
            set
            {
                m_greenPosition = value;
            }
        }

        public float BlackLimit
        {
            get
            {
                return m_blackLimit;
            }
            set
            {
                m_blackLimit = value;
            }
        }

        public float BlackTimer
        {
            get
            {
                return m_blackTimer;
            }
            set
            {
                m_blackTimer = value;
            }
        }

        public Vector2 BlackPosition
        {
            get
            {
                return m_blackPosition;
            }
            set
            {
                m_blackPosition = value;
            }
        }

        public override void Init()
        {
            // Draw dereferences Effect, so Init must run before the first draw.
            Effect = MiveFen.ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Effect>("Effects/ColorExtractor");
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            MiveFen.ManagerManager.GraphicsManager.SpriteBatch.Begin(toDraw.BlendMode, SpriteSortMode.Deferred, SaveStateMode.None);

            // All twelve values are sent on every draw, including untouched channels, which go out
            // as 0 and Vector2.Zero. Each parameter name must exist in the ColorExtractor effect.
            Effect.Parameters["BlueLimit"].SetValue(m_blueLimit);
            Effect.Parameters["RedLimit"].SetValue(m_redLimit);
            Effect.Parameters["GreenLimit"].SetValue(m_greenLimit);
            Effect.Parameters["BlackLimit"].SetValue(m_blackLimit);

            Effect.Parameters["RedBeacon"].SetValue(m_redPosition);
            Effect.Parameters["BlueBeacon"].SetValue(m_bluePosition);
            Effect.Parameters["GreenBeacon"].SetValue(m_greenPosition);
            Effect.Parameters["BlackBeacon"].SetValue(m_blackPosition);

            Effect.Parameters["RedTimer"].SetValue(m_redTimer);
            Effect.Parameters["BlueTimer"].SetValue(m_blueTimer);
            Effect.Parameters["GreenTimer"].SetValue(m_greenTimer);
            Effect.Parameters["BlackTimer"].SetValue(m_blackTimer);

            Effect.Begin();

            Effect.CurrentTechnique.Passes[0].Begin();

            toDraw.DrawSprite();

            // As in ColorMultiplier, SpriteBatch.End runs before the pass ends, because Deferred
            // mode submits the sprite at End.
            MiveFen.ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }

        /// <summary>
        /// These default to 0 until Background sets them through the properties.
        /// </summary>
        private float m_blueLimit, m_blueTimer;
        private float m_redLimit, m_redTimer;
        private float m_greenLimit, m_greenTimer;
        private float m_blackLimit, m_blackTimer;

        private Vector2 m_bluePosition = Vector2.Zero;
        private Vector2 m_redPosition = Vector2.Zero;
        private Vector2 m_greenPosition = Vector2.Zero;
        private Vector2 m_blackPosition = Vector2.Zero;
    }
}
