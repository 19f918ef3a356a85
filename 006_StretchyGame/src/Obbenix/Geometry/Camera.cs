/*
 * Maps points and offsets between three 2D spaces: world coordinates, client pixels, and
 * projection space, which runs from -1 to 1 on each axis. Every setter and SetViewport call
 * Recalculate, which derives the scale, the visible world size, the world bounds and both
 * orthographic matrices from the current fields. Those derived values are out of date only while
 * fields are written directly. worldTarget is the world point shown at projectionTarget, and each
 * conversion method shifts by these anchors and scales by the factors that Recalculate stores.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Obbenix.Geometry
{
	public class Camera
	{
		Vector2 worldTarget;
		Vector2 projectionTarget;

		CoordinateSystem worldCoordinateSystem = CoordinateSystem.Cartes;
		bool useNominalWorldSize = false;

		int viewportWidth;
		int viewportHeight;
		Vector2 viewportSize;

		Vector2 clientTarget;

		Vector2 nominalWorldSize = Vector2.One;
		Vector2 halfWorldSize;

		float zoom = 1;
		float scale = 1;

		Vector2 worldToClientScale;
		Vector2 worldToProjectionScale;

		public Camera()
		{
			worldTarget = Vector2.Zero;
			// A 1x1 viewport keeps the divisions by viewportSize in Recalculate finite until a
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

		public static Camera CreateClientCamera(Viewport viewport)
		{
			var cam = new Camera();
			// These fields are written directly, which skips Recalculate; SetViewport then runs it
			// once with all values in place. Projection (-1, 1) converts to client pixel (0, 0),
			// so worldTarget lands at the top-left corner.
			cam.worldCoordinateSystem = CoordinateSystem.Client;
			cam.worldTarget = Vector2.Zero;
			cam.projectionTarget = new Vector2(-1, 1);
			cam.SetViewport(viewport);
			return cam;
		}

		public CoordinateSystem WorldCoordinateSystem
		{
			get { return this.worldCoordinateSystem; }
			set
			{
				this.worldCoordinateSystem = value;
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
			this.viewportWidth = viewport.Width;
			this.viewportHeight = viewport.Height;
			viewportSize = new Vector2(viewport.Width, viewport.Height);
			Recalculate();
		}

		public Vector2 ViewportSize
		{
			get { return this.viewportSize; }
		}

		public int ViewportWidth
		{
			get { return viewportWidth; }
		}
		public int ViewportHeight
		{
			get { return viewportHeight; }
		}

		public Vector2 ClientTarget
		{
			get { return clientTarget; }
		}

		public float Scale
		{
			get { return scale; }
		}

		public Matrix WorldProject { get; private set; }
		public Matrix ClientProject { get; private set; }

		public Vector2 WorldSize
		{
			get { return halfWorldSize * 2; }
		}

		public Vector2 HalfWorldSize
		{
			get { return halfWorldSize; }
		}

		public AABB WorldBounds { get; private set; }

		void Recalculate()
		{
			float nominalScale = 1;

			if (useNominalWorldSize)
			{
				// The smaller ratio fits the whole nominal world inside the viewport: an 800x600
				// viewport with nominal size 10x10 gives ratios 80 and 60, so the scale is 60 at
				// zoom 1 and halfWorldSize is (6.67, 5).
				var nominalScaleVec = viewportSize / nominalWorldSize;

				nominalScale = Math.Min(nominalScaleVec.X, nominalScaleVec.Y);
			}

			scale = nominalScale * zoom;
			halfWorldSize = viewportSize / scale / 2;

			clientTarget = ProjectionToClient(projectionTarget);

			// The coordinate system's integer value multiplies the Y factor of both scales, so it
			// decides the vertical direction and sign of world Y relative to client and projection
			// space.
			worldToClientScale = new Vector2(1.0f, -(int)worldCoordinateSystem) * scale;
			worldToProjectionScale = new Vector2(scale * (2.0f / viewportSize.X), scale * (2.0f / viewportSize.Y) * (int)worldCoordinateSystem);

			// The projection corners (-1,-1) and (1,1) give the visible world extent; when the Y
			// factor is negative, worldMin.Y is greater than worldMax.Y and the orthographic
			// matrix flips Y to match.
			Vector2 worldMin = ProjectionToWorld(-Vector2.One);
			Vector2 worldMax = ProjectionToWorld(Vector2.One);

			WorldBounds = AABB.Create(worldMin, worldMax);

			WorldProject = Matrix.CreateOrthographicOffCenter(worldMin.X, worldMax.X,
			                                                  worldMin.Y, worldMax.Y, -1, 1);

			// Maps pixels directly, with top 0 and bottom at the viewport height, so client Y
			// grows downward.
			ClientProject = Matrix.CreateOrthographicOffCenter(0, viewportSize.X,
			                                                   viewportSize.Y, 0, -1, 1);
		}

		public Vector2 WorldCenter
		{
			get { return ProjectionToWorld(Vector2.Zero); }
		}

		public Vector2 ClientToWorld(Vector2 v)
		{
			// Inverse of WorldToClient: it removes the client anchor, undoes the scale, then adds
			// back the world anchor.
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
			// For 800x600, pixel (400,300) becomes (0.5,0.5), then (1,1), then (0,0); Y is negated
			// because projection Y grows upward while client Y grows downward.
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
		/// The delta versions convert directions and sizes, so they apply only the scale and ignore
		/// both anchors.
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
			// Same as ClientToProjection without the -1 offset: 400 pixels across an 800-wide
			// viewport is a projection delta of 1.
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
}
