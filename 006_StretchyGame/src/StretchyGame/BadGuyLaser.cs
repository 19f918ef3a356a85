/*
 * Drives an enemy laser turret through one timed firing cycle, from aiming and firing to returning
 * to rest, and draws it. SetTarget starts the cycle by picking two random points inside the target
 * box, resetting the shared fireAnimation clock and playing the sound. Each Update advances that
 * clock, turns the turret, and eases the beam's opacity. It then casts the beam ray, clipped to
 * the area around the camera, and updates the hit sparkles. Draw reads the resulting angle, beam
 * ends and last hit point, so LoadContent and at least one Update must run before it.
 */
using System;
using Obbenix;
using Obbenix.Geometry;
using Obbenix.Graphics;
using Obbenix.Tweening;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Range = Obbenix.Tweening.Range;

namespace StretchyGame
{
    class BadGuyLaser
    {
        const float scaleTargetSize = 0.7f;

        /// <summary>
        /// All timings are in seconds of fireAnimation. The aim, fire, return, pulse and flash
        /// ranges are derived from one another, so moving one shifts the later ones.
        /// </summary>
        static readonly Range animDelay = Range.StartEnd(0, 0.05f);
        static readonly Range animAim = Range.StartEnd(animDelay, 0.35f);
        static readonly Range animFire = Range.StartEnd(0.25f, 1.5f);
        static readonly Range animReturn = Range.StartLength(animFire, 1.2f);
        /// <summary>
        /// The pulse begins 0.8 of the way into the fire range and ends with it, so it overlaps the
        /// end of firing.
        /// </summary>
        static readonly Range animPulse = Range.StartEnd(0.8f.MapTo(animFire), animFire.end);
        static readonly Range animFlash = Range.StartLength(animPulse.start, 0.04f);

        /// <summary>
        /// Per-sparkle rates are indexed by sparkle number, so both arrays need SparkleCount
        /// entries.
        /// </summary>
        static readonly float[] sparkleRotateRate = { -7f, 6.1f, -4.5f, 8f };
        static readonly float[] sparkleFadeRate = { 2.1f, 4.6f, 3.33f, 2.5f };
        const int SparkleCount = 4;

        private readonly BadGuy owner;

        /// <summary>
        /// The turret always sits on its owner, so this must not be read on the content-only
        /// instance that PreloadContent builds with a null owner.
        /// </summary>
        private Vector2 Position { get { return owner.Position; } }

        public BadGuyLaser(BadGuy owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Starts at the end of the pulse, so a new turret shows no pulse or flash until SetTarget
        /// resets the clock to zero.
        /// </summary>
        private float fireAnimation = animPulse.end;

        private Obbenix.Geometry.AABB target;

        private bool WantTarget
        {
            get { return fireAnimation.IsBetween(animAim.start, animFire.end); }
        }

        public Vector2 BeamStart { get; private set; }
        public Vector2 BeamEnd { get; private set; }
        public bool BeamVisible { get; private set; }
        public bool BeamHitTarget { get; private set; }
        public Vector2 LastPointOnTarget { get; private set; }
        public bool HasTarget { get; private set; }

        private Vector2 firstTargetPoint, secondTargetPoint;
        private float angle;
        private float lastAngle;

        /// <summary>
        /// Sweeps from the first random point to the second as the clock crosses the fire range,
        /// clamped so the point stays at either end outside it.
        /// </summary>
        private Vector2 TargetPoint
        {
            get
            {
                return Vector2.Lerp(firstTargetPoint, secondTargetPoint,
                    fireAnimation.MapFrom(animFire).Clamp());
            }
        }

        private float TargetAngle
        {
            get { return (TargetPoint - Position).Angle(); }
        }

        /// <summary>
        /// Picks the first point from the target box scaled by 0.8 and the second from the box
        /// scaled by 0.4. The turret's current angle becomes the start of the aim turn.
        /// </summary>
        public void SetTarget(Obbenix.Geometry.AABB target)
        {
            this.target = target;
            HasTarget = true;
            lastAngle = angle;

            var small = AABB.Scale(target, 0.8f);
            var smaller = AABB.Scale(target, 0.4f);
            firstTargetPoint =RandomExtensions.NextVector2(Game1.RNG, small.min, small.max);
            secondTargetPoint = RandomExtensions.NextVector2(Game1.RNG, smaller.min, smaller.max);
            float tang = TargetAngle;
            float dAngle = Math.Abs(tang - lastAngle);
            // Moves the start angle by a full turn when that brings it closer to the new angle, so
            // the turret turns the short way. For example, going from 3.0 to -3.0 differs by 6.0,
            // but 3.0 - 2π ≈ -3.28 is only 0.28 away, so -3.28 is used.
            if (Math.Abs(tang - (lastAngle - MathHelper.TwoPi)) < dAngle)
            {
                lastAngle -= MathHelper.TwoPi;
            }
            else if (Math.Abs(tang - (lastAngle + MathHelper.TwoPi)) < dAngle)
            {
                lastAngle += MathHelper.TwoPi;
            }
            fireAnimation = 0;

            laserSound.Play();
        }

        /// <summary>
        /// Only clears the flag. The clock keeps running, so the current cycle still plays out, but
        /// the beam no longer registers hits.
        /// </summary>
        public void ClearTarget()
        {
            HasTarget = false;
        }

        public void Update(Obbenix.Geometry.Camera camera, float seconds)
        {
            fireAnimation += seconds;

            // After the return starts, the turret eases from the target angle back to 0. Before
            // that, it eases from the saved start angle to the target angle over the aim range,
            // then tracks the moving target point once clamped.
            if (fireAnimation > animReturn.start)
            {
                angle = FloatEaseExtensions.SmoothStep(
                    fireAnimation.MapFrom(animReturn).Clamp()).MapTo(TargetAngle, 0);
                
            }
            else
            {
                angle = FloatEaseExtensions.SmoothStep(
                    fireAnimation.MapFrom(animAim).Clamp()).MapTo(lastAngle, TargetAngle);
            }

            if (!fireAnimation.IsBetween(animFire))
            {
                // Outside the fire range the opacity is capped at 0.6 before tweening, so the beam
                // fades from no brighter than that.
                beamAlpha.Value = Math.Min(beamAlpha.Value, 0.6f);
            }
            beamAlpha.Target = FloatEaseExtensions.EaseInQuad(fireAnimation.MapFrom(animFire).ClampOff());
            beamAlpha.Update(seconds);

            UpdateBeam(camera);

            UpdateSparkles(seconds);
        }

        private void UpdateBeam(Obbenix.Geometry.Camera camera)
        {
            // Clips the ray to a box around the camera, padded by 448 world units per axis, so the
            // beam reaches past the screen edges without being infinite.
            Vector2 beamSize = camera.NominalWorldSize +new Vector2(448);
            var cameraRect = AABB.CreateBySize(camera.WorldCenter, beamSize);

            Vector2 normal = VectorHelper.Cartes.NormalFromAngle(angle);
            Vector2 min, max, hit = Vector2.Zero;

            // The assignment inside the condition records visibility. The beam counts only when
            // the ray crosses the box and the clock is in the aim-to-fire window.
            if (BeamVisible = Intersect.RayAABB(
                cameraRect, Position, normal, out min, out max) && WantTarget)
            {
                // The target ray starts at the box entry point. On a hit, the beam is cut short at
                // the target and the hit point is kept for the pulse, heat and sparkles.
                if (BeamHitTarget = HasTarget && Intersect.RayAABB(
                    target, min, normal, out hit))
                {
                    max = LastPointOnTarget = hit; //If we hit the target, update the hit point.
                }
            }
            else
            {
                BeamHitTarget = false;
            }

            // Set even when the beam is hidden, from whatever the ray test returned, and
            // recomputed on every Update.
            BeamStart = min;
            BeamEnd = max;
        }

        private Texture2D tileHeatCircle, sparkle, pulse, beam,
            cannonBase, cannonBaseShade,
            cannonTurret, cannonTurretOutline, cannonTurretShade, cannonTurretShadeBack;
        private SoundEffect laserSound;

        public void LoadContent(ContentManager content)
        {
            tileHeatCircle = content.Load<Texture2D>(@"mipCircle");
            sparkle = content.Load<Texture2D>(@"sparkle");
            pulse = content.Load<Texture2D>(@"pulse");
            beam = content.Load<Texture2D>(@"laser");
            // The cannon textures are 64x64, which is why Draw rotates them about (32, 32).
            cannonBase = content.Load<Texture2D>(@"cannonBase"); //64x64
            cannonBaseShade = content.Load<Texture2D>(@"cannonBaseShade"); //64x64
            cannonTurret = content.Load<Texture2D>(@"cannonTurret"); //64x64
            cannonTurretOutline = content.Load<Texture2D>(@"cannonTurretOutline"); //64x64
            cannonTurretShade = content.Load<Texture2D>(@"cannonTurretShade"); //64x64
            cannonTurretShadeBack = content.Load<Texture2D>(@"cannonTurretShadeBack"); //64x64
            laserSound = content.Load<SoundEffect>(@"lasersound");
        }

        /// <summary>
        /// Builds a throwaway instance only to run LoadContent, so the ContentManager has the
        /// assets cached before a real turret needs them.
        /// </summary>
        public static void PreloadContent(ContentManager content) 
        {
            var laser = new BadGuyLaser(null);
            laser.LoadContent(content);
        }

        private float[] sparkleRotate = new float[SparkleCount];
        private float[] sparkleFade = new float[SparkleCount];
        private AutoTweeningValue beamAlpha = new AutoTweeningValue(0, -4.5f, float.PositiveInfinity);
        private AutoTweeningValue sparkleness = new AutoTweeningValue(0, float.NegativeInfinity, 1);

        private void UpdateSparkles(float deltaTime)
        {
            sparkleness.Target = BeamHitTarget ? 1 : 0;
            sparkleness.Update(deltaTime);
            for (int i = 0; i < SparkleCount; i++)
            {
                // Each sparkle spins at its own rate, with the angle kept wrapped to a single
                // turn.
                sparkleRotate[i] = MathHelper.WrapAngle(
                    sparkleRotate[i] + sparkleRotateRate[i] * deltaTime);
                sparkleFade[i] += sparkleFadeRate[i] * deltaTime;
                // The fade phase cycles within 0 to 1. For example, 0.95 + 2.1 × 0.033 ≈ 1.019
                // wraps to 0.019.
                if (sparkleFade[i] > 1)
                    sparkleFade[i] -= 1;
            }
        }

        private void DrawSparkle(
            Obbenix.Geometry.Camera camera, SpriteBatch sb, Texture2D sparkle,
            Vector2 position, float overallAlpha)
        {
            for (int i = 0; i < SparkleCount; i++)
            {
                // A triangle of each sparkle's phase, scaled by the shared sparkleness, sets both
                // its opacity (0.2 to 1) and its size (0.3 to 1).
                float alpha = sparkleFade[i].Triangle() * overallAlpha;
                WorldSprite.DrawWorld(sb, sparkle, camera, position,
                    ColorHelper.Alpha(Color.White, alpha.MapTo(0.2f, 1)),
                    sparkleRotate[i], Alignment.MiddleCenter, SpriteEffects.None, alpha.MapTo(0.3f, 1));
            }
        }

        private void DrawSparkles(
            Obbenix.Geometry.Camera camera, SpriteBatch sb, Texture2D sparkle)
        {
            bool drawHitPoint = BeamHitTarget;
            if (drawHitPoint)
            {
                // Opens its own batch, so it must run after Draw has ended its batch.
                sb.Begin(SpriteBlendMode.AlphaBlend);
                DrawSparkle(camera, sb, sparkle,
                    LastPointOnTarget, this.sparkleness.Value);
                sb.End();
            }
        }

        public void Draw(Obbenix.Geometry.Camera camera, SpriteBatch sb)
        {
            // Immediate sort mode makes the sampler-state changes below apply to the draws between
            // them. The beam wraps its texture along the line, and clamping is restored
            // afterwards.
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate,
                    SaveStateMode.None);
            Vector2 origin = new Vector2(32);
            // Layer order matters: base, unrotated base shade, turret outline, beam, pulse,
            // turret, turret shades, back shade, then the muzzle flash on top.
            WorldSprite.DrawWorld(sb, cannonBase, camera, Position, Alignment.MiddleCenter,
                angle, origin, Color.White);
            WorldSprite.DrawWorld(sb, cannonBaseShade, camera, Position, Alignment.MiddleCenter,
                0f, origin, Color.White);
            WorldSprite.DrawWorld(sb, cannonTurretOutline, camera, Position, Alignment.MiddleCenter,
                angle, origin, Color.White);
            if (beamAlpha.Value > 0.0001f)
            {
                sb.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                // Eased beam opacity sets both the width (10 to 25) and the tint alpha (0.1 to 1).
                WorldSprite.DrawWorldLine(sb, beam, camera, BeamStart, BeamEnd,
                    FloatEaseExtensions.EaseInQuad(beamAlpha.Value).MapTo(10, 25),
                    ColorHelper.Alpha(Color.White, FloatEaseExtensions.EaseOutQuad(beamAlpha.Value).MapTo(0.1f, 1f)));
                sb.GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            }

            if (fireAnimation.IsBetween(animPulse))
            {
                float fireAlpha = fireAnimation.MapFrom(animPulse);
                float alpha = FloatEaseExtensions.EaseOutQuad(fireAlpha).MapTo(0.2f, 1);
                float scale = FloatEaseExtensions.EaseOutQuad(fireAlpha).MapTo(1, 50);
                float sizeX = fireAlpha.MapTo(25, 100);
                // The pulse travels from the turret to the last hit point, stretching in length
                // from 25 to 100 and in thickness from 1 to 50.
                var pos = Vector2.Lerp(Position, LastPointOnTarget, fireAlpha);
                WorldSprite.DrawWorld(sb, pulse, camera, pos, Alignment.MiddleCenter,
                    angle, new Vector2(sizeX, scale), ColorHelper.Alpha(Color.White, alpha));
            }

            WorldSprite.DrawWorld(sb, cannonTurret, camera, Position, Alignment.MiddleCenter,
                angle, origin, Color.White);

            // Measures the turret angle from a quarter turn away. Its sign picks which half is lit
            // white and which is darkened, and an eased triangle of its size across a half circle
            // sets the strength.
            float shade = MathHelper.WrapAngle(angle - MathHelper.PiOver2);
            Color topShadeColor = shade < 0 ? Color.White : Color.Black;
            Color bottomShadeColor = shade > 0 ? Color.White : Color.Black;
            float shadeAlpha = FloatEaseExtensions.EaseOutQuad((Math.Abs(shade)).MapFrom(
                Obbenix.Tweening.Range.HalfCircle).Triangle());
            WorldSprite.DrawWorld(sb, cannonTurretShade, camera, Position,
                Alignment.MiddleCenter, angle, origin, ColorHelper.Alpha(topShadeColor, shadeAlpha));
            WorldSprite.DrawWorld(sb, cannonTurretShade, camera, Position,
                Alignment.MiddleCenter, SpriteEffects.FlipVertically, angle, origin, ColorHelper.Alpha(bottomShadeColor, shadeAlpha));
            //If we're looking to the right, we shade out the top half of the turret base.
            //If we're looking to the left, we shade out the bottom haf of the turret base.
            Color backShadeColor = angle > 0 ? Color.Black : Color.White;
            float backShadeAlpha = FloatEaseExtensions.EaseOutQuad((Math.Abs(angle)).MapFrom(
                Obbenix.Tweening.Range.HalfCircle).Triangle());
            WorldSprite.DrawWorld(sb, cannonTurretShadeBack, camera, Position,
                Alignment.MiddleCenter, angle, origin, ColorHelper.Alpha(backShadeColor, backShadeAlpha));

            if (fireAnimation.IsBetween(animFlash))
            {
                float flashAlpha = fireAnimation.MapFrom(animFlash).MapTo(0.5f, 0f);
                // The flash sits 32 / 1.8 ≈ 17.8 world units along the barrel and fades from 0.5
                // to 0 during its 0.04 seconds.
                WorldSprite.DrawWorld(sb, pulse, camera, Position +
                    VectorHelper.Cartes.NormalFromAngle(angle) * origin.X / 1.8f,
                    Alignment.MiddleCenter, angle, new Vector2(80), ColorHelper.Alpha(Color.White, flashAlpha));
            }
            sb.End();

            // Heat builds over the fire range and is drawn only while the progress lies within 0
            // to 1, reddening up to 0.65 opacity.
            float heatScale = fireAnimation.MapFrom(animFire);
            if (heatScale.IsBetween(0, 1))
            {
                TileHeatEffect.Draw(tileHeatCircle,
                    sb, camera, LastPointOnTarget, target, 3, 1, heatScale.EaseInQuad(),
                    ColorHelper.Alpha(Color.Red, heatScale.MapTo(0, 0.65f)));
            }
            DrawSparkles(camera, sb, sparkle);
        }

        /// <summary>
        /// Shifts the stored target box and both sweep points when the world is rebased.
        /// </summary>
        public void Rebase(Vector2 worldDelta)
        {
            target.min += worldDelta;
            target.max += worldDelta;
            firstTargetPoint += worldDelta;
            secondTargetPoint += worldDelta;
        }
    }
}
