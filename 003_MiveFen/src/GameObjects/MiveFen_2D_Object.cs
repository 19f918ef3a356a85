/*
 * Base for scene nodes drawn as a single sprite. Each Update advances the sprite, and Draw2D draws
 * it before handing on to the base Draw2D. Drawing copies the position, scale, rotation and depth
 * from the global matrix onto the sprite, but only when ShouldDraw is set and the current 2D
 * camera reports the object in view. Hit testing builds a box in object space from the sprite size
 * and alignment and maps it to world space; removal cleans up the sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiveFen.Graphics;

namespace MiveFen.GameObjects
{
    public class MiveFen_2D_Object : MiveFen_Node
    {
        private bool m_shouldDraw = true;

        private MiveFen_Sprite m_sprite;

        public MiveFen_Sprite Sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public virtual bool ShouldDraw
        {
            get { return m_shouldDraw; }
            set { m_shouldDraw = value; }
        }

        /// <summary>
        /// Creates a sprite of the given size with one animation, loaded from the named asset in
        /// the given content, stored under "BASE" and made current.
        /// </summary>
        public MiveFen_2D_Object(string content, string assetName, int width, int height)
        {
            Sprite = new MiveFen_Sprite(0, 0, width, height);
            var anim = new Animation();
            anim.SetupAnimation(content, assetName);
            Sprite.AddAnimation("BASE", anim);
            Sprite.ChangeAnimation("BASE");
        }

        public MiveFen_2D_Object() : base()
        { }

        public override void Init()
        {
            Type = "MiveFen_2D_Object";
        }

        public override void Update(GameTime gameTime)
        {
            if (Sprite != null)
                Sprite.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw2D()
        {
            DrawSprite();
            base.Draw2D();
        }

        public virtual void DrawSprite()
        {
            //only draw if you're in the camera view and you have a sprite
            if (m_shouldDraw && Sprite != null && ManagerManager.CameraManager.Current2DCamera.IsObjectWithinViewSpace(this)) 
            {
                Vector3 pos, scale;
                Quaternion rot;

                GlobalMatrix.Decompose(out scale, out rot, out pos);

                Sprite.ScaleX = scale.X;
                Sprite.ScaleY = scale.Y;
                Sprite.SetPosition(new Vector2(pos.X, pos.Y));
                Sprite.Rotation = Rotation2D;
                Sprite.Depth = Depth2D;

                Sprite.Draw();
            }
        }

        /// <summary>
        /// Adds itself to the graphics manager's draw list before the base class collects further
        /// nodes.
        /// </summary>
        public override void CollectDrawableNodes()
        {
            ManagerManager.GraphicsManager.AddToAndSortDrawList(this);
            base.CollectDrawableNodes();
        }

        /// <summary>
        /// Z is ignored, and the point is truncated to whole pixels before the rectangle test.
        /// </summary>
        public override bool Contains(Vector3 point)
        {
            Rectangle rect = GetHitBox();
            Point _point = new Point((int)point.X, (int)point.Y);
            return rect.Contains(_point);
        }

        public virtual Rectangle GetHitBox()
        {
            // The box starts with its top-left corner at the origin, which is the TOP_LEFT case.
            // Every other alignment shifts it so the origin sits at that anchor; e.g. 40x20 with
            // MIDDLE becomes (-20,-10,40,20).
            var rect = new Rectangle(0, 0, Sprite.Width, Sprite.Height);

            switch (Sprite.Alignment)
            {
                case OriginStates.MIDDLE:
                    rect.Offset(new Point(-rect.Width / 2, -rect.Height / 2));
                    break;
                case OriginStates.MIDDLE_LEFT:
                    rect.Offset(new Point(0, -rect.Height / 2));
                    break;
                case OriginStates.MIDDLE_RIGHT:
                    rect.Offset(new Point(-rect.Width, -rect.Height / 2));
                    break;
                case OriginStates.TOP_MIDDLE:
                    rect.Offset(new Point(-rect.Width / 2, 0));
                    break;
                case OriginStates.TOP_RIGHT:
                    rect.Offset(new Point(-rect.Width, 0));
                    break;
                case OriginStates.BOTTOM_LEFT:
                    rect.Offset(new Point(0, -rect.Height));
                    break;
                case OriginStates.BOTTOM_MIDDLE:
                    rect.Offset(new Point(-rect.Width / 2, -rect.Height));
                    break;
                case OriginStates.BOTTOM_RIGHT:
                    rect.Offset(new Point(-rect.Width, -rect.Height));
                    break;
            }

            //transform all the points to the global matrix so that the hit box will be accurate no matter what happens in the scene
            //Above method must happen before this point since it happen in object space and would need inverse matrix operations
            Vector2 tl = new Vector2(rect.Left, rect.Top);
            Vector2 tr = new Vector2(rect.Right, rect.Top);
            Vector2 bl = new Vector2(rect.Left, rect.Bottom);
            Vector2 br = new Vector2(rect.Right, rect.Bottom);

            // Each corner goes through the full global matrix, so translation, rotation and scale
            // all apply. With only a translation of (100,50), the MIDDLE example above becomes
            // (80,40,40,20).
            tl = Vector2.Transform(tl, GlobalMatrix);
            tr = Vector2.Transform(tr, GlobalMatrix);
            bl = Vector2.Transform(bl, GlobalMatrix);
            br = Vector2.Transform(br, GlobalMatrix);
            
            //create a rectangle of the new location corners
            Vector2 min = Vector2.Min(Vector2.Min(tl, tr), Vector2.Min(bl, br));
            // The min and max of all four corners give an axis-aligned box, so a rotated sprite
            // gets a box that encloses it and can be larger than the sprite itself.
            Vector2 max = Vector2.Max(Vector2.Max(tl, tr), Vector2.Max(bl, br));
            return new Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
        }

        public override void AfterRemove()
        {
            if (Sprite != null)
                Sprite.CleanUp();

            base.AfterRemove();
        }

        /// <summary>
        /// Converts to a Vector3 with Z 0, so the virtual Contains overload, or any override of it,
        /// does the test.
        /// </summary>
        public bool Contains(Point point)
        {
            return Contains(new Vector3(point.X, point.Y, 0.0f));
        }
    }
}
