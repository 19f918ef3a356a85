/*
 * Animation is a value type that describes a grid of equal frames in one texture. Its setup
 * methods load the texture by content-manager key and reset playback, and its Update steps X and Y
 * left to right, then down a row, at FPS frames per second. MiveFen_Sprite keeps named Animation
 * copies in a dictionary and one more copy as the working animation, which its own Update
 * advances. The sprite's Update also rebuilds the destination size from Width, Height and the
 * scales and recomputes the origin, so it should run before Draw. Draw either wraps DrawSprite in
 * its own SpriteBatch Begin and End or hands the sprite to the attached shader, which calls
 * DrawSprite itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveFen.Managers;

namespace MiveFen.Graphics
{
    /// <summary>
    /// Because this is a struct, every assignment, dictionary store, property read or out parameter
    /// yields an independent copy of the playback state; only the SpriteSheet texture reference is
    /// shared between copies.
    /// </summary>
    public struct Animation
    {
        public Texture2D SpriteSheet;
        public string SpriteSheetPath;
        /// <summary>
        /// Size in pixels of one frame cell; the first SetupAnimation overload uses the whole
        /// texture, so that animation has a single frame.
        /// </summary>
        public int FrameWidth, FrameHeight;
        public int FPS;
        public int NrFrames;
        public bool IsLoop, ReachedEnd;
        /// <summary>
        /// Pixel position of the current frame's top-left corner within the sprite sheet, used as
        /// the corner of the source rectangle when drawing.
        /// </summary>
        public int X, Y;
        public String Name;
        /// <summary>
        /// Added to X, Y and to the frame size when the source rectangle is built and when
        /// AlignOrigin computes the origin, so they trim or enlarge the sampled area without
        /// changing frame stepping.
        /// </summary>
        public int OffsetX, OffsetY;
        public int OffsetWidth, OffsetHeight;
        public bool Paused;

        /// <summary>
        /// Seconds accumulated since the last frame step; reset to zero on each step.
        /// </summary>
        private double m_counter;

        /// <summary>
        /// One-based index of the frame being shown, running from 1 to NrFrames.
        /// </summary>
        public int CurrentFrame;
        /// <summary>
        /// Sheet position that looping and Play return to; only the startFrame overload sets it to
        /// something other than the sheet's corner.
        /// </summary>
        public int StartX, StartY;


        public Animation(string contentName, string assetName) : this()
        {
            SetupAnimation(contentName, assetName);
        }

        /// <summary>
        /// Treats the entire texture as one still frame and resets all playback and offset fields;
        /// an unknown content key makes the lookup return null, so Load then throws.
        /// </summary>
        public void SetupAnimation(string contentName, string assetName)
        {
            SpriteSheet = ManagerManager.ContentManager.GetContentManagerWithKey(contentName).Load<Texture2D>(assetName);
            SpriteSheetPath = assetName;
            FrameHeight = SpriteSheet.Height;
            FrameWidth = SpriteSheet.Width;

            NrFrames = 1;
            FPS = 0;
            IsLoop = false;
            ReachedEnd = false;
            Paused = false;
            X = 0;
            Y = 0;
            StartX = 0;
            StartY = 0;

            OffsetX = 0;
            OffsetY = 0;
            OffsetHeight = 0;
            OffsetWidth = 0;

            m_counter = 0;
            CurrentFrame = 1;
        }

        /// <summary>
        /// Copies every field except Name; the sprite copy constructor relies on AddAnimation to
        /// set the name from its key afterwards.
        /// </summary>
        public void Copy(Animation animation)
        {
            SpriteSheet = animation.SpriteSheet;
            SpriteSheetPath = animation.SpriteSheetPath;
            FrameHeight = animation.FrameHeight;
            FrameWidth = animation.FrameWidth;
            NrFrames = animation.NrFrames;
            FPS = animation.FPS;
            IsLoop = animation.IsLoop;
            ReachedEnd = animation.ReachedEnd;
            Paused = animation.Paused;
            X = animation.X;
            Y = animation.Y;
            StartX = animation.StartX;
            StartY = animation.StartY;
            OffsetX = animation.OffsetX;
            OffsetY = animation.OffsetY;
            OffsetHeight = animation.OffsetHeight;
            OffsetWidth = animation.OffsetWidth;
            m_counter = animation.m_counter;
            CurrentFrame = animation.CurrentFrame;
        }

        /// <summary>
        /// One still frame of the given size.
        /// </summary>
        public void SetupAnimation(string contentName, string assetName, int frameWidth, int frameHeight)
        {
            // With one frame and zero FPS, Update never steps, because it only does work when
            // NrFrames is above one.
            SetupAnimation(contentName, assetName, frameWidth, frameHeight, 1, 0, false);
        }

        public void SetupAnimation(string contentName, string assetName, int frameWidth, int frameHeight, int nrFrames, int fps, bool isLoop) 
        {
            SpriteSheet = ManagerManager.ContentManager.GetContentManagerWithKey(contentName).Load<Texture2D>(assetName);
            SpriteSheetPath = assetName;
            FrameHeight = frameHeight;
            FrameWidth = frameWidth;
            NrFrames = nrFrames;
            FPS = fps;
            IsLoop = isLoop;
            ReachedEnd = false;
            Paused = false;
            X = 0;
            Y = 0;
            StartX = 0;
            StartY = 0;

            OffsetX = 0;
            OffsetY = 0;
            OffsetHeight = 0;
            OffsetWidth = 0;

            m_counter = 0;
            CurrentFrame = 1;
        }


        /// <summary>
        /// Starts playback at pixel position x, y in the sheet, while StartX and StartY stay at
        /// zero.
        /// </summary>
        public void SetupAnimation(string contentName, string assetName, int x, int y, int frameWidth, int frameHeight, int nrFrames, int fps, bool isLoop)
        {
            SpriteSheet = ManagerManager.ContentManager.GetContentManagerWithKey(contentName).Load<Texture2D>(assetName);
            SpriteSheetPath = assetName;
            FrameHeight = frameHeight;
            FrameWidth = frameWidth;
            NrFrames = nrFrames;
            FPS = fps;
            IsLoop = isLoop;
            ReachedEnd = false;
            Paused = false;     
            X = x;
            Y = y;
            StartX = 0;
            StartY = 0;

            OffsetX = 0;
            OffsetY = 0;
            OffsetHeight = 0;
            OffsetWidth = 0;
            
            m_counter = 0;
            CurrentFrame = 1;
        }

        public void SetupAnimation(string contentName, string assetName, int startFrame, int frameWidth, int frameHeight, int nrFrames, int fps, bool isLoop)
        {
            SpriteSheet = ManagerManager.ContentManager.GetContentManagerWithKey(contentName).Load<Texture2D>(assetName);
            SpriteSheetPath = assetName;

            FrameHeight = frameHeight;
            FrameWidth = frameWidth;
            NrFrames = nrFrames;
            FPS = fps;
            IsLoop = isLoop;
            ReachedEnd = false;
            Paused = false;        

            // The row index is startFrame * FrameWidth / SpriteSheet.Width in integer division,
            // and StartX is what remains of that pixel run within the row. Example: a
            // 256-pixel-wide sheet with 64-pixel frames and startFrame 5 gives 320 / 256 = 1, so
            // StartY is one FrameHeight and StartX is 320 - 256 = 64. startFrame counts from zero,
            // so 0 is the top-left cell.
            StartY = FrameHeight * ((startFrame * (FrameWidth) / SpriteSheet.Width));
            StartX = (FrameWidth * startFrame) - ((startFrame * (FrameWidth) / SpriteSheet.Width) * SpriteSheet.Width);
            X = StartX;
            Y = StartY;

            OffsetX = 0;
            OffsetY = 0;
            OffsetHeight = 0;
            OffsetWidth = 0;

            m_counter = 0;
            CurrentFrame = 1;
        }

        public void Update(GameTime gameTime)
        {
            //Update animation
            if (NrFrames > 1 && !Paused)
            {
                // Single-frame and paused animations skip all time accounting, so pausing also
                // freezes the counter.
                m_counter += gameTime.ElapsedGameTime.TotalSeconds;

                // The threshold is one frame period; with FPS 0 it is positive infinity, so the
                // frame never advances. Example: at FPS 10 a step happens once more than 0.1
                // seconds have accumulated.
                if (m_counter > (1.0 / FPS))
                {
                    // Leftover time beyond the period is dropped, not carried over, so the
                    // effective rate is at most FPS frames per second.
                    m_counter = 0;
                    // On the last frame a looping animation wraps to StartX, StartY; otherwise X
                    // and Y stay on the last frame, and ReachedEnd is set again at every later
                    // period until Play clears it.
                    if (CurrentFrame == NrFrames) //last frame
                    {
                        if (IsLoop)//if loop, go back to start
                        {
                            X = StartX;
                            Y = StartY;
                            CurrentFrame = 1;
                        }
                        else
                            ReachedEnd = true;
                    }
                    else
                    {
                        // Wraps when the next cell would not fit in the row. Example: with a
                        // 256-wide sheet, 64-wide frames and X at 192, 192 + 64 = 256 reaches the
                        // width, so X returns to 0 and Y moves down one FrameHeight. A row wrap
                        // always resumes at column 0, not at StartX.
                        if (X + FrameWidth >= SpriteSheet.Width) //move on to next row
                        {
                            X = 0;
                            Y += FrameHeight;
                            CurrentFrame++;
                        }
                        else //move on to next frame in current row
                        {
                            X += FrameWidth;
                            CurrentFrame++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewinds to the first frame, at StartX and StartY. The elapsed counter and Paused are left
        /// unchanged. Called on a copy returned by a property, it changes only that copy.
        /// </summary>
        public void Play()
        {
            CurrentFrame = 1;
            ReachedEnd = false;
            X = StartX;
            Y = StartY;
        }
    }
    /// <summary>
    /// A class that handles drawing to the screen. Supports 
    /// multiple animations.
    /// 
    /// 
    /// Each animation is a spritesheet containing all the images
    /// relevant to the animation.
    /// 
    /// To create a sprite do the following:
    /// 
    /// 1) Write MiveFen_Sprite temp = new MiveFen_Sprite();
    /// 2) Call temp.SetupAnimation()
    /// 3) Call temp.AddAnimation()
    /// 2) In your sprite Update function call temp.Update()
    /// 3) In 2D - Draw function call temp.Draw()
    /// 
    /// NOTE:
    /// Do not create many sprites in a Update or Draw function as it will kill your
    /// performance.
    /// </summary>
    public class MiveFen_Sprite
    {
        /// <summary>
        /// Destination rectangle on screen: X and Y come from SetPosition, while Width and Height
        /// are rewritten in Update from m_width, m_height and the scales.
        /// </summary>
        private Rectangle m_drawingBox;
        /// <summary>
        /// Unscaled size in screen pixels; a changed value reaches the drawing box only on the next
        /// Update.
        /// </summary>
        private int m_width, m_height;
        private float m_scaleX = 1;
        private float m_scaleY = 1;
        private float m_depth;
        /// <summary>
        /// Origin in source-frame pixels, which SpriteBatch uses as the rotation pivot and as the
        /// point placed at the drawing box position; AlignOrigin recomputes it.
        /// </summary>
        private Vector2 m_origin = new Vector2(0, 0); //applies to all animations
        private Color m_color = Color.White;  //the color
        private SpriteEffects m_effect;
        /// <summary>
        /// Rotation in degrees; DrawSprite converts it to radians.
        /// </summary>
        private float m_rotation;
        private OriginStates m_alignment = OriginStates.MIDDLE;
        /// <summary>
        /// Stored animations are copies taken when added, and Update never advances them, so
        /// ChangeAnimation always starts from the state an animation had when it was added.
        /// </summary>
        private Dictionary<String, Animation> m_animations = new Dictionary<string, Animation>();
        /// <summary>
        /// Working copy that Update advances and DrawSprite reads; it stays a default Animation
        /// with a null SpriteSheet until ChangeAnimation succeeds, and Draw then draws nothing.
        /// </summary>
        private Animation m_currentAnimation;
        private bool m_useShader;
        private MiveFen_2DShader m_shader;
        private SpriteBlendMode m_blendMode = SpriteBlendMode.AlphaBlend;


        #region getters and setters
        public Rectangle DrawingBox
        {
            get { return m_drawingBox; ; }
        }
        public int Width
        {
            get { return m_width; }
            set { m_width = value; }
        }
        public int Height
        {
            get { return m_height; }
            set { m_height = value; }
        }
        public float ScaleX
        {
            get { return m_scaleX; }
            set { m_scaleX = value; }
        }
        public float ScaleY
        {
            get { return m_scaleY; }
            set { m_scaleY = value; }
        }
        public int NrOfAnimations
        {
            get { return m_animations.Count; }
        }
        /// <summary>
        /// The getter returns a copy, so calling Play or setting fields on the result leaves the
        /// sprite unchanged; assign a modified copy back through the setter. The setter does not
        /// touch the dictionary, and the origin follows only at the next Update.
        /// </summary>
        public Animation CurrentAnimation
        {
            get { return m_currentAnimation; }
            set { m_currentAnimation = value; }
        }
        public Color Color
        {
            get { return m_color; }
            set { m_color = value; }
        }
        public SpriteEffects Effect
        {
            get { return m_effect; }
            set { m_effect = value; }
        }
        public Vector2 Origin
        {
            get { return m_origin; }
        }
        public float Depth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }
        public float Rotation { get { return m_rotation; } set { m_rotation = value; } }

        /// <summary>
        /// Returns the individual alpha part of the color
        /// </summary>
        public byte Alpha
        {
            get { return m_color.A; }
            // Writes the alpha straight into the color field, so it takes effect on the next draw,
            // where SpriteBatch multiplies the texture by this color.
            set { m_color.A = value; }
        }
        public OriginStates Alignment
        {
            get { return m_alignment; }
            set { m_alignment = value; }
        }
        public bool UseShader
        {
            get { return m_useShader; }
            set 
            {
                // Enabling is ignored while no shader is attached, so UseShader stays false until
                // SetShader has run.
                if (m_shader != null)
                { 
                    m_useShader = value;
                }
            }
        }
       public MiveFen_2DShader Shader 
        { 
            get { return m_shader; } 
        }
       public SpriteBlendMode BlendMode
       {
           get { return m_blendMode; }
           set { m_blendMode = value; }
       }

#endregion

        /// <summary>
        /// Create an empty sprite
        /// </summary>
        public MiveFen_Sprite()
        {
            // Width and Height stay zero, so Update shrinks the drawing box to 0 by 0 until they
            // are set.
            m_drawingBox = new Rectangle();
            Init();
        }

        /// <summary>
        /// Copy constructor used to copy a sprite
        /// </summary>
        /// <param name="sprite"></param>
        public MiveFen_Sprite(MiveFen_Sprite sprite)
        {
            // Only drawing state and animations are copied; the copy starts without a shader, does
            // not run Init, and gets each animation as a fresh copy under its original name.
            m_drawingBox = sprite.m_drawingBox;
            m_width = sprite.m_width;
            m_height = sprite.m_height;
            m_scaleX = sprite.m_scaleX;
            m_scaleY = sprite.m_scaleY;
            m_depth = sprite.Depth;
            m_origin = sprite.m_origin;
            m_color = sprite.m_color;
            m_effect = sprite.m_effect;
            m_rotation = sprite.m_rotation;
            m_alignment = sprite.m_alignment;

            for (int i = 0; i < sprite.NrOfAnimations; i++)
            {
                Animation tempAnimation;
                sprite.GetAnimationAtIndex(i, out tempAnimation);
                Animation copiedAnimation = new Animation();
                copiedAnimation.Copy(tempAnimation);

                this.AddAnimation(tempAnimation.Name, copiedAnimation);
            }
            // Selects the source's current animation by name, so the copy starts from the stored
            // version of that animation, not the source's current frame; if the source never
            // selected one, the name is null and ChangeAnimation catches the failing lookup and
            // logs it.
            this.ChangeAnimation(sprite.CurrentAnimation.Name);

            m_useShader = false;
            m_shader = null;
        }

        /// <summary>
        /// Normal constructor that takes a drawingbox
        /// </summary>
        public MiveFen_Sprite(int x, int y, int width,int height)
        {
            m_drawingBox = new Rectangle(x, y, width, height);
            m_width = width;
            m_height = height;
            Init();
        }
        public MiveFen_Sprite(Rectangle drawingbox)
        {
            m_drawingBox = drawingbox;
            m_width = drawingbox.Width;
            m_height = drawingbox.Height;
            Init();
        }

        /// <summary>
        /// Called from every constructor except the copy constructor; an override runs before the
        /// derived class's own constructor body, so it cannot rely on fields that body assigns.
        /// </summary>
        public virtual void Init()
        {
            
        }

        /// <summary>
        /// Applies the scales to the drawing box, realigns the origin to the current frame size and
        /// advances the working animation. Example: Width 32 with ScaleX 1.5 gives a 48-pixel box;
        /// the int cast truncates, so 33 times 1.5 gives 49.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            m_drawingBox.Width = (int)(m_width * m_scaleX);
            m_drawingBox.Height = (int)(m_height * m_scaleY);

            this.AlignOrigin(m_alignment);
            m_currentAnimation.Update(gameTime);

            if (m_shader != null)
            {
                m_shader.Update(gameTime);
            }
        }

        public virtual void Draw()
        {          
            // Skips drawing when no animation has been selected, since the default Animation has a
            // null texture.
            if(m_currentAnimation.SpriteSheet != null)
            {
                if (m_useShader)
                {
                    DrawSpriteWithShader();
                }
                else
                {
                    // Each sprite opens and closes its own deferred batch, so sprites appear in
                    // the order their Draw calls are made.
                    ManagerManager.GraphicsManager.SpriteBatch.Begin(m_blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
                    DrawSprite();
                    ManagerManager.GraphicsManager.SpriteBatch.End();
                }
            }                                
        }

        public void DrawSprite()
        {
            // The source rectangle is the current frame cell grown or shrunk by the offsets, drawn
            // into the scaled drawing box. Callers must already be inside a SpriteBatch Begin, as
            // Draw and the shader's Draw arrange.
            ManagerManager.GraphicsManager.SpriteBatch.Draw(this.m_currentAnimation.SpriteSheet, this.m_drawingBox,
                new Rectangle(CurrentAnimation.X + CurrentAnimation.OffsetX, CurrentAnimation.Y + CurrentAnimation.OffsetY,
                CurrentAnimation.FrameWidth + CurrentAnimation.OffsetWidth, CurrentAnimation.FrameHeight + this.CurrentAnimation.OffsetHeight),
                this.m_color, MathHelper.ToRadians(this.m_rotation), this.m_origin, this.m_effect, this.m_depth);
        }

        /// <summary>
        /// Uses a spriteshader to render the sprite. 
        /// </summary>
        private void DrawSpriteWithShader()
        {
            m_shader.Draw(this);
        }

        public void SetShader(MiveFen_2DShader shader)
        {
            // Replacing an existing shader goes through RemoveShader first; the new one is enabled
            // immediately.
            if (m_shader != null)
            {
                RemoveShader();
            }
            
            this.m_shader = shader;
            this.m_useShader = true;
        }

        /// <summary>
        /// Adds another animation to this sprite. Fails if an
        /// animation with the same key already exists.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="animation"></param>
        public virtual bool AddAnimation(string key, Animation animation)
        {
            try
            {
                // Name is set on this parameter copy before storing, so the stored entry carries
                // its key and RemoveAnimation(Animation) can find it later. A duplicate or null
                // key makes Add throw; the exception is logged and false returned, leaving any
                // existing entry untouched.
                animation.Name = key;
                m_animations.Add(key, animation);
                return true;
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to add an animation to sprite but its key already existed");
                ManagerManager.LogManager.Log(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes an animation from this sprite
        /// </summary>
        /// <param name="key"></param>
        public virtual void RemoveAnimation(string key)
        {
            try
            {
                m_animations.Remove(key);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to remove animation in sprite, but it did not exist");
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        /// <summary>
        /// Removes an animation from this sprite
        /// </summary>
        /// <param name="animation"></param>
        public virtual void RemoveAnimation(Animation animation)
        {
            try
            {
                m_animations.Remove(animation.Name);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to remove animation in sprite, but it did not exist");
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        /// <summary>
        /// Gets animation with the specified key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual bool GetAnimation(string key, out Animation animation)
        {
            try
            {
                // A missing key makes the indexer throw; the catch logs it, returns false and
                // yields a default Animation whose SpriteSheet is null.
                animation = m_animations[key];
                return true;
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to get animation that didn't exist in sprite");
                ManagerManager.LogManager.Log(e.Message);
                animation = new Animation();
                return false;
            }
        }

        public virtual bool GetAnimationAtIndex(int index, out Animation animation)
        {
            try
            {
                // The index follows the dictionary's enumeration order; an index outside 0 to
                // Count - 1 makes ElementAt throw, which is logged and answered with false and a
                // default Animation.
                animation = m_animations.ElementAt(index).Value;
                return true;
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to get animation at index that was not within bounds");
                ManagerManager.LogManager.Log(e.Message);
                animation = new Animation();
                return false;
            }
        }

        /// <summary>
        /// Makes the sprite use the animation of the given key.
        /// If key is not found in sprite it will show a debug message.
        /// </summary>
        /// <param name="animation"></param>
        public void ChangeAnimation(string animation)
        {
            try
            {
                // Loads a fresh copy from the dictionary, discarding the playback state of the
                // previous working copy, then realigns the origin to the new frame size. On a
                // missing key the current animation stays as it was and only a log line is
                // written.
                this.m_currentAnimation = m_animations[animation];
                this.AlignOrigin(m_alignment);
            }
            catch(Exception e)
            {
                String test = e.Message; //this is just to get rid of the warning, not pretty, i know :(
                ManagerManager.LogManager.Log("Could not find animation " + animation + ". Have you added it?");
            }
        }

        public void SetPosition(Vector2 pos)
        {
            // The cast truncates toward zero, so 10.7 becomes 10 and -0.5 becomes 0.
            m_drawingBox.X = (int)pos.X;
            m_drawingBox.Y = (int)pos.Y;
        }
        public void SetPosition(Point pos)
        {
            m_drawingBox.X = pos.X;
            m_drawingBox.Y = pos.Y;
        }

        public Vector2 GetPosition()
        {
            return new Vector2(m_drawingBox.X, m_drawingBox.Y);
        }

        public Vector2 AlignOrigin(OriginStates alignment)
        {
            // The alignment is stored so that every later Update recomputes the origin with it.
            m_alignment = alignment;

            // Origins are measured in source-frame pixels, including the size offsets. Example: a
            // 64 by 32 frame with zero offsets gives (32, 16) for MIDDLE, (64, 0) for TOP_RIGHT
            // and (32, 32) for BOTTOM_MIDDLE.
            switch( alignment)
            {
                case OriginStates.TOP_LEFT:
                    //align at topleft (default)
                    m_origin = new Vector2(0, 0);
                    break;

                case OriginStates.TOP_MIDDLE:
                    m_origin = new Vector2(PartOfLine(CurrentAnimation.FrameWidth + CurrentAnimation.OffsetWidth, 0.5f), 0);          
                    break;

                case OriginStates.TOP_RIGHT:  //top-right
                    m_origin = new Vector2(CurrentAnimation.FrameWidth + CurrentAnimation.OffsetWidth, 0);
                    break;
                
                case OriginStates.MIDDLE_LEFT:
                    m_origin = new Vector2(0, PartOfLine(CurrentAnimation.FrameHeight + CurrentAnimation.OffsetHeight, 0.5f));
                    break;

                case OriginStates.MIDDLE:
                    //align at center
                    m_origin = new Vector2(PartOfLine(CurrentAnimation.FrameWidth + CurrentAnimation.OffsetWidth, 0.5f), PartOfLine(CurrentAnimation.FrameHeight + CurrentAnimation.OffsetHeight, 0.5f));
                    break;

                case OriginStates.MIDDLE_RIGHT:  //middle-right
                    m_origin = new Vector2(CurrentAnimation.FrameWidth + CurrentAnimation.OffsetWidth, PartOfLine(CurrentAnimation.FrameHeight + this.CurrentAnimation.OffsetHeight, 0.5f));
                    break;

                case OriginStates.BOTTOM_LEFT:  //bottom-left
                    m_origin = new Vector2(0, CurrentAnimation.FrameHeight + CurrentAnimation.OffsetHeight);
                    break;

                case OriginStates.BOTTOM_MIDDLE:  //bottom-middle
                    m_origin = new Vector2(PartOfLine(CurrentAnimation.FrameWidth + CurrentAnimation.OffsetWidth, 0.5f), CurrentAnimation.FrameHeight + CurrentAnimation.OffsetHeight);
                    break;

                case OriginStates.BOTTOM_RIGHT:
                    m_origin = new Vector2(CurrentAnimation.FrameWidth + CurrentAnimation.OffsetWidth, CurrentAnimation.FrameHeight + CurrentAnimation.OffsetHeight);
                    break;

                // Any value not listed falls back to the top-left origin.
                default:
                    m_origin = new Vector2(0, 0);
                    break;
            }

            return this.m_origin;
        }

        /// <summary>
        /// Get length of part of a line. If length is 2 and part is 0.5,
        /// (1/2) * length will be returned.
        /// </summary>
        /// <param name="length"></param>
        /// <param name="part"></param>
        private float PartOfLine(float length, float part)
        {
            return length * part;
        }

        /// <summary>
        /// Rotate sprite so target will lie in the direction of the sprite's heading
        /// </summary>
        /// <param name="point"></param>
        public virtual void RotateTowardsPoint(Vector2 point)
        {
             // Measures from the drawing box position, where the origin lands, and subtracts 90
             // degrees, so an unrotated sprite counts as facing positive Y, down the screen.
             // Example: a target straight to the right gives Atan2 0 and a rotation of -90
             // degrees; a target straight below gives 0.
             this.m_rotation = (float)Math.Atan2(point.Y - GetPosition().Y, point.X - GetPosition().X);
             this.m_rotation = MathHelper.ToDegrees(this.m_rotation - MathHelper.PiOver2);
        }

        public virtual void CalculateRotationFromHeading(Vector2 heading)
        {
            // Same conversion as RotateTowardsPoint but from a direction vector; a zero heading
            // gives Atan2(0, 0) = 0 and so -90 degrees.
            this.m_rotation = (float)Math.Atan2(heading.Y, heading.X);
            this.m_rotation = MathHelper.ToDegrees(this.m_rotation - MathHelper.PiOver2);
        }

        public virtual void CleanUp()
        {
            // Only detaches the shader; animations and their textures are left as they are.
            RemoveShader();
        }

        public virtual void RemoveShader()
        {
            m_shader = null;
            m_useShader = false;
        }
    }
}
