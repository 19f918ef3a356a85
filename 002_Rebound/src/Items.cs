/*
 * Keeps the objects thrown into the level: balls, tyres and boxes as Farseer bodies with geoms,
 * plus one avatar whose pose follows a ragdoll. New spawns an entry above the origin and pushes it
 * sideways toward the target. Update drops entries that have fallen past Y 1000 and counts them in
 * count, and it drives the avatar with random moves. Draw converts each physics position into
 * model space. Reinit loads the ragdoll and parks it at Y 2000, the state New requires before it
 * spawns the agent, so Reinit has to run first.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

#endregion

namespace Rebound
{
	class Items
	{
        /// <summary>
        /// Scale factor between model and physics models
        /// </summary>
        public static float SCALE = 171.5f;

        /// <summary>
        /// Model's origin is centered around the floor, not the model's origin
        /// Since we draw using the model's origin, this variable provides an
        /// offset that can be used when drawing pieces to correct
        /// </summary>
        public static float Y_OFFSET = 0.5f;

        /// <summary>
        /// Different types of items
        /// </summary>
        private Piece ball, tyre, box;

        /// <summary>
        /// Contains list of item structures
        /// </summary>
		private List<ItemStruct> items;

        /// <summary>
        /// Number of items already hit
        /// </summary>
		public int count;

/////////////////////////////////////

		private SoundManager soundManager;
        
        private ContentManager content;
        private GraphicsDevice graphics;
		/// <summary>
		/// Visible body of the AGENT item; Update copies every ragdoll joint angle and the position
		/// onto it on each call.
		/// </summary>
		private AvatarDoll avatar;
		/// <summary>
		/// Physics side of the AGENT item; its Y position also serves as its state, where 2000 or
		/// more means parked and free to spawn, as set by Reinit and tested in New.
		/// </summary>
		private Ragdoll ragdoll;
		private Random rand;

		/// <summary>
		/// Cap on live entries; New ignores every request while items holds this many, and the cap
		/// also sets the list's starting capacity.
		/// </summary>
		private int MAX_ITEMS = 20;

        /// <summary>
        /// Loads one shared model per item kind, which Draw reuses for every instance by resetting
        /// its World matrix before each draw; the ragdoll only receives the physics simulator
        /// later, in Reinit.
        /// </summary>
        public Items(ContentManager content, GraphicsDevice graphics, PhysicsSimulator physics, SoundManager sound)
		{
			items = new List<ItemStruct>(MAX_ITEMS);
			ball = new Piece(content, "ball");
			tyre = new Piece(content, "tyre");
			box = new Piece(content, "box");
			avatar = new AvatarDoll(content, (PlayerIndex)10);
			avatar.LoadAgentAvatar();
			ragdoll = new Ragdoll(sound, 10);
			rand = new Random();
			soundManager = sound;
            this.content = content;
            this.graphics = graphics;
		}

        /// <summary>
        /// LoadHeight receives the simulator, the spawn point and the avatar's height, then the
        /// ragdoll is moved to Y 2000, the parked position New checks for; the hit counter restarts
        /// at zero.
        /// </summary>
        public void Reinit(GraphicsDevice graphics, PhysicsSimulator physics)
        {
            ragdoll.LoadHeight(graphics, physics, new Vector2(0.0f, Items.SCALE * -5.0f), avatar.Height);
            ragdoll.Position = new Vector2(0.0f, 2000.0f);
            count = 0;
        }

        /// <summary>
        /// Does nothing once MAX_ITEMS entries exist or for an unlisted type. Each physical kind
        /// gets a dynamic body in category Cat11 at (0, -5 * SCALE) = (0, -857.5), which is five
        /// units up because negative Y is up here.
        /// </summary>
        public void New(PhysicsSimulator physics, ItemType type, Vector2 target)
        {
            if (items.Count < MAX_ITEMS)
            {
                switch (type)
                {
                    case ItemType.BALL:
                        ItemStruct ballItemStruct = new ItemStruct();
                        ballItemStruct.body = BodyFactory.Instance.CreateCircleBody(physics, Items.SCALE * 0.2f, 1.0f);
                        ballItemStruct.geom = GeomFactory.Instance.CreateCircleGeom(physics, ballItemStruct.body, Items.SCALE * 0.2f, 12);
                        ballItemStruct.body.IsStatic = false;
                        ballItemStruct.geom.FrictionCoefficient = 1.0f;
                        ballItemStruct.geom.RestitutionCoefficient = 1.2f;
                        ballItemStruct.geom.CollisionCategories = CollisionCategory.Cat11;
                        ballItemStruct.geom.OnCollision += new CollisionEventHandler(CollisionEvent);
                        ballItemStruct.body.Position = new Vector2(0.0f, Items.SCALE * -5.0f);
                        // The push follows the target's X, clamped to ±800 and divided by 8, so
                        // impulses run from -100 to 100; a target X of 1200 clamps to 800 for an
                        // impulse of 100, and -400 gives -50.
                        float ballPushX = target.X;
                        if (ballPushX < -800.0f) { ballPushX = -800.0f; }
                        else if (ballPushX > 800.0f) { ballPushX = 800.0f; };
                        ballItemStruct.body.ApplyImpulse(Vector2.UnitX * ballPushX / 8.0f);
                        ballItemStruct.type = type;
                        items.Add(ballItemStruct);
                        break;

                    case ItemType.TYRE:
                        ItemStruct tyreItemStruct = new ItemStruct();
                        tyreItemStruct.body = BodyFactory.Instance.CreateCircleBody(physics, Items.SCALE * 0.4f, 3.0f);
                        tyreItemStruct.geom = GeomFactory.Instance.CreateCircleGeom(physics, tyreItemStruct.body, Items.SCALE * 0.4f, 12);
                        tyreItemStruct.body.IsStatic = false;
                        tyreItemStruct.geom.FrictionCoefficient = 1.0f;
                        tyreItemStruct.geom.RestitutionCoefficient = 0.8f;
                        tyreItemStruct.geom.CollisionCategories = CollisionCategory.Cat11;
                        tyreItemStruct.geom.OnCollision += new CollisionEventHandler(CollisionEvent);
                        tyreItemStruct.body.Position = new Vector2(0.0f, Items.SCALE * -5.0f);
                        float tyrePushX = target.X;
                        if (tyrePushX < -800.0f) { tyrePushX = -800.0f; }
                        else if (tyrePushX > 800.0f) { tyrePushX = 800.0f; };
                        tyreItemStruct.body.ApplyImpulse(Vector2.UnitX * tyrePushX / 8.0f);
                        tyreItemStruct.type = type;
                        items.Add(tyreItemStruct);
                        break;

                    case ItemType.BOX:
                        ItemStruct boxItemStruct = new ItemStruct();
                        boxItemStruct.body = BodyFactory.Instance.CreateRectangleBody(physics, Items.SCALE * 1.0f, Items.SCALE * 1.0f, 4.0f);
                        boxItemStruct.geom = GeomFactory.Instance.CreateRectangleGeom(physics, boxItemStruct.body, Items.SCALE * 1.0f, Items.SCALE * 1.0f);
                        boxItemStruct.body.IsStatic = false;
                        boxItemStruct.geom.FrictionCoefficient = 0.5f;
                        boxItemStruct.geom.RestitutionCoefficient = 0.5f;
                        boxItemStruct.geom.CollisionCategories = CollisionCategory.Cat11;
                        boxItemStruct.geom.OnCollision += new CollisionEventHandler(CollisionEvent);
                        boxItemStruct.body.Position = new Vector2(0.0f, Items.SCALE * -5.0f);
                        float boxPushX = target.X;
                        if (boxPushX < -800.0f) { boxPushX = -800.0f; }
                        else if (boxPushX > 800.0f) { boxPushX = 800.0f; };
                        boxItemStruct.body.ApplyImpulse(Vector2.UnitX * boxPushX / 8.0f);
                        boxItemStruct.type = type;
                        items.Add(boxItemStruct);
                        break;

                    case ItemType.AGENT:
                        // Spawns only while the ragdoll's Y is 2000 or more; once it is moved to
                        // the spawn point, further requests are ignored until its Y reaches 2000
                        // again. The entry has no body or geom, so every loop over items branches
                        // on type before touching them.
                        if (ragdoll.Position.Y >= 2000.0f)
                        {
                            ragdoll.Position = new Vector2(0.0f, Items.SCALE * -5.0f);
							ItemStruct agentItemStruct = new ItemStruct();
                            agentItemStruct.type = ItemType.AGENT;
							items.Add(agentItemStruct);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns right after a removal, so the loop never reads the element that shifted into
        /// slot i; the rest of the list, the avatar included, waits for the next call, and at most
        /// one entry goes per call.
        /// </summary>
        public void Update(Vector2 target)
        {
            // Update items
            for (int i = 0; i < items.Count; i++)
            {
                switch (items[i].type)
                {
                    case ItemType.BALL:
                    case ItemType.TYRE:
                    case ItemType.BOX:
                        // Y grows downward, so 1000 lies below the floor blocks.
                        if (items[i].body.Position.Y > 1000.0f)
                        {
                            items[i].body.Dispose();
                            items[i].geom.Dispose();
                            items.RemoveAt(i);
                            count++;
                            return;
                        }
                        break;

                    case ItemType.AGENT:
                        // The ragdoll is neither disposed nor moved here; dropping the entry only
                        // stops the avatar being updated and drawn.
                        if (ragdoll.Position.Y > 1000.0f)
                        {
                            items.RemoveAt(i);
                            count++;
                            return;
                        }
						
						// Next(300) yields 0 to 299, so each of the five moves has a 1 in 300
						// chance per call, and most calls make no move.
						int MoveType = rand.Next(300);
		                if (MoveType == 1)
		                {
		                    if (ragdoll.Position.X < target.X) { ragdoll.MoveRight(); }
		                    else { ragdoll.MoveLeft(); }
		                }
		                else if (MoveType == 2) { ragdoll.Jump(); }
		                else if (MoveType == 3) { ragdoll.Kick(); }
		                else if (MoveType == 4) { ragdoll.Punch(); }
		                else if (MoveType == 5) { ragdoll.Inverse(); }
						ragdoll.Update();
						avatar.BodyRotation = ragdoll.BodyRotation;
			            avatar.HeadRotation = ragdoll.HeadRotation;
			            avatar.LeftUpperArmRotation = ragdoll.LeftUpperArmRotation;
			            avatar.LeftArmRotation = ragdoll.LeftArmRotation;
			            avatar.RightUpperArmRotation = ragdoll.RightUpperArmRotation;
			            avatar.RightArmRotation = ragdoll.RightArmRotation;
			            avatar.LeftThighRotation = ragdoll.LeftThighRotation;
			            avatar.RightThighRotation = ragdoll.RightThighRotation;
			            avatar.LeftCalfRotation = ragdoll.LeftCalfRotation;
			            avatar.RightCalfRotation = ragdoll.RightCalfRotation;
			            avatar.Position = ragdoll.Position;
			            avatar.Update();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The AGENT case disposes the shared ragdoll, since agent entries carry no body or geom of
        /// their own.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < items.Count; i++)
            {
                switch (items[i].type)
                {
                    case ItemType.BALL:
                    case ItemType.TYRE:
                    case ItemType.BOX:
                        items[i].body.Dispose();
                        items[i].geom.Dispose();
                        break;

                    case ItemType.AGENT:
						ragdoll.Dispose();
                        break;

                    default:
                        break;
                }
            }
            items.Clear();
        }

        /// <summary>
        /// Chooses a speed gap for the sound: the X gap between the two velocities, or the Y gap
        /// when the X gap is under 300. Above 300 plays at full volume, 50 to 300 at diff/300,
        /// below 50 silent. Example: X speeds 100 and -50 give 150, so Y speeds 400 and 0 decide it
        /// and it plays at 1.0; an X gap of 120 with a Y gap of 90 plays at 0.3.
        /// </summary>
        private bool CollisionEvent(Geom geom1, Geom geom2, ContactList list)
        {
            Vector2 v1 = geom1.Body.LinearVelocity;
        	Vector2 v2 = geom2.Body.LinearVelocity;
                
            float diff;
            if (v1.X > v2.X) { diff = v1.X - v2.X; }
            else { diff = v2.X - v1.X; }
            if (diff < 300.0f) { if (v1.Y > v2.Y) { diff = v1.Y - v2.Y; } else { diff = v2.Y - v1.Y; } }
            if (diff > 300.0f) { soundManager.Stomp(1.0f); }
            else if (diff > 50.0f) { soundManager.Stomp(diff / 300.0f); }
                        
            // Three or more contact points raise both counters, which the scenario's Update lowers
            // by one per call; returning true keeps the contact.
            if (list.Count >= 3)
            {
                geom1.CollisionWarningCnt++;
                geom2.CollisionWarningCnt++;
            }
            return true;
        }

		/// <summary>
		/// Divides by SCALE, negates Y because model Y grows upward, adds Y_OFFSET and negates
		/// rotation for the same flip; a body at (343, -857.5) lands at (2, 5.5, 0). The scales
		/// 0.2, 0.4 and 1.0 match the sizes New gives each body.
		/// </summary>
		public void Draw(GraphicsDevice graphics, Matrix view, Matrix projection)
		{
			for (int i = 0; i < items.Count; i++)
			{
				switch (items[i].type)
				{
				    case ItemType.BALL:
						ball.World = Matrix.CreateScale(0.2f) * Matrix.CreateRotationZ(-items[i].body.Rotation) * Matrix.CreateTranslation(items[i].body.Position.X / Items.SCALE, -items[i].body.Position.Y / Items.SCALE + Items.Y_OFFSET, 0.0f);
		                ball.Draw(graphics, view, projection);
		                break;

				    case ItemType.TYRE:
						tyre.World = Matrix.CreateScale(0.4f) * Matrix.CreateRotationZ(-items[i].body.Rotation) * Matrix.CreateTranslation(items[i].body.Position.X / Items.SCALE, -items[i].body.Position.Y / Items.SCALE + Items.Y_OFFSET, 0.0f);
		                tyre.Draw(graphics, view, projection);
		                break;

				    case ItemType.BOX:
						box.World = Matrix.CreateScale(1.0f) * Matrix.CreateRotationZ(-items[i].body.Rotation) * Matrix.CreateTranslation(items[i].body.Position.X / Items.SCALE, -items[i].body.Position.Y / Items.SCALE + Items.Y_OFFSET, 0.0f);
		                box.Draw(graphics, view, projection);
		                break;

                    case ItemType.AGENT:
						// Uses the pose Update last copied from the ragdoll, as this entry has no
						// body to read.
						avatar.Draw(view, projection, true);
						break;
                    default:
						break;
				}
			}
		}

	}
}
