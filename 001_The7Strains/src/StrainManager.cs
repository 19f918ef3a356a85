/*
 * Owns the strains of all seven levels: their art, their physics objects, where they are placed,
 * their per-frame update, drawing and removal. LoadContent fills per-level texture and frame-size
 * lists, which the texture getters index by level. CacheGeometries can pre-build disabled physics
 * objects into one pool per level. StrainFactory takes an object from the level's pool, enables
 * it, hooks its collision event, looks for a free spot on the board and queues the strain,
 * counting it in NumberOfStrains. Update merges queued strains into the live list; for dead or
 * reset strains it disables their physics, returns the object to its pool and lowers the count.
 */
#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
#endregion

namespace The7Strains
{
    /// <summary>
    /// This game asset controls the creation and management of strains.
    /// </summary>
    public class StrainManager : GameAssetManager
    {
        public int RandomNumberSeed { get; set; }

        /// <summary>
        /// Must be assigned before StrainFactory is called without a position. That path adds each
        /// player's dead zone to the board's temporary dead zones, so new strains are not placed on
        /// top of a player.
        /// </summary>
        public PlayerGameAsset[] Players;
        public RockGameAsset[] Rocks;

        /// <summary>
        /// Live count per level, indexed by the level cast to int, so casts must fall in 0 to 6.
        /// StrainFactory increments it as soon as a strain is queued, and Update decrements it when
        /// a dead or reset strain is removed, so queued strains are counted before they join the
        /// strains list.
        /// </summary>
        public int[] NumberOfStrains = new int[7] { 0, 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// The strains that are updated, drawn and alerted. Update changes this list only after its
        /// own foreach ends, because a List throws if it is modified while being enumerated. New
        /// strains and departing strains therefore wait in the two lists below.
        /// </summary>
        List<StrainGameAsset> strains = new List<StrainGameAsset>();
            public int StrainCount { get { return strains.Count; } }
        List<StrainGameAsset> strainsToAdd = new List<StrainGameAsset>();
        List<StrainGameAsset> strainsToRemove = new List<StrainGameAsset>();

        /// <summary>
        /// Parallel lists filled by LoadContent in order: index 0 gets the assets numbered 1 and
        /// index 6 those numbered 7. frameWidth and frameHeight hold the frame size handed out with
        /// the strain texture of the same index.
        /// </summary>
        List<Texture2D> strainPuffTextures = new List<Texture2D>();
        List<Texture2D> strainTextures = new List<Texture2D>();
        List<int> frameWidth = new List<int>();
        List<int> frameHeight = new List<int>();

        List<Texture2D> strainDeathTextures = new List<Texture2D>();
        List<int> frameDeathWidth = new List<int>();
        List<int> frameDeathHeight = new List<int>();

        /// <summary>
        /// Scratch list rebuilt by the StrainTempDeadZones getter. Random placement in
        /// StrainFactory passes its current contents to the board, so it holds whatever that getter
        /// last gathered, or nothing if the getter was never read.
        /// </summary>
        List<DeadZone> tempDeadZones = new List<DeadZone>();

        Texture2D[] surprisedStrain = new Texture2D[7];

        /// <summary>
        /// One pool per level. Circle radius and offset differ by level, so a pooled object is only
        /// reused by strains of the level it was built for.
        /// </summary>
        Pool<PhysicalObject> levelOneStrains = new Pool<PhysicalObject>();
        Pool<PhysicalObject> levelTwoStrains = new Pool<PhysicalObject>();
        Pool<PhysicalObject> levelThreeStrains = new Pool<PhysicalObject>();
        Pool<PhysicalObject> levelFourStrains = new Pool<PhysicalObject>();
        Pool<PhysicalObject> levelFiveStrains = new Pool<PhysicalObject>();
        Pool<PhysicalObject> levelSixStrains = new Pool<PhysicalObject>();
        Pool<PhysicalObject> levelSevenStrains = new Pool<PhysicalObject>();

        /// <summary>
        /// Read only at the start of the first StrainFactory overload.
        /// </summary>
        public int GameStrainLimit = 230;
        
        public StrainManager(Game game, GameBoard gameBoard, GameOptions gameOptions)
            : base(game, gameBoard, gameOptions)
        {
        }

        /// <summary>
        /// Appends each level's textures and frame sizes strictly in the order 1 to 7. The getters
        /// below index these lists by level, so they must not be called before this runs, and a new
        /// level's assets must be appended at the position matching its index.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            strainPuffTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousPuff1"));
            strainTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain1"));
            frameWidth.Add(12);
            frameHeight.Add(15);

            strainDeathTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain1Death"));
            frameDeathWidth.Add(14);
            frameDeathHeight.Add(12);

            surprisedStrain[0] = Content.Load<Texture2D>("Images/Strains/SurprisedStrain1");
            
            strainPuffTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousPuff2"));
            strainTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain2"));
            frameWidth.Add(14);
            frameHeight.Add(17);

            strainDeathTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain2Death"));
            frameDeathWidth.Add(15);
            frameDeathHeight.Add(14);

            surprisedStrain[1] = Content.Load<Texture2D>("Images/Strains/SurprisedStrain2");
            
            strainPuffTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousPuff3"));
            strainTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain3"));
            frameWidth.Add(14);
            frameHeight.Add(17);

            strainDeathTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain3Death"));
            frameDeathWidth.Add(15);
            frameDeathHeight.Add(14);

            surprisedStrain[2] = Content.Load<Texture2D>("Images/Strains/SurprisedStrain3");
            
            strainPuffTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousPuff4"));
            strainTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain4"));
            frameWidth.Add(17);
            frameHeight.Add(21);

            strainDeathTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain4Death"));
            frameDeathWidth.Add(19);
            frameDeathHeight.Add(17);

            surprisedStrain[3] = Content.Load<Texture2D>("Images/Strains/SurprisedStrain4");
            
            strainPuffTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousPuff5"));
            strainTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain5"));
            frameWidth.Add(17);
            frameHeight.Add(21);

            strainDeathTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain5Death"));
            frameDeathWidth.Add(19);
            frameDeathHeight.Add(17);

            surprisedStrain[4] = Content.Load<Texture2D>("Images/Strains/SurprisedStrain5");
            
            strainPuffTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousPuff6"));
            strainTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain6"));
            frameWidth.Add(17);
            frameHeight.Add(21);

            strainDeathTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain6Death"));
            frameDeathWidth.Add(19);
            frameDeathHeight.Add(17);

            surprisedStrain[5] = Content.Load<Texture2D>("Images/Strains/SurprisedStrain6");
            
            strainPuffTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousPuff7"));
            strainTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain7"));
            frameWidth.Add(21);
            frameHeight.Add(26);

            strainDeathTextures.Add(Content.Load<Texture2D>("Images/Strains/InfectiousStrain7Death"));
            frameDeathWidth.Add(22);
            frameDeathHeight.Add(21);

            surprisedStrain[6] = Content.Load<Texture2D>("Images/Strains/SurprisedStrain7");
        }

        /// <summary>
        /// Works in three phases per frame. It updates living strains and collects dead ones, then
        /// merges strains queued by StrainFactory, then tears down the collected ones. Strains
        /// merged here are first updated on the following call.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            foreach (StrainGameAsset Strain in strains)
            {
                if (Strain.StrainState == StrainState.Dead)
                {
                    // The Contains check keeps a dead strain queued only once even if ResetStrains
                    // already queued it. A second entry would decrement NumberOfStrains twice and
                    // put the same physics object into the pool twice.
                    if (!strainsToRemove.Contains(Strain))
                        strainsToRemove.Add(Strain);
                }
                else
                {
                    Strain.Update(gameTime);
                }
            }

            // Strains queued by StrainFactory, including any queued while the loop above ran, join
            // the list only here, after enumeration has finished.
            foreach (StrainGameAsset Strain in strainsToAdd)
            {
                strains.Add(Strain);
            }
            strainsToAdd.Clear();

            foreach (StrainGameAsset Strain in strainsToRemove)
            {
                // Each departing strain is unhooked from its collision event, has its dynamics
                // reset and is disabled, so its physics object stays disabled until StrainFactory
                // enables it again. The level check then returns the object to the pool of the
                // level it was built for.
                Strain.PhysicalObject.Geometry.OnCollision -= Strain.OnCollision;
                Strain.PhysicalObject.Body.ResetDynamics();
                Strain.PhysicalObject.Body.Enabled = false;
                Strain.PhysicalObject.Geometry.CollisionEnabled = false;
                // Balances the increment made when StrainFactory queued this strain.
                NumberOfStrains[(int)Strain.StrainLevel]--;
                if (Strain.StrainLevel == StrainLevel.One)
                {
                    levelOneStrains.Insert(Strain.PhysicalObject);
                }
                else if (Strain.StrainLevel == StrainLevel.Two)
                {
                    levelTwoStrains.Insert(Strain.PhysicalObject);
                }
                else if (Strain.StrainLevel == StrainLevel.Three)
                {
                    levelThreeStrains.Insert(Strain.PhysicalObject);
                }
                else if (Strain.StrainLevel == StrainLevel.Four)
                {
                    levelFourStrains.Insert(Strain.PhysicalObject);
                }
                else if (Strain.StrainLevel == StrainLevel.Five)
                {
                    levelFiveStrains.Insert(Strain.PhysicalObject);
                }
                else if (Strain.StrainLevel == StrainLevel.Six)
                {
                    levelSixStrains.Insert(Strain.PhysicalObject);
                }
                else if (Strain.StrainLevel == StrainLevel.Seven)
                {
                    levelSevenStrains.Insert(Strain.PhysicalObject);
                }
                strains.Remove(Strain);
            }
            strainsToRemove.Clear();

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws only merged strains; any still waiting in strainsToAdd are not drawn.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            foreach (StrainGameAsset Strain in strains)
            {
                Strain.Draw(spriteBatch);
            }

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Pre-builds quantity disabled physics objects into the pool of the given level, so
        /// StrainFactory can reuse them instead of building them during play. Returns false and
        /// builds nothing when there is no physics simulator. A quantity of zero or less builds
        /// nothing but still returns true.
        /// </summary>
        public bool CacheGeometries(StrainLevel level, int quantity)
        {
            if (!HasPhysicsSimulator)
                return false;

            for (int i = 0; i < quantity; i++)
            {
                if (level == StrainLevel.One)
                {
                    levelOneStrains.Insert(ConstructGeometry(level));
                }
                else if (level == StrainLevel.Two)
                {
                    levelTwoStrains.Insert(ConstructGeometry(level));
                }
                else if (level == StrainLevel.Three)
                {
                    levelThreeStrains.Insert(ConstructGeometry(level));
                }
                else if (level == StrainLevel.Four)
                {
                    levelFourStrains.Insert(ConstructGeometry(level));
                }
                else if (level == StrainLevel.Five)
                {
                    levelFiveStrains.Insert(ConstructGeometry(level));
                }
                else if (level == StrainLevel.Six)
                {
                    levelSixStrains.Insert(ConstructGeometry(level));
                }
                else if (level == StrainLevel.Seven)
                {
                    levelSevenStrains.Insert(ConstructGeometry(level));
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one circle body and a circle geometry with the same radius, attached to the body
        /// with an offset. Radius grows with level: 5 for One, 6 for Two and Three, 7.5 for Four to
        /// Six and 9.5 for Seven. The offset is (0, -1.5) for levels One to Three, (0, -3) for Four
        /// to Six and (0, -2.5) for Seven.
        /// </summary>
        PhysicalObject ConstructGeometry(StrainLevel level)
        {
            PhysicalObject physicalObject = new PhysicalObject();
            if (level == StrainLevel.One)
            {
                physicalObject.Body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(physicsSimulator, 5, 1);
                physicalObject.Geometry = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(physicsSimulator, physicalObject.Body, 5, 6, new Vector2(0, -1.5f), 0, 0);

            }
            else if (level == StrainLevel.Two)
            {
                physicalObject.Body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(physicsSimulator, 6, 1);
                physicalObject.Geometry = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(physicsSimulator, physicalObject.Body, 6, 6, new Vector2(0, -1.5f), 0, 0);
            }
            else if (level == StrainLevel.Three)
            {
                physicalObject.Body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(physicsSimulator, 6, 1);
                physicalObject.Geometry = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(physicsSimulator, physicalObject.Body, 6, 6, new Vector2(0, -1.5f), 0, 0);
            }
            else if (level == StrainLevel.Four)
            {
                physicalObject.Body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(physicsSimulator, 7.5f, 1);
                physicalObject.Geometry = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(physicsSimulator, physicalObject.Body, 7.5f, 6, new Vector2(0, -3f), 0, 0);
            }
            else if (level == StrainLevel.Five)
            {
                physicalObject.Body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(physicsSimulator, 7.5f, 1);
                physicalObject.Geometry = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(physicsSimulator, physicalObject.Body, 7.5f, 6, new Vector2(0, -3f), 0, 0);
            }
            else if (level == StrainLevel.Six)
            {
                physicalObject.Body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(physicsSimulator, 7.5f, 1);
                physicalObject.Geometry = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(physicsSimulator, physicalObject.Body, 7.5f, 6, new Vector2(0, -3f), 0, 0);
            }
            else if (level == StrainLevel.Seven)
            {
                physicalObject.Body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateCircleBody(physicsSimulator, 9.5f, 1);
                physicalObject.Geometry = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance.CreateCircleGeom(physicsSimulator, physicalObject.Body, 9.5f, 6, new Vector2(0, -2.5f), 0, 0);
            }
            // New objects start disabled, so pooled objects stay inert until StrainFactory enables
            // them. Setting IsInitialized marks the object as built, so StrainFactory does not
            // rebuild it.
            physicalObject.Body.Enabled = false;
            physicalObject.Geometry.CollisionEnabled = false;
            physicalObject.IsInitialized = true;

            return physicalObject;
        }

        /// <summary>
        /// This method can be called using quantities or a given position. It does not, however, support both at the same time, so all given positions will be ignored when quantities are used.
        /// </summary>
        /// <param name="level">The level of strain that needs to be crated</param>
        /// <param name="quantity">The number of objects to produce (Not used when a position is given)</param>
        /// <param name="tryForPosition">The position in which to attempt to place the strain.</param>
        /// <returns>This method returns the last strain created or null. STOPS WHEN STRAIN LIMIT IS REACHED</returns>
        public StrainGameAsset StrainFactory(StrainLevel level, int quantity, Vector2? tryForPosition)
        {
            // Checked once, only against strains already merged into the list. Strains waiting in
            // strainsToAdd and those this call will create are not counted: with 229 merged
            // strains and a quantity of 5, all five are still created, giving 234.
            if (strains.Count >= GameStrainLimit)
                return null;

            StrainGameAsset lastStrain = null;
            // Each pass builds one strain. When a position is given, every pass starts its search
            // from that same point.
            for (int i = 0; i < quantity; i++)
            {
                PhysicalObject physicalObject = null;
                if (level == StrainLevel.One)
                {
                    physicalObject = levelOneStrains.Fetch();
                }
                else if (level == StrainLevel.Two)
                {
                    physicalObject = levelTwoStrains.Fetch();
                }
                else if (level == StrainLevel.Three)
                {
                    physicalObject = levelThreeStrains.Fetch();
                }
                else if (level == StrainLevel.Four)
                {
                    physicalObject = levelFourStrains.Fetch();
                }
                else if (level == StrainLevel.Five)
                {
                    physicalObject = levelFiveStrains.Fetch();
                }
                else if (level == StrainLevel.Six)
                {
                    physicalObject = levelSixStrains.Fetch();
                }
                else if (level == StrainLevel.Seven)
                {
                    physicalObject = levelSevenStrains.Fetch();
                }
                // An object from the pool whose IsInitialized is false is replaced by a freshly
                // built one before it is enabled below.
                if (!physicalObject.IsInitialized)
                    physicalObject = ConstructGeometry(level);
                lastStrain = new StrainGameAsset(this, level, physicalObject);
                lastStrain.PhysicalObject.Body.Enabled = true;
                lastStrain.PhysicalObject.Geometry.CollisionEnabled = true;
                lastStrain.PhysicalObject.Geometry.OnCollision += lastStrain.OnCollision;
                // Tag links the geometry back to its strain, so the owning strain can be found
                // from the geometry alone.
                lastStrain.PhysicalObject.Geometry.Tag = lastStrain;
                lastStrain.SurprisedStrain = surprisedStrain[(int)level];

                Vector2 tryPosition;
                DeadZone deadZone = lastStrain.DeadZone;
                // With a position, the search tries offsets that step 2 left and 2 down each time:
                // (0,0), (-2,2), (-4,4) and so on. When the check at (-20,20), the eleventh,
                // fails, tryCount is 10 and the call gives up.
                if (tryForPosition.HasValue)
                {
                    int tryCount = 0;
                    Vector2 lastTempPosition = Vector2.Zero;
                    while (true)
                    {
                        if (GameBoard.CheckForValidTempPosition(tryForPosition.Value + lastTempPosition, deadZone.Radius))
                        {
                            tryPosition = tryForPosition.Value + lastTempPosition;
                            break;
                        }
                        lastTempPosition = new Vector2(lastTempPosition.X - 2f, lastTempPosition.Y + 2f);
                        
                        if (tryCount >= 10)
                        {
                            // Undoes the enabling and the event hookup done above, then returns
                            // null. Strains queued by earlier passes of this same call stay queued
                            // and counted.
                            lastStrain.PhysicalObject.Body.Enabled = false;
                            lastStrain.PhysicalObject.Geometry.CollisionEnabled = false;
                            lastStrain.PhysicalObject.Geometry.OnCollision -= lastStrain.OnCollision;
                            return null;
                        }
                        tryCount++;
                    }
                }
                else
                {
                    // Hands the board the contents of tempDeadZones, then adds every player's dead
                    // zone to the board's TempDeadZones list before sampling.
                    GameBoard.UpdateTempDeadZones(tempDeadZones.ToArray());

                    //Add player deadzones
                    foreach (PlayerGameAsset player in Players)
                    {
                        GameBoard.TempDeadZones.Add(player.DeadZone);
                    }

                    int tryCount = 0;
                    do
                    {
                        // Picks a random point that keeps a margin of about 10 from each board
                        // edge.
                        tryPosition = new Vector2(randomNumber.Next(10, GameBoard.Width - 10),
                            randomNumber.Next(10, GameBoard.Height - 10));

                        // A point must pass both board checks. After ten failed samples the call
                        // ends with null, undoing the setup the same way as the positioned branch.
                        if (GameBoard.CheckForValidPosition(tryPosition, deadZone.Radius) &&
                            GameBoard.CheckForValidTempPosition(tryPosition, deadZone.Radius))
                        {
                            break;
                        }
                        else
                        {
                            tryCount++;
                            if (tryCount >= 10)
                            {
                                lastStrain.PhysicalObject.Body.Enabled = false;
                                lastStrain.PhysicalObject.Geometry.CollisionEnabled = false;
                                lastStrain.PhysicalObject.Geometry.OnCollision -= lastStrain.OnCollision;
                                return null;
                            }
                        }
                    } while (true);
                }

                lastStrain.Position = tryPosition;
                lastStrain.AIState = AIState.FindingWanderingPoint;

                // Adding the new strain's own zone lets later passes of the same call avoid
                // placing a strain on top of it.
                GameBoard.TempDeadZones.Add(lastStrain.DeadZone);

                // The strain is queued rather than added to strains, so the list never changes
                // while Update may be enumerating it. Update merges it on its next run.
                strainsToAdd.Add(lastStrain);

                NumberOfStrains[(int)lastStrain.StrainLevel]++;
            }
            // Returns only the strain from the last pass; earlier strains from this call can be
            // reached only through the manager's lists.
            return lastStrain;
        }

        /// <summary>
        /// This method can be called using quantities or a given position. It does not, however, support both at the same time, so all given positions will be ignored when quantities are used.
        /// </summary>
        /// <param name="level">The level of strain that needs to be crated</param>
        /// <param name="quantity">The number of objects to produce (Not used when a position is given)</param>
        /// <param name="tryForPosition">The position in which to attempt to place the strain.</param>
        /// <param name="handleAIData">TRUE to morph a created level four strain into its level four behaviour.</param>
        /// <returns>TRUE if a level four strain was created and morphed.</returns>
        public bool StrainFactory(StrainLevel level, int quantity, Vector2? tryForPosition, bool handleAIData)
        {
            // Acts only for level Four with handleAIData set; any other combination creates
            // nothing and returns false. MorphToStrain is applied only to the last strain created.
            // False is also returned when the inner call gave null, even if earlier passes already
            // queued strains.
            if (handleAIData && level == StrainLevel.Four)
            {
                StrainGameAsset strain = StrainFactory(level, quantity, tryForPosition);
                if (strain != null)
                {
                    strain.MorphToStrain(StrainLevel.Four);
                    return true;
                }
            }
            return false;
        }

        public void PuffTextureInformation(StrainLevel level, ref Texture2D texture, ref int frameWidth, ref int frameHeight)
        {
            // Unlike the other two getters, the puff frame is the whole texture, taken from its
            // own width and height.
            texture = strainPuffTextures[(int)level];
            frameWidth = strainPuffTextures[(int)level].Width;
            frameHeight = strainPuffTextures[(int)level].Height;
        }

        public void StrainTextureInformation(StrainLevel level, ref Texture2D texture, ref int frameWidth, ref int frameHeight)
        {
            texture = strainTextures[(int)level];
            frameWidth = this.frameWidth[(int)level];
            frameHeight = this.frameHeight[(int)level];
        }

        public void StrainDeathTextureInformation(StrainLevel level, ref Texture2D texture, ref int frameWidth, ref int frameHeight)
        {
            texture = strainDeathTextures[(int)level];
            frameWidth = frameDeathWidth[(int)level];
            frameHeight = frameDeathHeight[(int)level];
        }

        /// <summary>
        /// Rebuilds the shared tempDeadZones list from merged strains on every read and returns a
        /// new array. The list left behind is also what StrainFactory's random placement passes to
        /// the board.
        /// </summary>
        public DeadZone[] StrainTempDeadZones
        {
            get
            {
                tempDeadZones.Clear();
                foreach (StrainGameAsset Strain in strains)
                {
                    tempDeadZones.Add(Strain.DeadZone);
                }

                return tempDeadZones.ToArray();
            }
        }

        /// <summary>
        /// Only queues removal: strains leave the list, lose their physics and return to their
        /// pools on the next Update. Strains still waiting in strainsToAdd are not queued and will
        /// join the list.
        /// </summary>
        public void ResetStrains()
        {
            strainsToRemove.AddRange(this.strains);
        }

        /// <summary>
        /// Alerts every merged strain within 400 units of the position, inclusive; strains still
        /// queued are skipped.
        /// </summary>
        public void AlertStrains(Vector2 position)
        {
            foreach (StrainGameAsset Strain in strains)
            {
                if (Vector2.Distance(position, Strain.Position) <= 400)
                {
                    Strain.Alert();
                }
            }
        }
    }
}
