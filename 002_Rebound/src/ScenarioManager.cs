/*
 * Owns the current stage and everything drawn around it: the sky, ocean and island backdrop, and
 * the thrown items. Load tears down the previous stage and its items, then builds a new stage by
 * index. ThrowItem picks an item type by a weighted random roll. Drawing goes backdrop, then
 * stage, then items. The backdrop is redrawn only every other call, and the calls in between blur
 * the captured frame into a second buffer, which is shown full-screen on every call.
 * AvatarInitialPosition retries the stage's spawn slots at random until one is far enough from the
 * positions given.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;

namespace Rebound
{
    class ScenarioManager
    {
        private Scenario scenario;
        private GraphicsDevice graphicsDevice;
        private PhysicsSimulator physicsSimulator;
        private ContentManager content;
        private GaussianBlur gaussian;
        private ResolveTexture2D colorBuffer;
        private ResolveTexture2D colorBuffer2;

        private Ocean ocean;
        private bool oceanDraw = true;
        private SkyBox skyBox;
        private Effect skyboxEffect;
        private TextureCube skyTex;
        private Terrain terrain = new Terrain();
        private Piece island;

        private int scenarioIndex = -1;

        private bool debugView;

        private Items items;

        public ScenarioManager(Microsoft.Xna.Framework.Game game, GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, ContentManager content, SoundManager soundManager)
        {
            this.graphicsDevice = graphicsDevice;
            this.physicsSimulator = physicsSimulator;
            this.content = content;

            gaussian = new GaussianBlur(game);
            PresentationParameters pp = graphicsDevice.PresentationParameters;
            // Both textures match the back buffer's size and format, so ResolveBackBuffer can copy
            // the whole frame into either one.
            colorBuffer = new ResolveTexture2D(graphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat);
            colorBuffer2 = new ResolveTexture2D(graphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat);
            // colorBuffer starts as a transparent black frame.
            graphicsDevice.Clear(Color.TransparentBlack);
            graphicsDevice.ResolveBackBuffer(colorBuffer);

            skyBox = new SkyBox();
            ocean = new Ocean();
            ocean.Load(content, graphicsDevice);
            skyboxEffect = content.Load<Effect>("Effects//SkyShader");
            skyTex = content.Load<TextureCube>("Images//Sky");
            Texture2D diffuse = content.Load<Texture2D>("Images//Desert");
            Texture2D height = content.Load<Texture2D>("Images//HeightMap");
            terrain.Load(graphicsDevice, height, 3000, 3000, 200, diffuse, 3);

            island = new Piece(content, "island");
            // The island is scaled by 10 and then moved, so the translation is not scaled.
            island.World = Matrix.CreateScale(10.0f) * Matrix.CreateTranslation(0.0f, -6.0f, -50.0f);

            scenario = null;
            items = new Items(content, graphicsDevice, physicsSimulator, soundManager);
        }

        public int ScenarioIndex
        {
            get { return scenarioIndex; }
        }
        public int MaxScenarioIndex
        {
            get { return 1; }
        }

        public void Load(int idx)
        {
            // Items are cleared first and the old stage is disposed before a new one is built, so
            // the old stage's bodies are released before new ones are added to the same simulator.
            items.Clear();
            if (scenario != null)
            {
                scenario.Dispose();
            }
            scenarioIndex = idx;
            switch (idx)
            {
                case 0:
                    scenario = new ScenarioBridge(graphicsDevice, physicsSimulator, content);
                    break;
                case 1:
                    scenario = new ScenarioTower(graphicsDevice, physicsSimulator, content);
                    break;
                case 2:
                    scenario = new ScenarioBallons(graphicsDevice, physicsSimulator, content);
                    break;
                case 3:
                    scenario = new ScenarioBalance(graphicsDevice, physicsSimulator, content);
                    break;
                // Index -1 is the training stage. It is the only case that also calls
                // items.Reinit.
                case -1:
                    scenario = new ScenarioTraining(graphicsDevice, physicsSimulator, content);
                    items.Reinit(graphicsDevice, physicsSimulator);
                    break;
                default:
                    // Any other index resets scenarioIndex to -1 and builds no new stage.
                    scenarioIndex = -1;
                    break;
            }
        }

        public void ThrowItem(Vector2 target, int training)
        {
            Random r = new Random();
            // The value d is in the range 0 to 19, so each threshold below is a share out of 20.
            // With training 1, d values 0 to 2 give BOX (3/20), 3 to 7 give TYRE (5/20), and the
            // rest give BALL. For example, d = 5 gives TYRE.
            int d = r.Next(20);
            ItemType it;
            if (training==0) it = ItemType.BALL;
            else if (training==1)
            {
                if(d<3) it = ItemType.BOX;
                else if(d<8) it = ItemType.TYRE;
                else it = ItemType.BALL;
            }
            else if (training==2) it = ItemType.AGENT;
            else
            {
                // For any training value other than 0, 1 or 2, the split is AGENT 2/20, BOX 2/20,
                // TYRE 6/20 and BALL 10/20.
                if(d<2) it = ItemType.AGENT;
                else if(d<4) it = ItemType.BOX;
                else if(d<10) it = ItemType.TYRE;
                else it = ItemType.BALL;
            }
            items.New(physicsSimulator, it, target);
        }
        
        public void Draw(SpriteBatch spriteBatch, GraphicsDevice graphics, Matrix view, Vector3 position, Matrix projection, GameTime gameTime)
        {
            // The backdrop is drawn first, so the stage and items are drawn over it.
            DrawOcean(spriteBatch, graphics, view, position, projection, gameTime);
            if (scenario != null)
            {
                scenario.Draw(graphics, view, projection);
            }
            items.Draw(graphics, view, projection);
        }

        public void DrawDebug(SpriteBatch spriteBatch)
        {
            if (scenario != null && debugView)
            {
                scenario.DrawDebug(spriteBatch);
            }
        }

        public void DrawOcean(SpriteBatch spriteBatch, GraphicsDevice graphics, Matrix view, Vector3 position, Matrix projection, GameTime gameTime)
        {
            if (oceanDraw)
            {
                // The sky box is drawn with no culling and with depth off, so it neither hides nor
                // blocks anything drawn after it.
                graphics.RenderState.CullMode = CullMode.None;
                graphics.RenderState.DepthBufferEnable = false;
                skyboxEffect.Begin();
                skyboxEffect.CurrentTechnique.Passes[0].Begin();

                skyboxEffect.Parameters["View"].SetValue(view);
                skyboxEffect.Parameters["Projection"].SetValue(projection);
                skyboxEffect.Parameters["cubeTex"].SetValue(skyTex);
                skyboxEffect.CommitChanges();

                skyBox.Draw(graphicsDevice);

                skyboxEffect.CurrentTechnique.Passes[0].End();
                skyboxEffect.End();
                graphics.RenderState.DepthBufferEnable = true;

                // Only depth is cleared here, so the sky's colour stays behind the ocean and
                // island.
                graphics.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
                ocean.Draw(gameTime, graphics, view, position, skyTex, projection);
                island.Draw(graphicsDevice, view, projection);

                // The backdrop is captured into colorBuffer, and the flag flips so that the next
                // call blurs this image instead of redrawing the backdrop.
                graphicsDevice.ResolveBackBuffer(colorBuffer);
                oceanDraw = false;
            }
            else
            {
                // On the other calls, the captured backdrop is drawn back to the screen, the blur
                // runs over it, and the result is stored in colorBuffer2.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                spriteBatch.Draw(colorBuffer, Vector2.Zero, Color.White);
                spriteBatch.End();

                gaussian.Render(gameTime);
                graphicsDevice.ResolveBackBuffer(colorBuffer2);
                oceanDraw = true;
            }
            // Both branches end here, so every call draws colorBuffer2 full-screen under the stage
            // and items.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            spriteBatch.Draw(colorBuffer2, Vector2.Zero, Color.White);
            spriteBatch.End();
        }

        public void DebugSwitch()
        {
            debugView = !debugView;
        }

        public void Update(Vector2 target)
        {
            if (scenario != null)
            {
                scenario.Update();
            }
            items.Update(target);
        }

        public Vector3 Center()
        {
            if (scenario != null)
            {
                return scenario.Center();
            }
            return Vector3.Zero;
        }

        public int Items
        {
            // Returns the item count held by the items object.
            get { return items.count; }
        }

        public Vector2 AvatarInitialPosition(Vector2[] invalid)
        {
            Vector2 p = Vector2.Zero;
            Random r = new Random();
            bool isFree = false;
            // With no stage loaded, the result is the zero vector.
            if (scenario == null) return p;
            do
            {
                // The stage supplies one of 4 slots, indices 0 to 3. The loop draws again until
                // the chosen slot is at least 1.5 SCALE from every point in invalid. For example,
                // on the training stage, a pick of (-4 SCALE, -4 SCALE) is rejected if invalid
                // contains that same point. An empty invalid array accepts the first pick.
                p = scenario.AvatarInitialPosition(r.Next(4));
                isFree = true;
                for (int i = 0; i < invalid.Length; i++)
                {
                    float d = (p - invalid[i]).Length();
                    if (d < 1.5f * Scenario.SCALE)
                    {
                        isFree = false;
                        break;
                    }
                }
            }
            while (!isFree);

            return p;
        }
        
    }
}
