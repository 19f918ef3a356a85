using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace Rebound
{
    /// <summary>
    /// A Ragdoll-type class. This small ragdoll is for the player.
    /// Modified from original FarseerPhysics prototype ragdoll to better come
    /// to rest upon collisions etc and give a less ragdollish movement
    /// </summary>
    public sealed class Ragdoll
    {

        int KICK_CNT = 60;
        int KICK_DURATION = 20;
        int PUNCH_CNT = 30;
        int PUNCH_DURATION = 10;
        int JUMP_CNT = 60;
        int JUMP_DURATION = 10;
        int INVERSE_CNT = 60;
        int INVERSE_DURATION = 10;
        int MOVE_CNT = 60;

        const int offset = 3; //gap between body parts on creation

        // body part bodys, geoms, and brushes used for drawing
        private Body _headBody;
        private Geom _headGeom;
        private EllipseBrush _headBrush;

        private Body _bodyBody;
        private Geom _bodyGeom;
        private EllipseBrush _bodyBrush;

        private Body _leftUpperArmBody;
        private Geom _leftUpperArmGeom;
        private EllipseBrush _leftUpperArmBrush;

        private Body _leftArmBody;
        private Geom _leftArmGeom;
        private EllipseBrush _leftArmBrush;

        private Body _rightUpperArmBody;
        private Geom _rightUpperArmGeom;
        private EllipseBrush _rightUpperArmBrush;

        private Body _rightArmBody;
        private Geom _rightArmGeom;
        private EllipseBrush _rightArmBrush;

        private Body _leftThighBody;
        private Geom _leftThighGeom;
        private EllipseBrush _leftThighBrush;

        private Body _rightThighBody;
        private Geom _rightThighGeom;
        private EllipseBrush _rightThighBrush;

        private Body _rightCalfBody;
        private Geom _rightCalfGeom;
        private EllipseBrush _rightCalfBrush;

        private Body _leftCalfBody;
        private Geom _leftCalfGeom;
        private EllipseBrush _leftCalfBrush;

        // joints connecting body parts
        private PinJoint _neckJoint;
        private PinJoint _leftShoulderJoint;
        private PinJoint _rightShoulderJoint;
        private PinJoint _leftElbowJoint;
        private PinJoint _rightElbowJoint;
        private PinJoint _leftHipJoint;
        private PinJoint _rightHipJoint;
        private PinJoint _leftKneeJoint;
        private PinJoint _rightKneeJoint;
        private AngleLimitJoint _leftElbowLimit;
        private AngleLimitJoint _rightElbowLimit;
        private AngleLimitJoint _leftHipLimit;
        private AngleLimitJoint _rightHipLimit;
        private AngleLimitJoint _leftKneeLimit;
        private AngleLimitJoint _rightKneeLimit;

        private Vector2 _position; //original position

        private bool legsColliding; //keep track of leg collision events
        private int kicking; //keep track of kicking event
        private bool armsColliding; //keep track of arm collision events
        private int punching; //keep track of punching event
        private int jumping; //keep track of jumping event
        private int inversing; //keep track of inverse event
        private int _moveLeftCnt; //keep track of move left events
        private int _moveRightCnt; //keep track of move right events
        private bool standingUp; //keep track of move up events
        private bool crouching; //keep track of crouching events
        private float[] rotationFilter; //keep rotations consistent despite jumping from +/-180 degrees
        private SoundManager soundManager;

        public float maxLVX, maxLVY; //keep track of max linear velocity (used to determine whether or not to
        //play sound and how loud to play it on collission events)
        public bool splash; //whether or not to splash color
        private int player; //player number, used as a collision category to differentiate players/npcs

        public int itemHits; //record number of hits against an item. used to stop agregious point exploit

        private bool _loaded;
        private Dimensions dimensions;
        private bool lookingLeft = true;
        public Ragdoll(SoundManager soundManager, int player)
        {
            _loaded = false;
            this.soundManager = soundManager;
            this.player = player;
            rotationFilter = new float[10];
        }

        //Position of the ragdoll, implemented so that colors get drawn under a player rather than at their center
        public Vector2 Position
        {
            get
            {
                if (_bodyBody != null)
                {
                    Vector2 pos = _bodyBody.Position;
                    // This points 10 units along the torso's downward axis, so it stays under the
                    // figure when it tilts. It returns zero before loading.
                    pos.X -= 10 * (float)Math.Sin(_bodyBody.Rotation);
                    pos.Y += 10 * (float)Math.Cos(_bodyBody.Rotation);
                    return pos;
                }
                return Vector2.Zero;
            }
            set
            {
                // Velocities are cleared before the move, so the figure does not keep its old
                // motion. It is rebuilt in the same layout Load uses, and this needs dimensions
                // from LoadHeight.
                _position = value;
                _bodyBody.ResetDynamics();
                _headBody.ResetDynamics();
                _leftUpperArmBody.ResetDynamics();
                _rightUpperArmBody.ResetDynamics();
                _leftArmBody.ResetDynamics();
                _rightArmBody.ResetDynamics();
                _leftThighBody.ResetDynamics();
                _rightThighBody.ResetDynamics();
                _leftCalfBody.ResetDynamics();
                _rightCalfBody.ResetDynamics();
                _bodyBody.Position = _position;
                _headBody.Position = _position - new Vector2(0, dimensions.bodyYRadius + dimensions.headYRadius + offset);
                _leftUpperArmBody.Position = _bodyBody.Position - new Vector2(dimensions.bodyXRadius + dimensions.upperArmXRadius + offset, dimensions.bodyYRadius / 2f);
                _rightUpperArmBody.Position = _bodyBody.Position + new Vector2(dimensions.bodyXRadius + dimensions.upperArmXRadius + offset, -dimensions.bodyYRadius / 2f);
                _leftArmBody.Position = _leftUpperArmBody.Position + new Vector2(0, dimensions.upperArmYRadius + dimensions.armYRadius);
                _rightArmBody.Position = _rightUpperArmBody.Position + new Vector2(0, dimensions.upperArmYRadius + dimensions.armYRadius);
                _leftThighBody.Position = _bodyBody.Position + new Vector2(dimensions.bodyXRadius, dimensions.bodyYRadius + dimensions.thighYRadius);
                _rightThighBody.Position = _bodyBody.Position + new Vector2(-dimensions.bodyXRadius, dimensions.bodyYRadius + dimensions.thighYRadius);
                _leftCalfBody.Position = _leftThighBody.Position + new Vector2(0, dimensions.thighYRadius + dimensions.calfYRadius);
                _rightCalfBody.Position = _rightThighBody.Position + new Vector2(0, dimensions.thighYRadius + dimensions.calfYRadius);
            }
        }


        /// <summary>
        /// Load the ragdoll using dimensions derived from the passed height
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="physicsSimulator"></param>
        /// <param name="position"></param>
        /// <param name="height"></param>
        public void LoadHeight(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, Vector2 position, float height)
        {

            Dimensions dim = new Dimensions();
            dim.bodyXRadius = 27;
            dim.bodyYRadius = 42;
            dim.headXRadius = 34;
            dim.headYRadius = 40;
            dim.upperArmXRadius = 9;
            dim.upperArmYRadius = 20;
            dim.armXRadius = 9;
            dim.armYRadius = 30;
            dim.thighXRadius = 13;
            dim.thighYRadius = 28;
            dim.calfXRadius = 13;
            dim.calfYRadius = 35;
            dim.pinJointDistance = 8f;
            dim.bodyWeight = 6f;
            dim.headWeight = 2f;
            dim.armWeight = 1f;
            dim.legWeight = 2f;

            // The base sizes are for a height of 1.5. Each radius is scaled and truncated to an
            // int. For example, a height of 1.8 gives a scale of 1.2, so bodyXRadius 27 becomes
            // 32. The weights are not scaled.
            float scale = height / 1.5f;

            dim.bodyXRadius = (int)(dim.bodyXRadius * scale);
            dim.bodyYRadius = (int)(dim.bodyYRadius * scale);
            dim.headXRadius = (int)(dim.headXRadius * scale);
            dim.headYRadius = (int)(dim.headYRadius * scale);
            dim.upperArmXRadius = (int)(dim.upperArmXRadius * scale);
            dim.upperArmYRadius = (int)(dim.upperArmYRadius * scale);
            dim.armXRadius = (int)(dim.armXRadius * scale);
            dim.armYRadius = (int)(dim.armYRadius * scale);
            dim.thighXRadius = (int)(dim.thighXRadius * scale);
            dim.thighYRadius = (int)(dim.thighYRadius * scale);
            dim.calfXRadius = (int)(dim.calfXRadius * scale);
            dim.calfYRadius = (int)(dim.calfYRadius * scale);
            dim.pinJointDistance = (int)(dim.pinJointDistance * scale);

            this.Load(graphicsDevice, physicsSimulator, position, dim);
            // Dimensions are stored after Load runs, so the Position setter cannot be used before
            // LoadHeight finishes.
            this.dimensions = dim;
        }

        public void Dispose()
        {
            // This does nothing before Load, because the joints and bodies are null until then.
            if (_loaded)
            {
                _neckJoint.Dispose();
                _leftShoulderJoint.Dispose();
                _rightShoulderJoint.Dispose();
                _leftElbowJoint.Dispose();
                _leftElbowLimit.Dispose();
                _rightElbowJoint.Dispose();
                _rightElbowLimit.Dispose();
                _leftHipJoint.Dispose();
                _leftHipLimit.Dispose();
                _rightHipJoint.Dispose();
                _rightHipLimit.Dispose();
                _leftKneeJoint.Dispose();
                _leftKneeLimit.Dispose();
                _rightKneeJoint.Dispose();
                _rightKneeLimit.Dispose();
                _bodyBody.Dispose();
                _headBody.Dispose();
                _leftUpperArmBody.Dispose();
                _leftArmBody.Dispose();
                _rightUpperArmBody.Dispose();
                _rightArmBody.Dispose();
                _leftThighBody.Dispose();
                _rightThighBody.Dispose();
                _rightCalfBody.Dispose();
                _leftCalfBody.Dispose();
            }
        }


        /// <summary>
        /// Lower level load function to load from specified dimensions
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="physicsSimulator"></param>
        /// <param name="position"></param>
        /// <param name="dim"></param>
        public void Load(GraphicsDevice graphicsDevice,
            PhysicsSimulator physicsSimulator,
            Vector2 position, Dimensions dim)
        {
            splash = false; //for default colors of Player 1/Player 2 naming

            // Reloading disposes the previous joints and bodies first, so that the old figure does
            // not stay in the simulator. Geoms and brushes are only replaced.
            if (_loaded)
            {
                _neckJoint.Dispose();
                _leftShoulderJoint.Dispose();
                _rightShoulderJoint.Dispose();
                _leftElbowJoint.Dispose();
                _leftElbowLimit.Dispose();
                _rightElbowJoint.Dispose();
                _rightElbowLimit.Dispose();
                _leftHipJoint.Dispose();
                _leftHipLimit.Dispose();
                _rightHipJoint.Dispose();
                _rightHipLimit.Dispose();
                _leftKneeJoint.Dispose();
                _leftKneeLimit.Dispose();
                _rightKneeJoint.Dispose();
                _rightKneeLimit.Dispose();
                _bodyBody.Dispose();
                _headBody.Dispose();
                _leftUpperArmBody.Dispose();
                _leftArmBody.Dispose();
                _rightUpperArmBody.Dispose();
                _rightArmBody.Dispose();
                _leftThighBody.Dispose();
                _rightThighBody.Dispose();
                _rightCalfBody.Dispose();
                _leftCalfBody.Dispose();
            }

            _position = position;

            // The spawn side sets the facing: a negative X faces right and anything else faces
            // left.
            if (position.X < 0)
            {
                this.lookingLeft = false;
            }
            else
            {
                this.lookingLeft = true;
            }

            // Create the body parts /////////////////////////////////////////
            _bodyBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.bodyXRadius, dim.bodyYRadius, dim.bodyWeight);
            _bodyBody.Position = _position;
            _bodyGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._bodyBody, dim.bodyXRadius, dim.bodyYRadius, 14, 0);
            _bodyBrush = new EllipseBrush(dim.bodyXRadius, dim.bodyYRadius, new Color(Color.White, 100), Color.Black);
            _bodyBrush.Load(graphicsDevice);
            _bodyGeom.RestitutionCoefficient = 0.1f;
            _bodyGeom.OnCollision += CollisionEvent;

            _headBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.headXRadius, dim.headYRadius, dim.headWeight);
            _headBody.Position = _position - new Vector2(0, dim.bodyYRadius + dim.headYRadius + offset);
            _headGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._headBody, dim.headXRadius, dim.headYRadius, 10);
            _headBrush = new EllipseBrush(dim.headXRadius, dim.headYRadius, new Color(Color.White, 100), Color.Black);
            _headBrush.Load(graphicsDevice);
            _headGeom.OnCollision += CollisionEvent;

            _leftUpperArmBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.upperArmXRadius, dim.upperArmYRadius, dim.armWeight);
            _leftUpperArmBody.Position = _bodyBody.Position - new Vector2(dim.bodyXRadius + dim.upperArmXRadius + offset, dim.bodyYRadius / 2f);
            _leftUpperArmGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._leftUpperArmBody, dim.upperArmXRadius, dim.upperArmYRadius, 8,0);
            _leftUpperArmBrush = new EllipseBrush(dim.upperArmXRadius, dim.upperArmYRadius, new Color(Color.White, 100), Color.Black);
            _leftUpperArmBrush.Load(graphicsDevice);
            _leftUpperArmGeom.OnCollision += CollisionEvent;

            _rightUpperArmBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.upperArmXRadius, dim.upperArmYRadius, dim.armWeight);
            _rightUpperArmBody.Position = _bodyBody.Position + new Vector2(dim.bodyXRadius + dim.upperArmXRadius + offset, -dim.bodyYRadius / 2f);
            _rightUpperArmGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._rightUpperArmBody, dim.upperArmXRadius, dim.upperArmYRadius, 8,0);
            _rightUpperArmBrush = new EllipseBrush(dim.upperArmXRadius, dim.upperArmYRadius, new Color(Color.White, 100), Color.Black);
            _rightUpperArmBrush.Load(graphicsDevice);
            _rightUpperArmGeom.OnCollision += CollisionEvent;

            _leftArmBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.armXRadius, dim.armYRadius, dim.armWeight);
            _leftArmBody.Position = _leftUpperArmBody.Position + new Vector2(0, dim.upperArmYRadius + dim.armYRadius);
            _leftArmGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._leftArmBody, dim.armXRadius, dim.armYRadius, 8,0);
            _leftArmBrush = new EllipseBrush(dim.armXRadius, dim.armYRadius, new Color(Color.White, 100), Color.Black);
            _leftArmBrush.Load(graphicsDevice);
            _leftArmGeom.OnCollision += CollisionEvent;

            _rightArmBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.armXRadius, dim.armYRadius, dim.armWeight);
            _rightArmBody.Position = _rightUpperArmBody.Position + new Vector2(0, dim.upperArmYRadius + dim.armYRadius);
            _rightArmGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._rightArmBody, dim.armXRadius, dim.armYRadius, 8,0);
            _rightArmBrush = new EllipseBrush(dim.armXRadius, dim.armYRadius, new Color(Color.White, 100), Color.Black);
            _rightArmBrush.Load(graphicsDevice);
            _rightArmGeom.OnCollision += CollisionEvent;

            _leftThighBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.thighXRadius, dim.thighYRadius, dim.legWeight);
            _leftThighBody.Position = _bodyBody.Position + new Vector2(dim.bodyXRadius, dim.bodyYRadius + dim.thighYRadius);
            _leftThighGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._leftThighBody, dim.thighXRadius, dim.thighYRadius, 8,0);
            _leftThighBrush = new EllipseBrush(dim.thighXRadius, dim.thighYRadius, new Color(Color.White, 100), Color.Black);
            _leftThighBrush.Load(graphicsDevice);
            _leftThighGeom.RestitutionCoefficient = 0.1f;
            _leftThighGeom.OnCollision += CollisionEvent;


            _rightThighBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.thighXRadius, dim.thighYRadius, dim.legWeight);
            _rightThighBody.Position = _bodyBody.Position + new Vector2(-dim.bodyXRadius, dim.bodyYRadius + dim.thighYRadius);
            _rightThighGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._rightThighBody, dim.thighXRadius, dim.thighYRadius, 8,0);
            _rightThighBrush = new EllipseBrush(dim.thighXRadius, dim.thighYRadius, new Color(Color.White, 100), Color.Black);
            _rightThighBrush.Load(graphicsDevice);
            _rightThighGeom.RestitutionCoefficient = 0.1f;
            _rightThighGeom.OnCollision += CollisionEvent;


            _leftCalfBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.calfXRadius, dim.calfYRadius, dim.legWeight);
            _leftCalfBody.Position = _leftThighBody.Position + new Vector2(0, dim.thighYRadius + dim.calfYRadius);
            _leftCalfGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._leftCalfBody, dim.calfXRadius, dim.calfYRadius, 8,0);
            _leftCalfBrush = new EllipseBrush(dim.calfXRadius, dim.calfYRadius, new Color(Color.White, 100), Color.Black);
            _leftCalfBrush.Load(graphicsDevice);
            _leftCalfGeom.RestitutionCoefficient = 0.1f;
            _leftCalfGeom.OnCollision += CollisionEvent;

            _rightCalfBody = BodyFactory.Instance.CreateEllipseBody(physicsSimulator, dim.calfXRadius, dim.calfYRadius, dim.legWeight);
            _rightCalfBody.Position = _rightThighBody.Position + new Vector2(0, dim.thighYRadius + dim.calfYRadius);
            _rightCalfGeom = GeomFactory.Instance.CreateEllipseGeom(physicsSimulator, this._rightCalfBody, dim.calfXRadius, dim.calfYRadius, 8,0);
            _rightCalfBrush = new EllipseBrush(dim.calfXRadius, dim.calfYRadius, new Color(Color.White, 100), Color.Black);
            _rightCalfBrush.Load(graphicsDevice);
            _rightCalfGeom.RestitutionCoefficient = 0.1f;
            _rightCalfGeom.OnCollision += CollisionEvent;

            // Create the joints /////////////////////////////////////////////
            _neckJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _headBody, new Vector2(0, dim.headYRadius), _bodyBody, new Vector2(0, -dim.bodyYRadius));

            // The shoulder and hip pins get a TargetDistance, so limbs hang a little apart from
            // the torso. The elbow, knee and neck pins keep their default.
            _leftShoulderJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _leftUpperArmBody, new Vector2(0, -dim.upperArmYRadius), _bodyBody, new Vector2(-dim.bodyXRadius / 2f, -dim.bodyYRadius + dim.bodyXRadius / 2));
            _leftShoulderJoint.TargetDistance = dim.pinJointDistance;

            _rightShoulderJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _rightUpperArmBody, new Vector2(0, -dim.upperArmYRadius), _bodyBody, new Vector2(dim.bodyXRadius / 2f, -dim.bodyYRadius + dim.bodyXRadius / 2));
            _rightShoulderJoint.TargetDistance = dim.pinJointDistance;

            _leftElbowJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _leftArmBody, new Vector2(0, -dim.armYRadius), _leftUpperArmBody, new Vector2(0, dim.upperArmYRadius));
            // These limit the relative angle of the child to the parent. The left and right ranges
            // are mirrored in sign, so the elbows and knees bend opposite ways.
            _leftElbowLimit = JointFactory.Instance.CreateAngleLimitJoint(physicsSimulator, _leftUpperArmBody, _leftArmBody, 0.0f, (0.875f * MathHelper.Pi));

            _rightElbowJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _rightArmBody, new Vector2(0, -dim.armYRadius), _rightUpperArmBody, new Vector2(0, dim.upperArmYRadius));
            _rightElbowLimit = JointFactory.Instance.CreateAngleLimitJoint(physicsSimulator, _rightUpperArmBody, _rightArmBody, -(0.875f * MathHelper.Pi), 0.0f);

            _leftHipJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _leftThighBody, new Vector2(0, -dim.thighYRadius), _bodyBody, new Vector2(dim.bodyXRadius / 2f, dim.bodyYRadius - dim.bodyXRadius / 2));
            _leftHipJoint.TargetDistance = dim.pinJointDistance;
            _leftHipLimit = JointFactory.Instance.CreateAngleLimitJoint(physicsSimulator, _bodyBody, _leftThighBody, -MathHelper.PiOver2, MathHelper.PiOver2);

            _rightHipJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _rightThighBody, new Vector2(0, -dim.thighYRadius), _bodyBody, new Vector2(-dim.bodyXRadius / 2f, dim.bodyYRadius - dim.bodyXRadius / 2));
            _rightHipJoint.TargetDistance = dim.pinJointDistance;
            _rightHipLimit = JointFactory.Instance.CreateAngleLimitJoint(physicsSimulator, _bodyBody, _rightThighBody, -MathHelper.PiOver2, MathHelper.PiOver2);

            _leftKneeJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _leftCalfBody, new Vector2(0, -dim.calfYRadius), _leftThighBody, new Vector2(0, dim.thighYRadius));
            _leftKneeLimit = JointFactory.Instance.CreateAngleLimitJoint(physicsSimulator, _leftThighBody, _leftCalfBody, 0.0f, MathHelper.PiOver2);

            _rightKneeJoint = JointFactory.Instance.CreatePinJoint(physicsSimulator, _rightCalfBody, new Vector2(0, -dim.calfYRadius), _rightThighBody, new Vector2(0, dim.thighYRadius));
            _rightKneeLimit = JointFactory.Instance.CreateAngleLimitJoint(physicsSimulator, _rightThighBody, _rightCalfBody, -MathHelper.PiOver2, 0.0f);


            // Turn off collision detection between body parts and set
            // collision category for each bodypart based on passed in player number
            _leftCalfGeom.CollisionCategories = _rightCalfGeom.CollisionCategories = _leftThighGeom.CollisionCategories = _rightThighGeom.CollisionCategories = _leftArmGeom.CollisionCategories = _rightArmGeom.CollisionCategories = _leftUpperArmGeom.CollisionCategories = _rightUpperArmGeom.CollisionCategories = _bodyGeom.CollisionCategories = _headGeom.CollisionCategories = (CollisionCategory)(1 << player);


            _loaded = true;
        }


        public void Draw(SpriteBatch spriteBatch)
        {
            _headBrush.Draw(spriteBatch, _headGeom.Position, _headGeom.Rotation);
            _bodyBrush.Draw(spriteBatch, _bodyGeom.Position, _bodyGeom.Rotation);
            _leftUpperArmBrush.Draw(spriteBatch, _leftUpperArmGeom.Position, _leftUpperArmGeom.Rotation);
            _rightUpperArmBrush.Draw(spriteBatch, _rightUpperArmGeom.Position, _rightUpperArmGeom.Rotation);
            _leftArmBrush.Draw(spriteBatch, _leftArmGeom.Position, _leftArmGeom.Rotation);
            _rightArmBrush.Draw(spriteBatch, _rightArmGeom.Position, _rightArmGeom.Rotation);
            _leftThighBrush.Draw(spriteBatch, _leftThighGeom.Position, _leftThighGeom.Rotation);
            _rightThighBrush.Draw(spriteBatch, _rightThighGeom.Position, _rightThighGeom.Rotation);
            _leftCalfBrush.Draw(spriteBatch, _leftCalfGeom.Position, _leftCalfGeom.Rotation);
            _rightCalfBrush.Draw(spriteBatch, _rightCalfGeom.Position, _rightCalfGeom.Rotation);
        }

        public string RotationString
        {
            get
            {
                // This is a debug string of the kick and punch counters.
                return "KICK: " + kicking + "\nPUNCH: " + punching;
            }
        }

        public float LeftUpperArmRotation
        {
            get
            {
                // The named side is the reverse of the body used (Left reads the right-hand
                // bodies), and the angle is negated, presumably to mirror for drawing. Each value
                // is relative to its parent and smoothed with its own filter slot.
                return Filter(2,-(_rightUpperArmBody.Rotation + MathHelper.PiOver2 - _bodyBody.Rotation));
            }
        }

        public float LeftArmRotation
        {
            get
            {
                return Filter(3,-(_rightArmBody.Rotation - _rightUpperArmBody.Rotation));
            }
        }

        public float RightArmRotation
        {
            get
            {
                return Filter(4,-(_leftArmBody.Rotation - _leftUpperArmBody.Rotation));
            }
        }

        public float RightUpperArmRotation
        {
            get
            {
                return Filter(5,-(_leftUpperArmBody.Rotation - MathHelper.PiOver2 - _bodyBody.Rotation));
            }
        }

        public float LeftThighRotation
        {
            get
            {
                return Filter(6,-(_leftThighBody.Rotation - _bodyBody.Rotation));
            }
        }

        public float RightThighRotation
        {
            get
            {
                return Filter(7,-(_rightThighBody.Rotation - _bodyBody.Rotation));
            }
        }

        public float LeftCalfRotation
        {
            get
            {
                return Filter(8, -(_leftCalfBody.Rotation - _leftThighBody.Rotation));
            }
        }

        public float RightCalfRotation
        {
            get
            {
                return Filter(9,-(_rightCalfBody.Rotation - _rightThighBody.Rotation));
            }
        }

        public float HeadRotation
        {
            get
            {
                return Filter(0,-(_headBody.Rotation - _bodyBody.Rotation));
            }
        }


        public float BodyRotation
        {
            get
            {
                return Filter(1, -_bodyBody.Rotation);
            }
        }


        /// <summary>
        /// Each part of the body rotated past 360 degrees shows in XNA as initially rotating in the other direction and seaches for the angle.
        /// This method keeps track of previous angle and keeps it consistent, expecting any body part not to have moved more than 180 degrees in
        /// that frame. (used for drawing only)
        /// </summary>
        /// <param name="idx">Array index</param>
        /// <param name="angle">new angle</param>
        /// <returns></returns>
        private float Filter(int idx, float angle)
        {
            // Averages the new angle half and half with the last output, so each frame moves
            // halfway toward the physics angle. A jump of pi or more is taken as a wrap, and the
            // new angle is used as it is, so the drawing does not spin the long way round. For
            // example, last 1.0 and new 1.4 gives 1.2, while last 3.0 and new -3.0 gives -3.0.
            float val;
            //body part changed by less than 180 degrees 
            if (Math.Abs(angle - rotationFilter[idx]) < Math.PI) //if the change is less than 180 degrees between angles
            {
                val = (rotationFilter[idx] * 1 / 2 + angle * 1 / 2);
            }
            else //otherwise use the new angle
            {
                val = angle;
            }
            
            
            
            rotationFilter[idx] = val; //update last angle
            return val;
        }

        //Each method updates the count, which will indicate getting used in the update
        //method below

        public void Kick()
        {
            // The action starts only when its counter is idle, so repeated presses do not extend
            // it.
            if (kicking == 0) kicking = KICK_CNT;
        }

        public void Inverse()
        {
            if (inversing == 0) inversing = INVERSE_CNT;
        }

        public void Punch()
        {
            if (punching == 0) punching = PUNCH_CNT;
        }

        public void Jump()
        {
            // A jump needs leg contact since the last Update.
            if (legsColliding && jumping == 0)
                jumping = JUMP_CNT;
        }

        public void MoveLeft()
        {
            if (this.lookingLeft == false)
            {
                this.lookingLeft = true;
            }
            // Facing changes even when the move is refused. A move needs ground contact, no crouch
            // this frame, and its own 60-frame cooldown. It is a single impulse.
            if (legsColliding && crouching == false && _moveLeftCnt == 0)
            {
                _bodyBody.ApplyImpulse(new Vector2(-2500, 0));
                _moveLeftCnt = MOVE_CNT;
            }
        }

        public void MoveRight()
        {
            if (this.lookingLeft == true)
            {
                this.lookingLeft = false;
            }
            if (legsColliding && crouching == false && _moveRightCnt == 0)
            {
                _bodyBody.ApplyImpulse(new Vector2(2500, 0));
                _moveRightCnt = MOVE_CNT;
            }
        }

        /// <summary>
        /// Collision event for each part of the body
        /// Keeps track of any collissions from legs or arms (used to determine whether or not a player can jump/move/etc)
        /// Also keeps track of linear velocity deltas between two geoms to determine if splashing color is appropriate, 
        /// play hit or smack sound, and give the player points for fighting npcs.
        /// </summary>
        /// <param name="geom1"></param>
        /// <param name="geom2"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool CollisionEvent(Geom geom1, Geom geom2, ContactList list)
        {
            // This handler is attached to every part's geom. Either geom1 or geom2 can be this
            // ragdoll's part, so both sides are checked.
            if (geom1 == _leftArmGeom || geom2 == _leftArmGeom)
                if (geom1.CollisionCategories >= CollisionCategory.Cat10 || geom2.CollisionCategories >= CollisionCategory.Cat10) //dont want npcs hitting you to equate to having a foot planted
                    armsColliding = true;

            if (geom1 == _rightArmGeom || geom2 == _rightArmGeom)
                if (geom1.CollisionCategories >= CollisionCategory.Cat10 || geom2.CollisionCategories >= CollisionCategory.Cat10)
                    armsColliding = true;

            if (geom1 == _rightUpperArmGeom || geom2 == _rightUpperArmGeom)
                if (geom1.CollisionCategories >= CollisionCategory.Cat10 || geom2.CollisionCategories >= CollisionCategory.Cat10)
                    armsColliding = true;

            if (geom1 == _leftUpperArmGeom || geom2 == _leftUpperArmGeom)
                if (geom1.CollisionCategories >= CollisionCategory.Cat10 || geom2.CollisionCategories >= CollisionCategory.Cat10)
                    armsColliding = true;

            if (geom1 == _leftCalfGeom || geom2 == _leftCalfGeom)
                if (geom1.CollisionCategories >= CollisionCategory.Cat10 || geom2.CollisionCategories >= CollisionCategory.Cat10)
                    legsColliding = true;

            if (geom1 == _rightCalfGeom || geom2 == _rightCalfGeom)
                if (geom1.CollisionCategories >= CollisionCategory.Cat10 || geom2.CollisionCategories >= CollisionCategory.Cat10)
                    legsColliding = true;

            if (geom1 == _rightThighGeom || geom2 == _rightThighGeom)
                if (geom1.CollisionCategories >= CollisionCategory.Cat10 || geom2.CollisionCategories >= CollisionCategory.Cat10)
                    legsColliding = true;

            if (geom1 == _leftThighGeom || geom2 == _leftThighGeom)
                if (geom1.CollisionCategories >= CollisionCategory.Cat10 || geom2.CollisionCategories >= CollisionCategory.Cat10)
                    legsColliding = true;

            //when different collision categories
            if (geom1.CollisionCategories != geom2.CollisionCategories)
            {
                //dont play sounds when agregious changes occur... 
                //velocities can become agregious if one character jumps on the other
                //but they are really car crumch audibly

                Vector2 vel1 = geom1.Body.LinearVelocity;
                Vector2 vel2 = geom2.Body.LinearVelocity;
                float delta;
                if (vel1.X > vel2.X) delta = vel1.X - vel2.X; else delta = vel2.X - vel1.X;
                if (delta > maxLVX) maxLVX = delta;
                if (delta < 250f) // should have been 500, is now 250 as its an easier way to ignore changes in velocity amounts 
                //prior to or after an explosion... 
                {
                    if (vel1.Y > vel2.Y) delta = vel1.Y - vel2.Y; else delta = vel2.Y - vel1.Y;
                    if (delta > maxLVY) maxLVY = delta;
                }
                if (delta > 500f) // if it changed enough
                {
                    if (geom1.CollisionCategories == CollisionCategory.Cat10 || geom2.CollisionCategories == CollisionCategory.Cat10) // if it collided with an npc
                    {
                        // A fast contact with a Cat10 object sounds only when the head is
                        // involved.
                        if (geom1.Body == _headBody || geom2.Body == _headBody) // with the head (so not just an npc running into another player)
                            soundManager.Hit();
                    }
                    else // otherwise it collided with a body part or brick (or item or whatever else)
                    {
                        soundManager.Slap(1.0f); // play slap sound
                        if (geom1.CollisionCategories == CollisionCategory.Cat11 || geom2.CollisionCategories == CollisionCategory.Cat11)
                        { //or when it hits an item
                            ++itemHits; //count it as another item hit (points not granted until it hits an npc
                        }
                    }
                }
                else if (delta > 250 && geom1.CollisionCategories != CollisionCategory.Cat10 && geom2.CollisionCategories != CollisionCategory.Cat10) // if collides with item, brick, or npc but wasnt a major change, 
                    //play a weaker slap, or no sound depending on how much of a speed change there really was
                    //dont play sound when a big npc runs into a player
                {
                    // The volume scales linearly from 0 at delta 250 up to 1 at 500.
                    soundManager.Slap((delta - 250f) / 250f);
                    if (geom1.CollisionCategories == CollisionCategory.Cat11 || geom2.CollisionCategories == CollisionCategory.Cat11) //or when it hits an item
                    {
                        ++itemHits; //count it as another item hit (points not granted until it hits an npc
                    }
                }
            }

            //this is redundant when it collides with a different object and can play a slap noise... but
            //if  a player hits a wall repetitively or slides over an edge (like the floor in GoodNPC level)
            //a collission is triggered causing big velocity changes... so it seemed I needed to keep track
            //of both linear velocity changes and continual collisions...

            //or finally just return false when there are too many collisions with warning counter > 20 (the first test)
            if (list.Count >= 3)
            {
                geom1.CollisionWarningCnt++;
                geom2.CollisionWarningCnt++;
                if (geom1.CollisionWarningCnt > 20 && geom2.CollisionWarningCnt > 20) return false;
            }
            return true;
        }

        public void Flip()
        {
            this.lookingLeft = !this.lookingLeft;
        }

        public void Up()
        {
            standingUp = true;
        }

        public void Down()
        {
            crouching = true;
        }


        /// <summary>
        /// This is true through the cooldown frames as well, not just while the action is pushing.
        /// </summary>
        public bool Hitting()
        {
            return kicking > 0 || punching > 0 || inversing > 0;
        }


        /// <summary>
        /// Updates the forces applied to each body part in an attempt to bring it back into the rest position
        /// Also handles player updates from actions such as kicking, jumping, punching, and moving left/right
        /// </summary>
        public void Update()
        {

            // The warning counts must decay before this frame's collisions are judged. Otherwise a
            // geom that touched many contacts once would keep having contacts refused by
            // CollisionEvent.
            UpdateWarning();

            //apply forces to body parts in an attempt to get them to their rest angles
            if (legsColliding || armsColliding)
            {
                if (lookingLeft)
                {
                    if (crouching)
                    {
                        SearchAngle(_leftThighBody, MathHelper.ToRadians(320), 3000);
                        SearchAngle(_leftCalfBody, MathHelper.ToRadians(320), 3000);
                        SearchAngle(_rightThighBody, MathHelper.ToRadians(60), 3000);
                        SearchAngle(_rightCalfBody, MathHelper.ToRadians(350), 3000);
                    }
                    else
                    {
                        SearchAngle(_leftThighBody, MathHelper.ToRadians(340), 3000);
                        SearchAngle(_leftCalfBody, MathHelper.ToRadians(340), 3000);
                        SearchAngle(_rightThighBody, MathHelper.ToRadians(30), 3000);
                        SearchAngle(_rightCalfBody, MathHelper.ToRadians(0), 3000);
                    }
                }
                else
                {
                    if (crouching)
                    {
                        SearchAngle(_leftThighBody, MathHelper.ToRadians(300), 3000);
                        SearchAngle(_leftCalfBody, MathHelper.ToRadians(10), 3000);
                        SearchAngle(_rightThighBody, MathHelper.ToRadians(40), 3000);
                        SearchAngle(_rightCalfBody, MathHelper.ToRadians(40), 3000);
                    }
                    else
                    {
                        SearchAngle(_leftThighBody, MathHelper.ToRadians(330), 3000);
                        SearchAngle(_leftCalfBody, MathHelper.ToRadians(0), 3000);
                        SearchAngle(_rightThighBody, MathHelper.ToRadians(20), 3000);
                        SearchAngle(_rightCalfBody, MathHelper.ToRadians(20), 3000);
                    }
                }
                SearchAngle(_bodyBody, 0, 1000);
                SearchAngle(_headBody, 0, 2000);

                if (lookingLeft)
                {
                    SearchAngle(_leftArmBody, MathHelper.ToRadians(150), 700);
                    SearchAngle(_rightArmBody, MathHelper.ToRadians(280), 700);
                }
                else
                {
                    SearchAngle(_leftArmBody, MathHelper.ToRadians(80), 700);
                    SearchAngle(_rightArmBody, MathHelper.ToRadians(210), 700);
                }

            }

            // The counters start at their _CNT value and count down once per Update. The action
            // only drives limbs while the counter is above CNT - DURATION, which is the first
            // DURATION frames; the rest is cooldown. For example, a kick pushes for 20 frames and
            // can be restarted only after 60.
            if (kicking > KICK_CNT - KICK_DURATION)
            {
                if (lookingLeft)
                {
                    SearchAngle(_leftThighBody, MathHelper.ToRadians(0), 2000);
                    SearchAngle(_leftCalfBody, MathHelper.ToRadians(0), 2000);
                    // The back leg gets an angular kick in the direction set by lookingLeft, while
                    // the front leg is pulled straight. The small body impulse in the opposite
                    // direction offsets the calf's push.
                    _rightCalfBody.ApplyAngularImpulse(2000);
                    _rightThighBody.ApplyAngularImpulse(2000);
                    _rightCalfBody.ApplyImpulse(new Vector2(-100f, 0));
                    _bodyBody.ApplyImpulse(new Vector2(50, 0));
                }
                else
                {
                    SearchAngle(_rightThighBody, MathHelper.ToRadians(0), 2000);
                    SearchAngle(_rightCalfBody, MathHelper.ToRadians(0), 2000);
                    _leftCalfBody.ApplyAngularImpulse(-2000);
                    _leftThighBody.ApplyAngularImpulse(-2000);
                    _leftCalfBody.ApplyImpulse(new Vector2(100f, 0));
                    _bodyBody.ApplyImpulse(new Vector2(-50, 0));
                }
                SearchAngle(_bodyBody, 0, 2000);
                SearchAngle(_headBody, 0, 500);
            }

            if (punching > PUNCH_CNT - PUNCH_DURATION)
            {
                if (lookingLeft)
                {
                    _leftArmBody.ApplyImpulse(new Vector2(-300f, 0));
                    _bodyBody.ApplyImpulse(new Vector2(250f, 0));
                }
                else
                {
                    _rightArmBody.ApplyImpulse(new Vector2(300f, 0));
                    _bodyBody.ApplyImpulse(new Vector2(-250f, 0));
                }
            }

            if (jumping > JUMP_CNT - JUMP_DURATION)
            {
                // Jumping from a crouch gives a stronger upward push, 500 against 350. This only
                // happens if Down was called this frame, because crouching is reset at the end of
                // every Update.
                if (crouching)
                    _bodyBody.ApplyImpulse(new Vector2(0, -500));
                else
                    _bodyBody.ApplyImpulse(new Vector2(0, -350));
            }

            // Inverse mirrors the kick, but the angular impulses have the opposite sign, so the
            // swinging leg turns the other way.
            if (inversing > INVERSE_CNT - INVERSE_DURATION)
            {
                if (lookingLeft)
                {
                    SearchAngle(_leftThighBody, MathHelper.ToRadians(0), 2000);
                    SearchAngle(_leftCalfBody, MathHelper.ToRadians(0), 2000);
                    _rightCalfBody.ApplyAngularImpulse(-2000);
                    _rightThighBody.ApplyAngularImpulse(-2000);
                    _rightCalfBody.ApplyImpulse(new Vector2(-100f, 0));
                    _bodyBody.ApplyImpulse(new Vector2(50, 0));
                }
                else
                {
                    SearchAngle(_rightThighBody, MathHelper.ToRadians(0), 2000);
                    SearchAngle(_rightCalfBody, MathHelper.ToRadians(0), 2000);
                    _leftCalfBody.ApplyAngularImpulse(2000);
                    _leftThighBody.ApplyAngularImpulse(2000);
                    _leftCalfBody.ApplyImpulse(new Vector2(100f, 0));
                    _bodyBody.ApplyImpulse(new Vector2(-50, 0));
                }
                SearchAngle(_bodyBody, 0, 2000);
                SearchAngle(_headBody, 0, 500);
            }

            // These flags last one frame. CollisionEvent sets them during the physics step and
            // Down/Up set them from input, so Update must run once per step, after both, or
            // contact and crouch will be missed or go stale.
            legsColliding = false;
            armsColliding = false;
            if (_moveLeftCnt > 0) _moveLeftCnt--;
            if (_moveRightCnt > 0) _moveRightCnt--;
            if (kicking > 0) kicking--;
            if (punching > 0) punching--;
            if (jumping > 0) jumping--;
            if (inversing > 0) inversing--;
            // Down must be called every frame for the figure to stay crouched.
            crouching = false;
            standingUp = false;
        }

        /// <summary>
        /// Update warning counts to keep track of continual collisions
        /// </summary>
        private void UpdateWarning()
        {
            if(this._bodyGeom.CollisionWarningCnt > 0)this._bodyGeom.CollisionWarningCnt--;
            if(this._headGeom.CollisionWarningCnt > 0)this._headGeom.CollisionWarningCnt--;
            if(this._leftUpperArmGeom.CollisionWarningCnt > 0)this._leftUpperArmGeom.CollisionWarningCnt--;
            if(this._leftArmGeom.CollisionWarningCnt > 0)this._leftArmGeom.CollisionWarningCnt--;
            if(this._rightUpperArmGeom.CollisionWarningCnt > 0)this._rightUpperArmGeom.CollisionWarningCnt--;
            if(this._rightArmGeom.CollisionWarningCnt > 0)this._rightArmGeom.CollisionWarningCnt--;
            if(this._leftThighGeom.CollisionWarningCnt > 0)this._leftThighGeom.CollisionWarningCnt--;
            if(this._rightThighGeom.CollisionWarningCnt > 0)this._rightThighGeom.CollisionWarningCnt--;
            if(this._rightCalfGeom.CollisionWarningCnt > 0)this._rightCalfGeom.CollisionWarningCnt--;
            if(this._leftCalfGeom.CollisionWarningCnt > 0)this._leftCalfGeom.CollisionWarningCnt--;
        }

        /// <summary>
        /// Search for a desired angle based on a given  strength value
        /// </summary>
        /// <param name="body"></param>
        /// <param name="angle"></param>
        /// <param name="strength"></param>
        private void SearchAngle(Body body, float angle, float strength)
        {
            // Steers a body toward a target rotation by adding angular impulse each frame.
            // Rotation is not wrapped, so when the raw gap is a half turn or more it pushes the
            // other way, assuming the target is a full turn off. Once the gap is under a 1/32 turn
            // (about 11.25 degrees), the impulse drops to a tenth of strength so the limb settles
            // instead of overshooting. For example, cur = 0.1 and angle = 5.9 (about 338 degrees)
            // gives a gap above pi, so it pushes negative, toward -0.38.
            float cur = body.Rotation;
            if (cur > angle) 
            {
                if (cur - angle < Math.PI) //if the change is less than 180 degrees then apply the normal search force
                {
                    //but soften the force if we should slow down our rotating
                    if (cur - angle < 2 * Math.PI / 32)
                        body.ApplyAngularImpulse(-strength / 10f);
                    else
                        body.ApplyAngularImpulse(-strength);
                }
                else //otherwise consider that we passed it and swap to search the other way
                {
                    //again soften the force if we will reach our angle very soon
                    if (cur - (2 * Math.PI) - angle > -2 * Math.PI / 32)
                        body.ApplyAngularImpulse(strength / 10f);
                    else
                        body.ApplyAngularImpulse(strength);
                }
            } 
            else if (cur < angle) 
            {
                if (angle - cur < Math.PI) //if the change is less than 180 degrees then apply the normal search force
                {
                    //but soften the force if we should slow down our rotating
                    if (angle - cur < 2 * Math.PI / 32)
                        body.ApplyAngularImpulse(strength / 10f);
                    else
                        body.ApplyAngularImpulse(strength);
                }
                else //otherwise consider that we passed it and swap to search the other way
                {
                    //again soften the force if we will reach our angle very soon
                    if (angle - (2 * Math.PI) - cur > -2 * Math.PI / 32)
                        body.ApplyAngularImpulse(-strength / 10f);
                    else
                        body.ApplyAngularImpulse(-strength);
                } 
            }
        }
    }
}
