using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// The fighter as drawn: a figure posed from its ragdoll's joint angles. The rotations are
    /// those Ragdoll gives (each relative to its parent part, turning counter-clockwise with Y up);
    /// the arms rest sideways, so a hanging arm is a quarter turn down. There are no avatar models
    /// here, so the figure is a placeholder of flat parts the size of the ragdoll's, in the pad's
    /// colour.
    /// </summary>
    class AvatarDoll
    {
        public float BodyRotation, HeadRotation;
        public float LeftUpperArmRotation, LeftArmRotation, RightUpperArmRotation, RightArmRotation;
        public float LeftThighRotation, RightThighRotation, LeftCalfRotation, RightCalfRotation;
        /// <summary>
        /// The ragdoll's position, in physics units: just under the middle of the torso.
        /// </summary>
        public Vector2 Position;

        private static readonly Color[] COLORS = { Color.Red, Color.RoyalBlue, Color.LimeGreen, Color.Gold };
        private const int PARTS = 10;

        private PlayerIndex player;
        private float height = 1.5f;
        private BasicEffect effect;
        private VertexPositionColor[] vertices = new VertexPositionColor[PARTS * 6];

        public AvatarDoll(ContentManager content, PlayerIndex player)
        {
            this.player = player;
            GraphicsDevice device = ((IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            effect = new BasicEffect(device);
            effect.VertexColorEnabled = true;
        }

        /// <summary>
        /// Height of the figure in metres; the ragdoll is built to it (1.5 is its base size).
        /// </summary>
        public float Height
        {
            get { return height; }
        }

        /// <summary>
        /// The computer agent gets a figure of its own, of a random height.
        /// </summary>
        public void LoadAgentAvatar()
        {
            height = 1.5f + (float)new Random().NextDouble() * 0.4f;
        }

        /// <summary>
        /// Places every part from Position and the rotations.
        /// </summary>
        public void Update()
        {
            // Part sizes as Ragdoll.LoadHeight makes them, in model units.
            float s = height / 1.5f / Scenario.SCALE;
            Vector2 body = new Vector2(27, 42) * s, head = new Vector2(34, 40) * s;
            Vector2 upperArm = new Vector2(20, 9) * s, arm = new Vector2(30, 9) * s;
            Vector2 thigh = new Vector2(13, 28) * s, calf = new Vector2(13, 35) * s;

            float b = BodyRotation;
            Vector2 torso = new Vector2(Position.X, -Position.Y) / Scenario.SCALE + Turn(new Vector2(0, 10 / Scenario.SCALE), b);
            int n = 0;
            Part(ref n, torso, body, b, 0.0f);
            Part(ref n, torso + Turn(new Vector2(0, body.Y), b) + Turn(new Vector2(0, head.Y), b + HeadRotation), head, b + HeadRotation, 0.0f);

            // Avatar's left is +X, as the ragdoll's parts that the left rotations come from.
            for (int side = 1; side >= -1; side -= 2)
            {
                float upper = b + (side > 0 ? LeftUpperArmRotation : RightUpperArmRotation);
                float lower = upper + (side > 0 ? LeftArmRotation : RightArmRotation);
                Vector2 shoulder = torso + Turn(new Vector2(side * body.X, body.Y - body.X / 2), b);
                Vector2 elbow = shoulder + Turn(new Vector2(side * 2 * upperArm.X, 0), upper);
                Part(ref n, shoulder + Turn(new Vector2(side * upperArm.X, 0), upper), upperArm, upper, side * 0.02f);
                Part(ref n, elbow + Turn(new Vector2(side * arm.X, 0), lower), arm, lower, side * 0.02f);

                float thighAngle = b + (side > 0 ? LeftThighRotation : RightThighRotation);
                float calfAngle = thighAngle + (side > 0 ? LeftCalfRotation : RightCalfRotation);
                Vector2 hip = torso + Turn(new Vector2(side * body.X / 2, -body.Y + body.X / 2), b);
                Vector2 knee = hip + Turn(new Vector2(0, -2 * thigh.Y), thighAngle);
                Part(ref n, hip + Turn(new Vector2(0, -thigh.Y), thighAngle), thigh, thighAngle, side * 0.01f);
                Part(ref n, knee + Turn(new Vector2(0, -calf.Y), calfAngle), calf, calfAngle, side * 0.01f);
            }
        }

        /// <summary>
        /// The agent is drawn grey; a player in the colour of the pad.
        /// </summary>
        public void Draw(Matrix view, Matrix projection, bool agent)
        {
            Color color = agent || (int)player >= COLORS.Length ? Color.Gray : COLORS[(int)player];
            for (int i = 0; i < vertices.Length; i++)
                // The head, second part, is lighter.
                vertices[i].Color = i / 6 == 1 ? Color.Lerp(color, Color.White, 0.5f) : color;

            GraphicsDevice device = effect.GraphicsDevice;
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullNone;
            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, PARTS * 2);
            }
        }

        private static Vector2 Turn(Vector2 v, float angle)
        {
            return Vector2.Transform(v, Matrix.CreateRotationZ(angle));
        }

        /// <summary>
        /// One part: a rectangle of the given half size, turned by angle about its centre.
        /// </summary>
        private void Part(ref int n, Vector2 center, Vector2 halfSize, float angle, float z)
        {
            Vector2[] corners = {
                new Vector2(-halfSize.X, -halfSize.Y), new Vector2(halfSize.X, -halfSize.Y),
                new Vector2(halfSize.X, halfSize.Y), new Vector2(-halfSize.X, halfSize.Y) };
            int[] order = { 0, 1, 2, 0, 2, 3 };
            for (int i = 0; i < 6; i++)
            {
                Vector2 p = center + Turn(corners[order[i]], angle);
                vertices[n++].Position = new Vector3(p, z);
            }
        }
    }
}
