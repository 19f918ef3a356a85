/*
 * Draws a background sprite through a ColorExtractorShader and animates per-channel transitions on
 * it. SetupBackground must run first, because it builds the sprite and creates the shader that
 * Update, TriggerBlack and SetDesiredColor all dereference without a null check. TriggerBlack and
 * SetDesiredColor turn a world position into a 0..1 position across the sprite. They set a
 * channel's limit and beacon on the shader and reset that channel's timer to 0. Update then
 * advances every started timer toward 1 and pushes it to the shader.
 */
using Microsoft.Xna.Framework.Graphics;
using MiveFen;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class Background : MiveFen_2D_Object
    {
        private ColorExtractorShader m_shader;
        private float m_red;
        private float m_blue;
        private float m_green;
        private float m_Black;

        public string Texture
        {
            get
            {
                return m_texture;
            }
        }
        /// <summary>
        /// Update overwrites Red, Green, Blue and Black from the shader limits on every frame, and
        /// these setters never write to the shader, so a value set here lasts only until the next
        /// Update.
        /// </summary>
        public float Black
        {
            get
            {
                return m_Black;
            }
            set
            {
                m_Black = value;
            }
        }
        public float Red 
        {
            get
            {
                return m_red;
            }
            set
            {
                m_red = value;
            }
        }

        public float Blue 
        {
            get
            {
                return m_blue;
            }
            set
            {
                m_blue = value;
            }
        }

        public float Green 
        {
            get
            {
                return m_green;
            }
            set
            {
                m_green = value;
            }
        }

        /// <summary>
        /// Only stores the content key and texture path; no sprite or shader exists until
        /// SetupBackground is called.
        /// </summary>
        public Background(string content, string texture)
        {
            m_content = content;
            m_texture = texture;
        }

        public virtual void SetupBackground()
        {
            // The current 2D camera must be a Camera; otherwise the as cast yields null and
            // reading Room throws.
            this.Sprite = new MiveFen_Sprite((MiveFen.ManagerManager.CameraManager.Current2DCamera as Camera).Room);
            this.Sprite.Alignment = OriginStates.TopLeft;
            Animation singleContent = new Animation();
            singleContent.SetupAnimation(m_content, m_texture);
            this.Sprite.AddAnimation("BASE", singleContent);
            this.Sprite.ChangeAnimation("BASE");
            this.Depth2D = 1;
            m_shader = new ColorExtractorShader();
            this.Sprite.SetShader(m_shader);
        }

        public override void Update(GameTime gameTime)
        {
            m_red = m_shader.RedLimit;
            m_green = m_shader.GreenLimit;
            m_blue = m_shader.BlueLimit;
            m_Black = m_shader.BlackLimit;

            // A timer of -1 means the channel was never triggered, and 1 means its transition has
            // finished; only values in between advance. The rate of .5 per second makes a
            // transition last two seconds, so at 60 frames per second each step adds about 0.0083.
            // Clamping to exactly 1 is what lets the != 1 test stop the timer afterwards, and the
            // clamped 1 is still sent to the shader on that last frame.
            if (m_redTimer != -1 && m_redTimer != 1)
            {
                m_redTimer += (float)gameTime.ElapsedGameTime.TotalSeconds *.5f;
                if (m_redTimer > 1)
                {
                    m_redTimer = 1;
                }
                m_shader.RedTimer = m_redTimer;
            }

            if (m_blueTimer != -1 && m_blueTimer != 1)
            {
                m_blueTimer += (float)gameTime.ElapsedGameTime.TotalSeconds *.5f;
                if (m_blueTimer > 1)
                {
                    m_blueTimer = 1;
                }
                m_shader.BlueTimer = m_blueTimer;
            }

            if (m_greenTimer != -1 && m_greenTimer != 1)
            {
                m_greenTimer += (float)gameTime.ElapsedGameTime.TotalSeconds *.5f;
                if (m_greenTimer > 1)
                {
                    m_greenTimer = 1;
                }
                m_shader.GreenTimer = m_greenTimer;
            }
            
            if (m_blackTimer != -1 && m_blackTimer != 1)
            {
                m_blackTimer += (float)gameTime.ElapsedGameTime.TotalSeconds *.5f;
                if (m_blackTimer > 1)
                {
                    m_blackTimer = 1;
                }
                m_shader.BlackTimer = m_blackTimer;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// BlackLimit becomes 1 and the black timer restarts from 0, even if an earlier black
        /// transition is running or finished. The black beacon moves to pos, measured across the
        /// sprite.
        /// </summary>
        public virtual void TriggerBlack(Vector3 pos)
        {
            Vector3 relPos = this.GlobalToLocal2D(pos);
            // Local coordinates are divided by the sprite size, so on an 800x600 sprite a local
            // point (400, 150) becomes (0.5, 0.25).
            Vector2 normalizedRelPos = new Vector2(relPos.X / this.Sprite.Width, relPos.Y / this.Sprite.Height);
            m_shader.BlackLimit = 1;
            m_blackTimer = 0;
            m_shader.BlackPosition = normalizedRelPos;
        }

        /// <summary>
        /// Each call advances a sequence kept in m_stateIndex. Step 0 sets the limits of the two
        /// colors other than the chosen one to 1. Step 1 sets the chosen color's limit to 0. Step 2
        /// runs the same code as step 0 and never advances, so every later call behaves like step
        /// 2. Each channel changed by a step gets its timer reset to 0 and its beacon moved to pos.
        /// </summary>
        public virtual void SetDesiredColor(Color color, float value, Vector3 pos)
        {
            Vector3 relPos = this.GlobalToLocal2D(pos);
            Vector2 normalizedRelPos = new Vector2(relPos.X / this.Sprite.Width, relPos.Y / this.Sprite.Height);
            switch (m_stateIndex)
            {
                case 0:
                    if (color == Color.Red)
                    {
                        m_shader.BlueLimit = 1;
                        m_shader.GreenLimit = 1;
                        m_blueTimer = 0;
                        m_greenTimer = 0;
                        m_shader.BluePosition = normalizedRelPos;
                        m_shader.GreenPosition = normalizedRelPos;
                    }
                    else if (color == Color.Blue)
                    {                        
                        m_shader.RedLimit = 1;
                        m_shader.GreenLimit = 1;
                        m_redTimer = 0;
                        m_greenTimer = 0;
                        m_shader.RedPosition = normalizedRelPos;
                        m_shader.GreenPosition = normalizedRelPos;
                    }
                    else if (color == Color.Green)
                    {
                        m_shader.BlueLimit = 1;
                        m_shader.RedLimit = 1;
                        m_redTimer = 0;
                        m_blueTimer = 0;
                        m_shader.BluePosition = normalizedRelPos;
                        m_shader.RedPosition = normalizedRelPos;
                    }
                    // The step advances even when color is not exactly Red, Blue or Green, and in
                    // that case the call changes nothing on the shader.
                    m_stateIndex++;
                    break;
                case 1:
                    if (color == Color.Red)
                    {
                        m_shader.RedLimit = 0;
                        
                        m_redTimer = 0;
                        m_shader.RedPosition = normalizedRelPos;
                    }
                    else if (color == Color.Blue)
                    {
                        m_shader.BlueLimit = 0;
                        m_blueTimer = 0;
                        m_shader.BluePosition = normalizedRelPos;
                    }
                    else if (color == Color.Green)
                    {
                        m_shader.GreenLimit = 0;
                        m_greenTimer = 0;
                        m_shader.GreenPosition = normalizedRelPos;
                    }

                    m_stateIndex++;
                    break;
                case 2:
                    if (color == Color.Red)
                    {
                        m_shader.BlueLimit = 1;
                        m_shader.GreenLimit = 1;
                        m_blueTimer = 0;
                        m_greenTimer = 0;
                        m_shader.BluePosition = normalizedRelPos;
                        m_shader.GreenPosition = normalizedRelPos;
                    }
                    else if (color == Color.Blue)
                    {
                        m_shader.RedLimit = 1;
                        m_shader.GreenLimit = 1;
                        m_redTimer = 0;
                        m_greenTimer = 0;
                        m_shader.RedPosition = normalizedRelPos;
                        m_shader.GreenPosition = normalizedRelPos;
                    }
                    else if (color == Color.Green)
                    {
                        m_shader.BlueLimit = 1;
                        m_shader.RedLimit = 1;
                        
                        m_redTimer = 0;
                        m_blueTimer = 0;
                        m_shader.BluePosition = normalizedRelPos;
                        m_shader.RedPosition = normalizedRelPos;
                    }
                    break;
            }
        }

        private string m_content = string.Empty;
        private string m_texture = string.Empty;

        /// <summary>
        /// -1 marks a channel as not yet triggered, so Update leaves it alone until TriggerBlack or
        /// SetDesiredColor sets it to 0.
        /// </summary>
        private float m_redTimer = -1, m_blueTimer = -1, m_greenTimer = -1, m_blackTimer = -1;

        private int m_stateIndex = 0;
    }
}
