/*
 * Runs a tree-decorating screen where the player steers a cursor, picks ornaments or tinsel out of
 * an OrnamentBox, and places them on a tree image, with placed decorations living in a shared
 * PhysicsSimulator. Update first polls for a storage device, loads tree slot 1 once it arrives and
 * then pauses for LOAD_WAIT milliseconds. After that it moves held items with the cursor and steps
 * the physics each frame, while HandleInput turns button presses into grab, drop, tinsel, remove
 * and scale actions. Switching trees goes through LoadTree, which hides every decoration so Update
 * can reload once they are hidden or a timeout runs out. Saving and loading pass through a Tree
 * object that stores positions relative to the tree sprite, and m_bHasChanged records edits made
 * since the last load or save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Renderer;
using FarseerGames.FarseerPhysics;
using TreeDecorator;
namespace Screens
{
    /// <summary>
    /// Whether the cursor is on the tree is decided by the alpha of the tree texture's pixels, so
    /// placement follows the drawn shape of the tree rather than its bounding box.
    /// </summary>
    class TreeDecoratorScreen : Screen
    {
        /// <summary>
        /// Radius, in screen-position units, around the cursor inside which cursor motion pushes
        /// dangling ornaments.
        /// </summary>
        private const float WIND_DIST = 100f;
        /// <summary>
        /// Multiplier applied to both the wind impulse and the gust strength used for chimes.
        /// </summary>
        private const float WIND_POW = 1f;
        /// <summary>
        /// Caps on strand count and on total segments across all strands, both checked in
        /// TinselAction before a new strand starts.
        /// </summary>
        private const int MAX_TINSELS = 40;
        private const int MAX_TINSELS_SEGMENTS = 400;
        /// <summary>
        /// Checked in DropActiveOrnament; at this count a drop plays the fail sound instead.
        /// </summary>
        private const int MAX_ORNAMENTS = 200;
        /// <summary>
        /// Milliseconds to pause after the first load, counted down by ElapsedMilli in Update.
        /// </summary>
        private const int LOAD_WAIT = 1000;
        /// <summary>
        /// Depth step added after each placed ornament or strand, so later decorations get larger
        /// depth values than earlier ones.
        /// </summary>
        private const float DECOR_DEPTH_ADD = 0.001f;
        /// <summary>
        /// Gust threshold above which a dangling ornament chimes.
        /// </summary>
        private const float CHIME_POW = 0.3f;
        /// <summary>
        /// Milliseconds LoadTree waits for the hide animations before reloading anyway.
        /// </summary>
        private const int FORCE_TIME = 10000;

        /// <summary>
        /// Reset to FORCE_TIME by LoadTree and counted down only while m_bLoading is set.
        /// </summary>
        private int m_iForceTimer;

        private OrnamentBox box;
        private RenderSprite m_bg;
        private RenderSprite m_tree;
        private List<Ornament> m_ornaments;
        private List<Tinsel> m_tinsels;
        private RenderSprite m_cursor;
        private RenderSprite m_cursorDark;
        private RenderSprite m_cursorLight;
        private Ornament m_heldOrnament;
        private Tinsel m_heldTinsel;
        /// <summary>
        /// Copy of the tree texture's pixels, read once in the constructor and indexed row by row
        /// in IsCursorOnTree.
        /// </summary>
        private Color[] m_treeColorData;
        List<ButtonHelper> m_helpers;
        private RenderSprite screenSprite;

        private PhysicsSimulator m_simulation;

        /// <summary>
        /// Stays true until the storage device has been retrieved; while set, HandleInput ignores
        /// input and Update does nothing except poll the device.
        /// </summary>
        private bool m_bIsLoadingStorageData;
        private int m_iLoadWait;

        /// <summary>
        /// Set by LoadTree; while true, input is ignored and Update reloads slot m_iLoadNum once
        /// the decorations have hidden.
        /// </summary>
        private bool m_bLoading;
        private int m_iLoadNum;

        /// <summary>
        /// Ornament depths start at 1.0 and tinsel depths at 0.0, each growing by DECOR_DEPTH_ADD
        /// per placement; LoadPreMadeOrnaments resets both.
        /// </summary>
        private float m_fOrnamentDepth;
        private float m_fTinselDepth;

        /// <summary>
        /// Set by placing, locking or removing decorations and cleared by every load and save.
        /// </summary>
        private bool m_bHasChanged;

        /// <summary>
        /// Dangling ornaments that have already chimed during the current gust; an ornament leaves
        /// the list when its gust drops or the cursor moves out of range, so each gust chimes once.
        /// The list holds at most 20.
        /// </summary>
        private List<Ornament> m_ChimedOrnaments;
        private List<SoundEffect> m_chimes;
        private SoundEffect m_failSound;


        public TreeDecoratorScreen(PhysicsSimulator simulation)
            : base(false, false, false)
        {
          
            m_helpers = new List<ButtonHelper>();
            m_iForceTimer = FORCE_TIME;

            screenSprite = SpriteManager.GetSprite("images/blankSquare", new Vector2(0, 0), -9.5f);
            screenSprite.Alpha = 0.1f;
            m_ChimedOrnaments = new List<Ornament>();
      
            m_chimes = new List<SoundEffect>();
            m_chimes.Add(SoundManager.GetSoundEffect("sounds/chimes/chime1"));
            m_chimes.Add(SoundManager.GetSoundEffect("sounds/chimes/chime2"));
            m_chimes.Add(SoundManager.GetSoundEffect("sounds/chimes/chime3"));

            m_failSound = SoundManager.GetSoundEffect("sounds/pfrt");
            m_bHasChanged = false;

            m_fOrnamentDepth = 1.0f;
            m_fTinselDepth = 0.0f;

            m_bLoading = false;
            m_iLoadNum = 1;

            m_bIsLoadingStorageData = true;

            m_simulation = simulation;

            box = new OrnamentBox(m_simulation);

            m_bg = SpriteManager.GetSprite("images/treeDecorator/treeBg", SceneRenderer.GetScreenDim() / 2, -10);
            m_tree = SpriteManager.GetSprite("images/treeDecorator/tree", SceneRenderer.GetScreenDim() / 2, -9);

            // The array is sized from the sprite's SurfaceScale width times height and filled from
            // the texture, giving a row-major pixel lookup.
            m_treeColorData = new Color[(int)(m_tree.SurfaceScale.X * m_tree.SurfaceScale.Y)];
            m_tree.Texture.GetData<Color>(m_treeColorData);

            m_cursorDark = SpriteManager.GetSprite("images/cursorDark", SceneRenderer.GetScreenDim() / 2, 1000);
            // Both cursor sprites get the same origin, so when MoveCursor swaps one for the other
            // at the same position, the image does not jump.
            m_cursorDark.Origin = -new Vector2(20, 20);
            m_cursorLight = SpriteManager.GetSprite("images/cursor", SceneRenderer.GetScreenDim() / 2, 1000);
            m_cursorLight.Origin = -new Vector2(20, 20);

            m_cursor = m_cursorDark;

            m_heldOrnament = null;
            m_heldTinsel = null;

            m_ornaments = new List<Ornament>();

            m_tinsels = new List<Tinsel>();

            SetHelpers();

        }
        /// <summary>
        /// Adds the single back-button hint the first time it runs; every later call finds the list
        /// non-empty and does nothing.
        /// </summary>
        public void SetHelpers()
        {
            if (m_helpers.Count == 0)
            {
                
                Vector2 position;
                Rectangle safeArea = SceneRenderer.GetScreenSafeArea();
                

   

                // Anchored to the bottom-right of the safe area, 285 units in from its right edge.
                position = new Vector2(safeArea.Right - 285, SceneRenderer.GetScreenSafeArea().Bottom- 16); 
                m_helpers.Add(new ButtonHelper("images/Buttons/Back", "Back - Show Controls", position));
                         
                

            }
        }

        public bool HasChangedSinceLastSave()
        {
            return m_bHasChanged;
        }

        /// <summary>
        /// Always empties the tree and resets both depth counters first. Only an index above zero
        /// then reads a saved definition, so ClearTree's -1 leaves the tree empty.
        /// </summary>
        private void LoadPreMadeOrnaments(StorageDevice d, int index)
        {
            foreach (Ornament o in m_ornaments)
            {
                o.Clear();
            }
            m_ornaments.Clear();

            foreach (Tinsel t in m_tinsels)
            {
                t.Clear();
            }
            m_tinsels.Clear();
            m_fOrnamentDepth = 1.0f;
            m_fTinselDepth = 0.0f;
            if (index > 0)
            {
                Tree tree = new Tree();


                // With no connected device the file is never read, and the loops below build
                // decorations from the freshly made Tree.
                if (d != null && d.IsConnected)
                {
                    try
                    {
                        StorageContainer container = d.OpenContainer("ChristmasTreeStorage");


                        string filename = Path.Combine(container.Path, "treeDefinition" + index + ".sav");

                        // If the slot's file is missing, LoadData is skipped and the Tree keeps
                        // whatever it holds when newly constructed.
                        if (File.Exists(filename))
                        {
                            tree.LoadData(d, container, index);
                        }

                        container.Dispose();
                    }
                    catch (Exception)
                    {
                        m_bHasChanged = false;
                        return;
                    }
                }

                int count = tree.GetOrnamentCount();
                for (int i = 0; i < count; i++)
                {
                    // Saved positions are relative to the tree sprite, so the tree's current
                    // position is added back.
                    m_ornaments.Add(new Ornament(tree.GetOrnamentId(i), m_tree.Position + tree.GetOrnamentPos(i), m_fOrnamentDepth,tree.GetOrnamentScale(i), m_simulation));
                    if (!tree.GetOrnamentMode(i))
                    {
                        // Non-dangling ornaments are lifted by half their grown height, the same
                        // offset DropActiveOrnament applies when placing them.
                        m_ornaments.Last().Position = m_tree.Position + tree.GetOrnamentPos(i) - new Vector2(0, m_ornaments.Last().GrowSize().Y / 2);
                    }
                    m_ornaments.Last().DangleMode = tree.GetOrnamentMode(i);
                    
                   
                    m_ornaments.Last().Show();
                    m_fOrnamentDepth += DECOR_DEPTH_ADD;
                }

                int tcount = tree.GetTinselCount();
                for (int i = 0; i < tcount; i++)
                {
                    // Each strand is rebuilt with both its start and its end point, unlike
                    // TinselAction, which starts a strand from one point and locks its end later.
                    m_tinsels.Add(new Tinsel(tree.GetTinselId(i), m_tree.Position + tree.GetTinselStart(i), m_fTinselDepth, m_simulation,m_tree.Position + tree.GetTinselEnd(i)));
                    m_tinsels.Last().Show();
                    m_fTinselDepth += DECOR_DEPTH_ADD;
                }
            }

            m_bHasChanged = false;
        }

        /// <summary>
        /// Registers every ornament, and only locked strands, with positions taken relative to the
        /// tree sprite, then writes slot i.
        /// </summary>
        public void SaveOrnaments(StorageDevice d, int i)
        {
            Tree tree = new Tree();

            foreach (Ornament o in m_ornaments)
            {
                tree.RegisterOrnament(o, m_tree.Position);
            }
            foreach (Tinsel t in m_tinsels)
            {
                // A strand still following the cursor is not saved.
                if (t.Locked())
                {
                    tree.RegisterTinsel(t, m_tree.Position);
                }
            }

            if (d != null && d.IsConnected)
            {
                tree.SaveData(d, i);
            }

            // The flag is cleared even when no device is connected and nothing was written.
            m_bHasChanged = false;
        }

        public override void Draw(TimeTracker gameTime)
        {
            
            foreach (ButtonHelper h in m_helpers)
            {
                h.Draw(gameTime);
            }

            box.Draw(gameTime);

            m_bg.Draw(gameTime);

            m_tree.Draw(gameTime);

            foreach (Ornament o in m_ornaments)
            {
                o.Draw(gameTime);
            }

            foreach (Tinsel t in m_tinsels)
            {
                // The last strand is skipped only when it is unlocked and the box is neither fully
                // shown nor switching pages, so a half-drawn strand disappears while the box is
                // away.
                if (t != m_tinsels.Last() || t.Locked() || box.IsFullyShown() || box.IsSwitchingPages())
                {
                    t.Draw(gameTime);
                }
            }

            if (box.IsFullyShown() || box.IsSwitchingPages())
            {
            

                // The cursor and held items are drawn only while this screen is on top of the
                // screen stack, so overlays such as pause or controls hide them.
                if (ChristmasCombo.Game1.PeekScreen() == this)
                {
                    m_cursor.Draw(gameTime);

                    if (m_heldOrnament != null)
                    {
                        m_heldOrnament.Draw(gameTime);
                    }

                    if (m_heldTinsel != null)
                    {
                        m_heldTinsel.Draw(gameTime);
                    }

                }
                
            }
        }

        public OrnamentBox GetBox()
        {
            return box;
        }

        /// <summary>
        /// Ignores all input while the initial storage load or a LoadTree reload is pending.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            if (!m_bIsLoadingStorageData && !m_bLoading)
            {
                // Cursor movement and decoration actions work only while the box is fully shown or
                // changing pages.
                if (box.IsFullyShown() || box.IsSwitchingPages())
                {
                    MoveCursor(gameTime);

                    if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                    {
                        // Order matters: grabbing first replaces the held item when the cursor is
                        // over the box, then dropping places a held ornament if the cursor is on
                        // the tree, then the tinsel step starts or closes a strand.
                        GrabAvailableOrnament();
                        DropActiveOrnament();
                        TinselAction();

                        SetHelpers();
                    }
                    if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                    {
                        // B first cancels whatever is held and throws away an unfinished strand;
                        // only with empty hands does it remove a decoration under the cursor.
                        if (m_heldOrnament != null || m_heldTinsel != null)
                        {
                            m_heldOrnament = null;
                            if (m_tinsels.Count > 0 && !m_tinsels.Last().Locked())
                            {
                                m_tinsels.Last().Clear();
                                m_tinsels.Remove(m_tinsels.Last());
                            }
                            m_heldTinsel = null;
                        }
                        else
                        {
                            RemoveAtCursor();
                        }

                        SetHelpers();
                    }

                    if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.LeftShoulder))
                    {
                 
                        box.PrevPage();
                    }
                    if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.RightShoulder))
                    {
                        box.NextPage();
                    }
                    if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.Y) || ControlManager.KeyPressed(Keys.RightShift))
                    {
                        if (m_heldOrnament != null)
                        {
                            m_heldOrnament.DangleMode = !m_heldOrnament.DangleMode;
                        }
                        SetHelpers();
                    }

                    // Scale grows by 0.5 per second while held and is capped at 1, so going from
                    // 0.1 to 1 takes 1.8 seconds.
                    if (ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.RightTrigger)|| ControlManager.KeyHeld(Keys.P))
                    {
                        if (m_heldOrnament != null)
                        {
                            m_heldOrnament.Scale +=gameTime.FractionOfSecond*.5f;
                            if (m_heldOrnament.Scale > 1)
                            {
                                m_heldOrnament.Scale = 1f;
                                SetHelpers();
                            }
                        }
                    }

                    // Shrinks at the same rate, with a floor of 0.1.
                    if (ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.LeftTrigger) || ControlManager.KeyHeld(Keys.O))
                    {
                        if (m_heldOrnament != null)
                        {
                            m_heldOrnament.Scale -= gameTime.FractionOfSecond * .5f;
                            if (m_heldOrnament.Scale < 0.1f)
                            {
                                m_heldOrnament.Scale = .1f;
                                SetHelpers();
                            }
                        }
                    }
                }

                if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.X) || ControlManager.KeyPressed(Keys.Enter))
                {
                    // The toggle acts only when the box is fully hidden or fully shown; a press
                    // during its animation does nothing.
                    if (box.IsFullyHidden())
                    {
                        box.ShowBox();
                    }
                    else if (box.IsFullyShown())
                    {
                        box.HideBox();
                    }
                    SetHelpers();
                }


                if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                {
                    
                    new PauseScreen(m_simulation,this);
                    SetHelpers();
                }

                if(ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex))
                {
                    new ControlsScreen(m_simulation);

                }


            }

        }

        /// <summary>
        /// Only schedules the load: the decorations are hidden now, and Update loads slot i once
        /// they have all hidden or FORCE_TIME milliseconds have passed.
        /// </summary>
        public void LoadTree(int i)
        {
            
            m_iLoadNum = i;
            m_bLoading = true;
            m_iForceTimer = FORCE_TIME;

            HideAllDecorations();
        }
        /// <summary>
        /// Passing -1 makes LoadPreMadeOrnaments skip reading any file, so the reload leaves an
        /// empty tree.
        /// </summary>
        public void ClearTree()
        {
            LoadTree(-1);
        }
        /// <summary>
        /// Removes at most one item per call. Ornaments are searched before tinsel, and each list
        /// from its end, so the most recently placed item under the cursor goes first.
        /// </summary>
        public void RemoveAtCursor()
        {
            Ornament o = null;

            for (int i = m_ornaments.Count - 1; i >= 0; i--)
            {
                if (m_ornaments[i].Touching(m_cursor.Position))
                {
                    o = m_ornaments[i];
                    break;
                }
            }

            if (o != null)
            {
                o.Clear();
                m_ornaments.Remove(o);

                m_bHasChanged = true;

                return;
            }


            Tinsel t = null;
            for (int i = m_tinsels.Count - 1; i >= 0; i--)
            {
                if (m_tinsels[i].Touching(m_cursor.Position))
                {
                    t = m_tinsels[i];
                    break;
                }
            }

            if (t != null)
            {
                t.Clear();
                m_tinsels.Remove(t);

                m_bHasChanged = true;
            }
        }

        /// <summary>
        /// Tinsel is placed in two presses: the first press on the tree starts a strand at the
        /// cursor, whose end Update drags along with the cursor; the next press locks that end if
        /// the end lies on the tree.
        /// </summary>
        public void TinselAction()
        {
            if (m_heldTinsel != null)
            {
                Vector2 position;
                // For a new strand the cursor is tested; for an open strand its current end point
                // is tested.
                if (m_tinsels.Count == 0 || m_tinsels.Last().Locked())
                {
                    position = m_cursor.Position;
                }
                else
                {
                    position = m_tinsels.Last().GetEndPosition();
                }

                if (IsCursorOnTree(position))
                {
                    if (m_tinsels.Count == 0 || m_tinsels.Last().Locked())
                    {
                        // Both caps must hold. For example, 39 strands already totalling 400
                        // segments still fail.
                        if (m_tinsels.Count < MAX_TINSELS && GetTinselSegmentCount() < MAX_TINSELS_SEGMENTS)
                        {
                            // A new strand reuses the held tinsel's graphic, is added to the
                            // simulation and begins unlocked.
                            m_tinsels.Add(new Tinsel(m_heldTinsel.GetGraphicId(), m_cursor.Position, m_fTinselDepth, m_simulation));
                            m_tinsels.Last().Show();
                            m_fTinselDepth += DECOR_DEPTH_ADD;
                        }
                        else // play fail sound
                        {
                            PlayFailSound();
                        }
                    }
                    else
                    {
                        m_tinsels.Last().LockEndPoint();
                        m_bHasChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sums segment counts over every strand in the list, including an unlocked one.
        /// </summary>
        public int GetTinselSegmentCount()
        {
            int count = 0;
            foreach (Tinsel t in m_tinsels)
            {
                count += t.GetNumSegments();
            }
            return count;
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            SetHelpers();
        }

        
        

        /// <summary>
        /// Runs in two phases. First it waits for the storage device. Then, after the load pause,
        /// it handles normal frames: open-strand tracking, box and decoration updates, held-item
        /// placement, pending reloads and the physics step.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (this.m_bIsLoadingStorageData)
            {
                bool isRetrieving;
                StorageDevice d = ChristmasCombo.Game1.GetStorageDevice(out isRetrieving);

                if (!isRetrieving)
                {
                    m_bIsLoadingStorageData = false;

                    // Slot 1 is loaded and the pause started only when a connected device came
                    // back; otherwise normal updating begins on the next frame.
                    if (d != null && d.IsConnected)
                    {
                        LoadPreMadeOrnaments(d, 1);
                        m_iLoadWait =  LOAD_WAIT;
                    }
                }
            }
            else
            {

                // wait time for the load
                if (m_iLoadWait > 0)
                {
                    m_iLoadWait -= gameTime.ElapsedMilli;
                    // Returning here also stops the box and the physics from updating during the
                    // pause.
                    return;
                }

                if ((m_tinsels.Count > 0 && !m_tinsels.Last().Locked()))
                {
                    // Keeps the end of the unfinished strand on the cursor.
                    m_tinsels.Last().MoveEndPoint(m_cursor.Position, -1f);
                }

                box.Update(gameTime);

                foreach (Ornament o in m_ornaments)
                {
                    o.Update(gameTime);
                }

                foreach (Tinsel t in m_tinsels)
                {
                    t.Update(gameTime);
                }


                if (m_heldOrnament != null)
                {
                    m_heldOrnament.Update(gameTime);

               

                    if (m_heldOrnament.DangleMode)
                    {
                        // A dangling held ornament sits below-right of the cursor, offset by 40,40
                        // plus half its size; otherwise it is centred above the cursor, raised by
                        // half its height.
                        m_heldOrnament.Position = m_cursor.Position + new Vector2(40,40) + m_heldOrnament.Sprite.GetRenderSprite().SurfaceScale/2;
                    }
                    else
                    {
                        m_heldOrnament.Position = m_cursor.Position - new Vector2(0, m_heldOrnament.Sprite.GetRenderSprite().SurfaceScale.Y / 2);
                    }
                }

                if (m_heldTinsel != null)
                {
                    m_heldTinsel.Update(gameTime);

                    m_heldTinsel.Position = m_cursor.Position + new Vector2(40, 40) + new Vector2(Tinsel.PIECE_WIDTH, Tinsel.PIECE_HEIGHT) / 2;
                }

                if (m_bLoading)
                {
                    m_iForceTimer -= gameTime.ElapsedMilli;
                    // Reloads once every decoration has hidden, or when the timer runs out. If the
                    // device is still being retrieved, the check repeats next frame and the timer
                    // keeps counting down.
                    if (AllTreeObjectsHidden() || m_iForceTimer < 0)
                    {
                        bool isRetrieving;
                        StorageDevice d = ChristmasCombo.Game1.GetStorageDevice(out isRetrieving);

                        if (!isRetrieving)
                        {
                            LoadPreMadeOrnaments(d, m_iLoadNum);
                            m_bLoading = false;
                        }
                    }
                }

                // The physics advances by this frame's fraction of a second, after decorations and
                // held items have been repositioned.
                m_simulation.Update(gameTime.FractionOfSecond);
            }
        }

        private void HideAllDecorations()
        {
            foreach (Ornament o in m_ornaments)
            {
                o.Hide();
            }
            foreach (Tinsel t in m_tinsels)
            {
                t.Hide();
            }
        }
        /// <summary>
        /// Returns true for an empty tree, because both loops are skipped.
        /// </summary>
        private bool AllTreeObjectsHidden()
        {
            bool result = true;

            foreach (Ornament o in m_ornaments)
            {
                result = result && o.IsFullyHidden();
            }
            foreach (Tinsel t in m_tinsels)
            {
                result = result && t.IsFullyHidden();
            }

            return result;
        }

        public bool AllTreeObjectsShown()
        {
            bool result = true;

            foreach (Ornament o in m_ornaments)
            {
                result = result && o.IsFullyShown();
            }
            foreach (Tinsel t in m_tinsels)
            {
                result = result && t.IsFullyShown();
            }

            return result;
        }




        /// <summary>
        /// Moves the cursor from the stick directions, clamps it inside the screen margins, picks
        /// the light or dark cursor sprite by tree hit, and applies cursor wind to nearby dangling
        /// ornaments.
        /// </summary>
        private void MoveCursor(TimeTracker gameTime)
        {
            Vector2 moveAmount = new Vector2();


            float x = ControlManager.HoldingLeft(ControlManager.ActiveMenuIndex);
            // Dead zone: values at or below 0.15 become 0, and larger ones are rescaled to reach 1
            // at full deflection. For example, 0.575 gives (0.575 - 0.15) / 0.85 = 0.5.
            x = (x - Math.Min(0.15f, x)) / 0.85f;
            float y = ControlManager.HoldingUp(ControlManager.ActiveMenuIndex);
            y = (y - Math.Min(0.15f, y)) / 0.85f;

            // Left and up move at up to 1000 units per second, scaled linearly by deflection.
            moveAmount -= new Vector2(x, y) * 1000 * gameTime.FractionOfSecond;

            x = ControlManager.HoldingRight(ControlManager.ActiveMenuIndex);
            x = (x - Math.Min(0.15f, x)) / 0.85f;
            y = ControlManager.HoldingDown(ControlManager.ActiveMenuIndex);
            y = (y - Math.Min(0.15f, y)) / 0.85f;
            // Right and down multiply the vector by itself component-wise, so each axis is scaled
            // by the square of its deflection.
            moveAmount += new Vector2(x, y) * new Vector2(x, y) * 1000 * gameTime.FractionOfSecond;

            m_cursor.Position += moveAmount;

            // Keeps the cursor 8% in from every screen edge; for a 1280-wide screen, x stays
            // between 102.4 and 1177.6.
            float padding = .08f;
            if (m_cursor.Position.X < SceneRenderer.GetScreenDim().X * padding)
            {
                m_cursor.Position = new Vector2(SceneRenderer.GetScreenDim().X * padding, m_cursor.Position.Y);
            }
            else if (m_cursor.Position.X > SceneRenderer.GetScreenDim().X * (1 - padding))
            {
                m_cursor.Position = new Vector2(SceneRenderer.GetScreenDim().X * (1 - padding), m_cursor.Position.Y);
            }

            if (m_cursor.Position.Y < SceneRenderer.GetScreenDim().Y * padding)
            {
                m_cursor.Position = new Vector2(m_cursor.Position.X, SceneRenderer.GetScreenDim().Y * padding);
            }
            else if (m_cursor.Position.Y > SceneRenderer.GetScreenDim().Y * (1 - padding))
            {
                m_cursor.Position = new Vector2(m_cursor.Position.X, SceneRenderer.GetScreenDim().Y * (1 - padding));
            }

            // The chosen sprite takes the current position before it becomes m_cursor, so both
            // sprites stay in step.
            if (IsCursorOnTree(m_cursor.Position))
            {
                m_cursorLight.Position = m_cursor.Position;
                m_cursor = m_cursorLight;
            }
            else
            {
                m_cursorDark.Position = m_cursor.Position;
                m_cursor = m_cursorDark;
            }

            // wind effect: apply impulse to ornaments
            foreach (Ornament o in m_ornaments)
            {
                // Only dangling ornaments react to wind.
                if (o.DangleMode)
                {
                    Vector2 wind = (o.Position - m_cursor.Position);

                    if (wind.Length() < WIND_DIST)
                    {
                        // displacement is distance divided by WIND_DIST, so the push grows with
                        // distance inside the radius. An ornament 50 units away gets half the
                        // cursor's movement as impulse.
                        float displacement = (o.Position - m_cursor.Position).Length() / WIND_DIST;

                        o.ApplyImpulse(moveAmount * WIND_POW * displacement);

                        // Dividing by 1000 and the frame time turns movement back into stick-style
                        // speed, about 1 at full left or up deflection. A gust above CHIME_POW
                        // chimes once until it drops back or the ornament leaves the radius.
                        float speed = moveAmount.Length() / 1000 / gameTime.FractionOfSecond;
                        float gust = speed * WIND_POW * displacement;

                        if ((gust > CHIME_POW) && (!m_ChimedOrnaments.Contains(o)))
                        {
                            if (m_ChimedOrnaments.Count < 20)
                            {
                                m_ChimedOrnaments.Add(o);
                                PlayChimeSound(speed * displacement);
                            }
                        }
                        else
                            if (gust <= CHIME_POW)
                            {
                                if (m_ChimedOrnaments.Contains(o))
                                {
                                    m_ChimedOrnaments.Remove(o);
                                }
                            }
                    }
                    else if (m_ChimedOrnaments.Contains(o))
                    {
                        m_ChimedOrnaments.Remove(o);
                    }
                }

            }
        }

        private void PlayChimeSound(float vol)
        {
     
                // The upper bound sits just under the chime count so truncation picks an index
                // from 0 to count - 1. Volume is half the gust, clamped to 0..1, with a random
                // pitch shift of up to 0.2 either way.
                SoundManager.AddSoundToPlay(m_chimes[(int)SceneRenderer.GetRand(0, m_chimes.Count - 0.0001f)], Math.Max(0f,Math.Min(vol / 2,1)), SceneRenderer.GetRand(-0.2f, 0.2f), 0);
         
        }
        private void PlayFailSound()
        {
            SoundManager.AddSoundToPlay(m_failSound, 1, 0, 0);
        }

        /// <summary>
        /// Does nothing unless the cursor is over a decoration in the box. A hit drops whatever was
        /// held, discards an unfinished strand, and makes a display-only copy of the picked
        /// decoration.
        /// </summary>
        private void GrabAvailableOrnament()
        {
            Decoration deco = box.GetDecoration(m_cursor.Position);
            if (deco != null)
            {
                m_heldOrnament = null;
                m_heldTinsel = null;
                if (m_tinsels.Count > 0 && !m_tinsels.Last().Locked())
                {
                    m_tinsels.Last().Clear();
                    m_tinsels.Remove(m_tinsels.Last());
                }
 

                if (deco is Ornament)
                {
                    // The held copy takes the sprite's own size (width -1), is drawn at depth 500
                    // and, given a null simulator, is kept out of the physics world.
                    m_heldOrnament = new Ornament((Ornament)deco,m_cursor.Position, -1f, 500, null);
                    m_heldOrnament.Show();
                }
                else if (deco is Tinsel)
                {
                    // Like the held ornament, the held tinsel is drawn at depth 500 and receives
                    // no simulator.
                    m_heldTinsel = new Tinsel((Tinsel)deco,500, null);
                    m_heldTinsel.Show();
                }
                    
            }
        }

        /// <summary>
        /// Converts a screen point to a row-major index into the tree pixels, measured from the
        /// sprite's top-left corner. For a 400-wide tree, a point 10 right and 3 down from the
        /// corner gives 10 + 3 * 400 = 1210. A pixel with any alpha counts as on the tree.
        /// </summary>
        private bool IsCursorOnTree(Vector2 cursorPos)
        {
            Vector2 corner = m_tree.Position - m_tree.SurfaceScale / 2;
            Vector2 posInTexture;
            posInTexture.X = (int)(cursorPos.X - corner.X) + ((int)(cursorPos.Y - corner.Y)) * (int)m_tree.WidthScale;
            int index = (int)posInTexture.X;

            // Indices outside the pixel array return false instead of throwing.
            return (index >= 0 && index < m_treeColorData.Count() && m_treeColorData[index].A > 0);
        }

        /// <summary>
        /// Places a simulated copy of the held ornament at the cursor but keeps holding it, so
        /// repeated presses place more copies until MAX_ORNAMENTS is reached.
        /// </summary>
        private void DropActiveOrnament()
        {
            if (m_heldOrnament != null && IsCursorOnTree(m_cursor.Position))
            {
                if (m_ornaments.Count < MAX_ORNAMENTS)
                {
                    m_bHasChanged = true;

                    // The copy's size argument is the larger of the sprite's width and height, and
                    // it takes the next ornament depth.
                    m_ornaments.Add(new Ornament(m_heldOrnament, m_cursor.Position, Math.Max(m_heldOrnament.Sprite.GetRenderSprite().SurfaceScale.X, m_heldOrnament.Sprite.GetRenderSprite().SurfaceScale.Y), m_fOrnamentDepth, m_simulation));
                    m_ornaments.Last().Show();

                    m_ornaments.Last().DangleMode = m_heldOrnament.DangleMode;

                    if (!m_ornaments.Last().DangleMode)
                    {
                        // Uses the same half-height lift as the held preview, so a non-dangling
                        // ornament lands where it was shown.
                        m_ornaments.Last().Position = m_cursor.Position - new Vector2(0, m_heldOrnament.Sprite.GetRenderSprite().SurfaceScale.Y / 2);
                    }

        
                    // Copied after creation so the placed ornament keeps any scaling done with the
                    // triggers while held.
                    m_ornaments.Last().Scale = m_heldOrnament.Scale;

                    m_fOrnamentDepth += DECOR_DEPTH_ADD;
                }
                else  // play fail sound
                {
                    PlayFailSound();
                }
            }


        }

    }
}
