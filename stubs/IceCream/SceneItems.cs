// Stand-in for IceCream's scene items: the base item, sprites, text, composite entities with their
// animations and key frames, post-process animations, particle effects and polygons. Only the
// members 011_Zenvozo calls. Items that the missing scene files would hold are blank placeholders
// (see IceScene); a placeholder draws only what the code gives it (a sprite's source rectangle,
// filled with a blank white material), and text and particles need art and fonts that are missing.
using System;
using System.Collections.Generic;
using System.Globalization;
using FarseerGames.FarseerPhysics.Collisions;
using IceCream.Components;
using IceCream.Drawing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IceCream.SceneItems
{
    public class SceneItem
    {
        public string Name { get; set; }
        public Vector2 Position { get; set; }
        public float PositionY
        {
            get { return Position.Y; }
            set { Position = new Vector2(Position.X, value); }
        }
        public Vector2 Scale { get; set; }
        public float Rotation { get; set; }
        public bool Visible { get; set; }
        public byte Opacity { get; set; }
        public bool FlipHorizontal { get; set; }
        public bool FlipVertical { get; set; }
        public bool IsTemplate { get; set; }
        public bool MarkForDelete { get; set; }
        public bool IsRegistered { get; internal set; }
        public IceScene SceneParent { get; set; }
        public List<IceComponent> Components { get; private set; }

        /// <summary>Drawing order: higher layers are drawn first, behind lower ones.</summary>
        internal int Layer;

        /// <summary>Made up by the stand-in for an item the missing scene files would hold.</summary>
        internal bool IsPlaceholder;

        public SceneItem()
        {
            Scale = Vector2.One;
            Visible = true;
            Opacity = 255;
            Components = new List<IceComponent>();
        }

        /// <summary>
        /// The first component of type T. A placeholder has none of its own, so it answers with a
        /// new component of the asked type (registered at once if the item already is).
        /// </summary>
        public T GetComponent<T>() where T : IceComponent, new()
        {
            foreach (IceComponent component in Components)
                if (component is T)
                    return (T)component;
            if (!IsPlaceholder)
                return null;
            T made = new T();
            made.Owner = this;
            Components.Add(made);
            if (IsRegistered)
                made.OnRegister();
            return made;
        }

        public virtual void Update(float elapsedTime)
        {
        }

        internal virtual void Draw(SpriteBatch spriteBatch, Vector2 offset)
        {
        }

        /// <summary>A copy of this item with copies of its components, unregistered.</summary>
        internal virtual SceneItem Copy()
        {
            SceneItem copy = (SceneItem)MemberwiseClone();
            copy.IsRegistered = false;
            copy.IsTemplate = false;
            copy.MarkForDelete = false;
            copy.SceneParent = null;
            copy.Components = new List<IceComponent>();
            foreach (IceComponent component in Components)
            {
                IceComponent made = (IceComponent)Activator.CreateInstance(component.GetType());
                component.CopyValuesTo(made);
                made.Owner = copy;
                copy.Components.Add(made);
            }
            return copy;
        }
    }

    public class Sprite : SceneItem
    {
        public string MaterialArea { get; set; }
        public Color Tint { get; set; }
        public object Tag { get; set; }
        public Rectangle? SourceRectangle { get; set; }

        public Sprite()
        {
            Tint = Color.White;
        }

        /// <summary>The material is missing, so the source rectangle is filled with blank white.</summary>
        internal override void Draw(SpriteBatch spriteBatch, Vector2 offset)
        {
            if (!Visible || SourceRectangle == null)
                return;
            Rectangle area = SourceRectangle.Value;
            SpriteEffects flip = (FlipHorizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.None)
                | (FlipVertical ? SpriteEffects.FlipVertically : SpriteEffects.None);
            spriteBatch.Draw(DrawingManager.Blank, offset + Position, null, Tint * (Opacity / 255f), Rotation,
                Vector2.Zero, new Vector2(area.Width, area.Height) * Scale, flip, 0);
        }
    }

    /// <summary>A line of text; its font comes from the missing scene files, so it draws nothing.</summary>
    public class TextItem : SceneItem
    {
        public string Text { get; set; }
        public bool Shadow { get; set; }
    }

    /// <summary>Named sub-items of a composite entity; a name not held gives a blank sprite.</summary>
    public class SceneItemBank : Dictionary<string, SceneItem>
    {
        public new SceneItem this[string name]
        {
            get
            {
                SceneItem item;
                if (!TryGetValue(name, out item))
                {
                    item = new Sprite { Name = name, IsPlaceholder = true };
                    Add(name, item);
                }
                return item;
            }
            set { base[name] = value; }
        }
    }

    /// <summary>
    /// An entity built of sub-items, animated by named animations. The current animation plays in
    /// loops; KeyFrameReached is raised as each key frame passes and EndOfAnimLoopReached at the end
    /// of each loop (see CompositeAnimation for when it stops).
    /// </summary>
    public class CompositeEntity : SceneItem
    {
        private int _currentAnimationID;
        private string _queuedAnimation;

        public List<CompositeAnimation> Animations { get; private set; }
        public SceneItemBank SceneItemBank { get; private set; }

        public event EventHandler EndOfAnimLoopReached;
        public event EventHandler KeyFrameReached;

        public CompositeEntity()
        {
            Animations = new List<CompositeAnimation> { new CompositeAnimation("") };
            SceneItemBank = new SceneItemBank();
        }

        /// <summary>Switches to the animation at that index (a blank one if the entity has none there).</summary>
        public int CurrentAnimationID
        {
            get { return _currentAnimationID; }
            set
            {
                while (Animations.Count <= value)
                    Animations.Add(new CompositeAnimation(""));
                if (value != _currentAnimationID)
                    StartAnimation(value);
            }
        }

        /// <summary>
        /// Plays the named animation from its start (a blank one if the entity has none of that name);
        /// the animation already playing goes on.
        /// </summary>
        public void PlayAnimation(string name)
        {
            int index = Animations.FindIndex(a => a.Name == name);
            if (index < 0)
            {
                Animations.Add(new CompositeAnimation(name));
                index = Animations.Count - 1;
            }
            if (index != _currentAnimationID || !Animations[index].IsPlaying)
                StartAnimation(index);
        }

        /// <summary>Plays the named animation once the current one ends its loop.</summary>
        public void EnqueueAnimation(string name)
        {
            if (Animations[_currentAnimationID].IsPlaying)
                _queuedAnimation = name;
            else
                PlayAnimation(name);
        }

        private void StartAnimation(int index)
        {
            if (index != _currentAnimationID)
                SceneManager.Changed();
            _queuedAnimation = null;
            _currentAnimationID = index;
            Animations[index].Reset();
            Animations[index].Play();
        }

        public override void Update(float elapsedTime)
        {
            CompositeAnimation animation = Animations[_currentAnimationID];
            bool loopEnded = animation.Advance(elapsedTime, keyFrame =>
            {
                if (KeyFrameReached != null)
                    KeyFrameReached(keyFrame, EventArgs.Empty);
            });
            if (!loopEnded)
                return;
            animation.EndLoop(this, () =>
            {
                if (EndOfAnimLoopReached != null)
                    EndOfAnimLoopReached(animation, EventArgs.Empty);
                return Animations[_currentAnimationID] == animation;
            });
            if (_queuedAnimation != null && Animations[_currentAnimationID] == animation)
                PlayAnimation(_queuedAnimation);
        }

        internal override void Draw(SpriteBatch spriteBatch, Vector2 offset)
        {
            if (!Visible)
                return;
            foreach (SceneItem item in SceneItemBank.Values)
                item.Draw(spriteBatch, offset + Position);
        }

        internal override SceneItem Copy()
        {
            CompositeEntity copy = (CompositeEntity)base.Copy();
            copy.EndOfAnimLoopReached = null;
            copy.KeyFrameReached = null;
            copy.Animations = Animations.ConvertAll(a => a.Copy());
            copy.SceneItemBank = new SceneItemBank();
            foreach (KeyValuePair<string, SceneItem> entry in SceneItemBank)
                copy.SceneItemBank.Add(entry.Key, entry.Value.Copy());
            copy.StartAnimation(_currentAnimationID);
            return copy;
        }
    }

    /// <summary>
    /// One animation of a composite entity. Its frames come from the missing scene files, so each
    /// loop lasts a fixed short time; the key frames and loop count (LoopMax) are what scene data
    /// would set. Without a loop count, it loops while its loop ends go unanswered, and a loop end
    /// the game answers by changing the scenes (registering or dropping an item, playing or stopping
    /// an animation, loading, unloading or activating a scene, showing or hiding the item itself) is
    /// its last: the scenes' fades and banners play once, a film leader's disc or an idle pose loops.
    /// </summary>
    public class CompositeAnimation
    {
        internal const float LoopLength = 0.25f;

        public string Name { get; private set; }

        /// <summary>Loops played before the animation stops by itself; 0 loops until stopped.</summary>
        internal int LoopMax;
        internal List<CompositeKeyFrame> KeyFrames = new List<CompositeKeyFrame>();
        internal bool IsPlaying = true;
        private float _time;
        private int _loops;
        private int _version;

        internal CompositeAnimation(string name)
        {
            Name = name;
        }

        public void Play()
        {
            if (!IsPlaying)
                Changed();
            IsPlaying = true;
        }

        public void Stop()
        {
            if (IsPlaying)
                Changed();
            IsPlaying = false;
        }

        public void Reset()
        {
            if (_time != 0 || _loops != 0)
                Changed();
            _time = 0;
            _loops = 0;
        }

        private void Changed()
        {
            _version++;
            SceneManager.Changed();
        }

        /// <summary>
        /// Raises the loop's end (raise returns whether this is still the item's animation); an
        /// answer that changed the scenes or the item's visibility, not this animation, makes this
        /// loop the last.
        /// </summary>
        internal void EndLoop(SceneItem item, Func<bool> raise)
        {
            int changes = SceneManager.Changes;
            int version = _version;
            bool visible = item.Visible;
            bool current = raise();
            if (current && version == _version && (changes != SceneManager.Changes || visible != item.Visible))
                IsPlaying = false;
        }

        /// <summary>Moves the animation on, passing each key frame reached; true when a loop ended.</summary>
        internal bool Advance(float elapsedTime, Action<CompositeKeyFrame> keyFrameReached)
        {
            if (!IsPlaying)
                return false;
            float before = _time;
            _time += elapsedTime;
            foreach (CompositeKeyFrame keyFrame in KeyFrames.ToArray())
                if (keyFrame.Time >= before && keyFrame.Time < _time)
                    keyFrameReached(keyFrame);
            if (_time < LoopLength)
                return false;
            _time = 0;
            _loops++;
            if (LoopMax > 0 && _loops >= LoopMax)
                IsPlaying = false;
            return true;
        }

        internal CompositeAnimation Copy()
        {
            CompositeAnimation copy = new CompositeAnimation(Name) { LoopMax = LoopMax };
            foreach (CompositeKeyFrame keyFrame in KeyFrames)
                copy.KeyFrames.Add(new CompositeKeyFrame(keyFrame.Name, keyFrame.Time, keyFrame.Duration) { Parent = copy });
            return copy;
        }
    }

    public class CompositeKeyFrame
    {
        public string Name { get; private set; }
        public CompositeAnimation Parent { get; internal set; }
        /// <summary>How many frames the key frame lasts.</summary>
        public int Duration { get; private set; }
        internal float Time;

        internal CompositeKeyFrame(string name, float time, int duration)
        {
            Name = name;
            Time = time;
            Duration = duration;
        }
    }

    /// <summary>A full-screen effect over the scene, drawn through its IceEffect while visible.</summary>
    public class PostProcessAnimation : SceneItem
    {
        private CompositeAnimation _animation = new CompositeAnimation("");

        public IceEffect IceEffect { get; set; }

        public event EventHandler EndOfAnimLoopReached;

        public void Play()
        {
            _animation.Play();
        }

        public void Stop()
        {
            _animation.Stop();
        }

        public override void Update(float elapsedTime)
        {
            if (_animation.Advance(elapsedTime, keyFrame => { }))
                _animation.EndLoop(this, () =>
                {
                    if (EndOfAnimLoopReached != null)
                        EndOfAnimLoopReached(this, EventArgs.Empty);
                    return true;
                });
        }

        internal void DrawEffect(SpriteBatch spriteBatch)
        {
            if (Visible && IceEffect != null)
            {
                IceEffect.Load();
                IceEffect.Draw(spriteBatch);
            }
        }

        internal override SceneItem Copy()
        {
            PostProcessAnimation copy = (PostProcessAnimation)base.Copy();
            copy.EndOfAnimLoopReached = null;
            copy._animation = _animation.Copy();
            return copy;
        }
    }

    /// <summary>
    /// A particle effect: it keeps the emitter values the code sets. Its particles need art from the
    /// missing scene files, so it emits and draws nothing.
    /// </summary>
    public class ParticleEffect : SceneItem
    {
        public Emitter Emitter { get; private set; }

        public ParticleEffect()
        {
            Emitter = new Emitter();
        }

        public void Play()
        {
        }

        internal override SceneItem Copy()
        {
            ParticleEffect copy = (ParticleEffect)base.Copy();
            copy.Emitter = new Emitter();
            return copy;
        }
    }

    public class Emitter
    {
        public ParticleCurve GlobalOpacityModifier { get; private set; }
        public PlaceholderList<ParticleType> ParticleTypes { get; private set; }

        public Emitter()
        {
            GlobalOpacityModifier = new ParticleCurve();
            ParticleTypes = new PlaceholderList<ParticleType>(() => new ParticleType());
        }
    }

    public class ParticleType
    {
        public ParticleCurve Quantity { get; private set; }

        public ParticleType()
        {
            Quantity = new ParticleCurve();
        }
    }

    /// <summary>A value over the effect's life, as (time, value) points.</summary>
    public class ParticleCurve
    {
        public PlaceholderList<Vector2> Values { get; private set; }

        public ParticleCurve()
        {
            Values = new PlaceholderList<Vector2>(() => Vector2.Zero);
        }
    }

    /// <summary>A list that the missing scene files would have filled: an index past its end gives blank entries.</summary>
    public class PlaceholderList<T> : List<T>
    {
        private readonly Func<T> _blank;

        internal PlaceholderList(Func<T> blank)
        {
            _blank = blank;
        }

        public new T this[int index]
        {
            get
            {
                Fill(index);
                return base[index];
            }
            set
            {
                Fill(index);
                base[index] = value;
            }
        }

        private void Fill(int index)
        {
            while (Count <= index)
                Add(_blank());
        }
    }

    /// <summary>A collision outline, as Farseer vertices.</summary>
    public class Polygon
    {
        public Vertices Vertices { get; private set; }

        private Polygon()
        {
            Vertices = new Vertices();
        }

        /// <summary>Reads "x y;x y;..." points, each moved by offset.</summary>
        public static Polygon FromString(string data, Vector2 offset)
        {
            Polygon polygon = new Polygon();
            foreach (string point in (data ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] xy = point.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                polygon.Vertices.Add(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture),
                    float.Parse(xy[1], CultureInfo.InvariantCulture)) + offset);
            }
            return polygon;
        }

        public static Polygon FromString(string data)
        {
            return FromString(data, Vector2.Zero);
        }

        public static Polygon FromRectangle(Rectangle rectangle)
        {
            return FromString(string.Format(CultureInfo.InvariantCulture, "{0} {1};{2} {1};{2} {3};{0} {3}",
                rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom));
        }
    }
}
