/*
 * Maps points and deltas between three spaces: world units, a projection space spanning -1..1 with
 * Y up, and client pixels with Y down. It also builds matching orthographic matrices. Every setter
 * and SetViewport calls Recalculate, which derives the scale, the per-axis scale vectors, the
 * visible world bounds and both matrices, so cached values never lag a change. The conversions use
 * only those cached fields: worldTarget appears at projectionTarget, whose pixel position is
 * clientTarget.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Obbenix.Geometry
{
    public class Camera
    {
        private CoordinateSystem worldCoordinateSystem = CoordinateSystem.Cartes;
        private Vector2 worldTarget;
        private Vector2 projectionTarget;
        private Vector2 nominalWorldSize = Vector2.One;
        /// <summary>
        /// When false, Recalculate ignores nominalWorldSize and one world unit spans zoom pixels.
        /// </summary>
        private bool useNominalWorldSize = false;
        private float zoom = 1;
        private int viewportWidth;
        private int viewportHeight;
        private Vector2 viewportSize;

        /// <summary>
        /// Pixel position of projectionTarget; the default projection target (0,0) lands at the
        /// viewport centre.
        /// </summary>
        private Vector2 clientTarget;
        private float scale = 1;
        public Matrix WorldProject { get; private set; }
        public Matrix ClientProject { get; private set; }
        private Vector2 halfWorldSize;
        private Vector2 worldToClientScale;
        private Vector2 worldToProjectionScale;

        public Camera()
        {
            worldTarget = Vector2.Zero;
            // A 1x1 viewport keeps the divisions by viewport size in Recalculate finite until a
            // real viewport is set.
            viewportWidth = 1;
            viewportHeight = 1;
            viewportSize = Vector2.One;
            Recalculate();
        }
        public Camera(Viewport viewport)
        {
            worldTarget = Vector2.Zero;
            SetViewport(viewport);
        }

        public CoordinateSystem WorldCoordinateSystem
        {
            get { return worldCoordinateSystem; }
            set
            {
                worldCoordinateSystem = value;
                Recalculate();
            }
        }
        public Vector2 WorldTarget
        {
            get { return worldTarget; }
            set
            {
                worldTarget = value;
                Recalculate();
            }
        }
        public Vector2 ProjectionTarget
        {
            get { return projectionTarget; }
            set
            {
                projectionTarget = value;
                Recalculate();
            }
        }
        public Vector2 NominalWorldSize
        {
            get { return nominalWorldSize; }
            set
            {
                nominalWorldSize = value;
                Recalculate();
            }
        }
        public bool UseNominalWorldSize
        {
            get { return useNominalWorldSize; }
            set
            {
                useNominalWorldSize = value;
                Recalculate();
            }
        }
        public float Zoom
        {
            get { return zoom; }
            set
            {
                zoom = value;
                Recalculate();
            }
        }
        public void SetViewport(Viewport viewport)
        {
            viewportWidth = viewport.Width;
            viewportHeight = viewport.Height;
            viewportSize = new Vector2(viewport.Width, viewport.Height);
            Recalculate();
        }

        public Vector2 ViewportSize { get { return viewportSize; } }
        public int ViewportWidth { get { return viewportWidth; } }
        public int ViewportHeight { get { return viewportHeight; } }
        public Vector2 ClientTarget { get { return clientTarget; } }
        public float Scale { get { return scale; } }

        /// <summary>
        /// The size (width and height) of the visible area at the target point, in world units. 
        /// </summary>
        public Vector2 WorldSize { get { return halfWorldSize * 2; } }

        /// <summary>
        /// The half of the width and height of the visible area at the target point, in world units. 
        /// </summary>
        public Vector2 HalfWorldSize { get { return halfWorldSize; } }

        /// <summary>
        /// The world-space bounds of the viewport.
        /// </summary>
        public AABB WorldBounds { get; private set; }

        private void Recalculate()
        {
            // With a nominal size, the smaller axis ratio is taken so the whole nominal area fits.
            // An 800x600 viewport and a 10x10 nominal size give ratios 80 and 60, so scale is 60
            // at zoom 1 and the half size is (6.67, 5).
            float fitScale = 1;
            if (useNominalWorldSize)
            {
                Vector2 fitScales = viewportSize / nominalWorldSize;
                fitScale = Math.Min(fitScales.X, fitScales.Y);
            }

            scale = fitScale * zoom;
            halfWorldSize = viewportSize / scale / 2;

            // The scale vectors are built before the bounds, because ProjectionToWorld below
            // divides by worldToProjectionScale.
            clientTarget = ProjectionToClient(projectionTarget);
            // The CoordinateSystem value acts as a sign. Cartes (1) negates Y so world up is
            // screen up, while Client (-1) keeps world Y pointing down like pixels.
            worldToClientScale = new Vector2(1, -(int)worldCoordinateSystem) * scale;
            // Projection spans 2 units across the viewport, so each pixel is 2/size projection
            // units. The Y sign is opposite to the client case because projection Y points up.
            worldToProjectionScale = new Vector2(
                scale * (2f / viewportSize.X), 
                scale * (2f / viewportSize.Y) * (int)worldCoordinateSystem);

            Vector2 min = ProjectionToWorld(-Vector2.One);
            Vector2 max = ProjectionToWorld(Vector2.One);
            WorldBounds = AABB.Create(min, max);

            // In the Client system the projection's -1 maps to the larger world Y, so the bottom
            // argument exceeds the top and world Y runs downward on screen.
            WorldProject = Matrix.CreateOrthographicOffCenter(min.X, max.X, min.Y, max.Y, -1, 1);
            // Top is 0 and bottom is the height, so this matrix takes pixel coordinates with Y
            // down directly to clip space.
            ClientProject = Matrix.CreateOrthographicOffCenter(0, viewportSize.X, viewportSize.Y, 0, -1, 1);
        }

        public Vector2 WorldCenter
        {
            get { return ProjectionToWorld(Vector2.Zero); }
        }

        public Vector2 ClientToWorld(Vector2 v)
        {
            // Example with Cartes, 800x600, scale 60 and worldTarget zero: pixel (400,240) minus
            // centre (400,300) is (0,-60), and dividing by (60,-60) gives world (0,1).
            v -= clientTarget;
            v /= worldToClientScale;
            v += worldTarget;
            return v;
        }
        public Vector2 WorldToClient(Vector2 v)
        {
            v -= worldTarget;
            v *= worldToClientScale;
            v += clientTarget;
            return v;
        }
        public Vector2 ProjectionToWorld(Vector2 v)
        {
            v -= projectionTarget;
            v /= worldToProjectionScale;
            v += worldTarget;
            return v;
        }
        public Vector2 WorldToProjection(Vector2 v)
        {
            v -= worldTarget;
            v *= worldToProjectionScale;
            v += projectionTarget;
            return v;
        }
        public Vector2 ClientToProjection(Vector2 v)
        {
            // Example with 800x600: pixel (800,0) becomes (1,0), then (2,0), then (1,0), and
            // finally (1,1) after flipping Y, which is the top-right corner.
            v /= viewportSize;
            v *= 2;
            v -= Vector2.One;
            v.Y = -v.Y;
            return v;
        }
        public Vector2 ProjectionToClient(Vector2 v)
        {
            v.Y = -v.Y;
            v += Vector2.One;
            v /= 2;
            v *= viewportSize;
            return v;
        }
        /// <summary>
        /// Delta conversions apply only the scale, without the target offsets, so they suit sizes,
        /// directions and mouse movement.
        /// </summary>
        public Vector2 ClientToWorldDelta(Vector2 v)
        {
            v /= worldToClientScale;
            return v;
        }
        public Vector2 WorldToClientDelta(Vector2 v)
        {
            v *= worldToClientScale;
            return v;
        }
        public Vector2 ProjectionToWorldDelta(Vector2 v)
        {
            v /= worldToProjectionScale;
            return v;
        }
        public Vector2 WorldToProjectionDelta(Vector2 v)
        {
            v *= worldToProjectionScale;
            return v;
        }
        public Vector2 ClientToProjectionDelta(Vector2 v)
        {
            // Same scaling as ClientToProjection without the shift by one: a full-width pixel drag
            // becomes 2, and Y is negated.
            v.X = v.X / (viewportSize.X / 2);
            v.Y = v.Y / -(viewportSize.Y / 2);
            return v;
        }

        public Vector2 ProjectionToClientDelta(Vector2 v)
        {
            v.X = v.X * (viewportSize.X / 2);
            v.Y = v.Y * -(viewportSize.Y / 2);
            return v;
        }
    }

    /// <summary>
    /// Recalculate casts these values to int and uses them as signs, so the numbers 1 and -1
    /// matter.
    /// </summary>
    public enum CoordinateSystem
    {
        Undefined = 0,
        Cartes = 1,
        Client = -1
    };

    public enum Alignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }
}
