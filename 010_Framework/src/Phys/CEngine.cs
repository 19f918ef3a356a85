using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Threading;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Phys
{
    /////////////////////////////////////////////////////////////////
    // public

    public static class CEngine
    {
        ///////////////
        // methods

        public static void Init(TTime timeStep, int loopCount)
        {
            // create physics simulator
            mSimulator = new PhysicsSimulator(new Vector2(0.0f, 0.0f));

            // create body collection
            mBodies = new CArray<CBody>();

            // store params
            mTimeStep = timeStep;
            mLoopCount = loopCount;

            // init thread if started on Xbox
            if (CPlatform.IsXbox() == true)
            {
                mStartSignal = new AutoResetEvent(false);
                // The end signal starts set so that the first EndUpdate before any step does not
                // block.
                mEndSignal = new AutoResetEvent(true);
                mThread = new Thread(new ThreadStart(ThreadProc));
                mThread.IsBackground = true;
                mThread.Start();
            }
            else
            {
                mThread = null;
                mStartSignal = null;
                mEndSignal = null;
            }
        }

        public static void Reset()
        {
            // wait for physics thread to finish updating
            EndUpdate();

            // open the thread so that the next update cycle could begin
            if (mEndSignal != null)
            {
                // The end signal is set again so the next EndUpdate does not wait forever for a
                // step that never ran.
                mEndSignal.Set();
            }

            // destroy bodies
            mBodies.Clear();

            // clear simulator
            mSimulator.Clear();
        }

        public static void End()
        {
            // destroy thread first
            if (mThread != null)
            {
                // End only stops the thread; the simulator and bodies stay as they are. A .NET
                // thread cannot be aborted: once its step is over it is left waiting for a start
                // signal that no longer comes, and later steps run on the caller's thread.
                EndUpdate();
                mThread = null;
                mEndSignal = null;
            }
        }

        private static void DebugViewDraw(SpriteBatch batch)
        {
        }

        public static void BeginUpdate(TTime elapsed)
        {
            if (mThread != null)
            {
                // Wakes the physics thread to run one step; the caller must call EndUpdate before
                // touching bodies.
                mStartSignal.Set();
                // Sleep(0) gives up the rest of the time slice so the physics thread can start.
                Thread.Sleep(0);
                return;
            }
            else
            {
                // Without the thread each step uses the real frame time instead of the fixed step
                // given to Init.
                mTimeStep = elapsed;
                UpdateLoop();
                return;
            }
        }

        public static void EndUpdate()
        {
            if (mEndSignal != null)
            {
                mEndSignal.WaitOne();
            }
        }

        /////////////////////////////////////////////////////////////////
        // private

        private static void UpdateLoop()
        {
            // we step the simulation loop count times with the stored time step. This will iterate each body several times
            // in order to shorten the time between collisions (to find both early and late collisions)
            for (int i = 0; i < mLoopCount; i++)
            {
                // Each pass advances the simulation by a loopCount-th of the time step, so one
                // update covers the time step once.
                mSimulator.Update(mTimeStep.ToFloatSeconds() / mLoopCount);

                for (int j = 0; j < mBodies.Size(); j++)
                {
                    mBodies.Get(j).Update(mTimeStep);
                }
            }
        }

        private static void ThreadProc()
        {
            // set affinity so that thread is scheduled for processor5 and core3
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 4 });

            while (true)
            {
                // wait for caller to start physics update
                mStartSignal.WaitOne();

                // update physics
                UpdateLoop();

                // signal end of physics update to caller
                mEndSignal.Set();

                // let physics thread complete 
                Thread.Sleep(0);
            }
        }

        public static CBody CreateBody(CBody.TParams param, TVector3 position, TAngle rotation)
        {
            CBody body = new CBody(param, position, rotation, mSimulator);
            mBodies.Add(body);
            return body;
        }

        public static void DestroyBody(ref CBody body)
        {
            body.Remove(mSimulator);
            // Bodies must be removed from both the simulator and the update list, or they stay in
            // the simulation.
            mBodies.Remove(body);
            body = null;
        }

        // Creates static (uninfluenced by bodies) polygon body. All obstacles that won't be animated or effected
        // by game physic should be created via this routine. Calling this method with subdivideEdgesLen close to zero
        // may result in application being automatically terminated.
        public static void CreateStaticBody(TVector3[] vertices, float subdivideEdgesLen, float restitution,
            float friction)
        {
            // create vertices
            int count = vertices.Length;
            Vector2[] xnaVertices = new Vector2[count];
            for (int i = 0; i < count; ++i)
			{
                xnaVertices[i] = vertices[i].ToXnaVector2XZ();
			}
			Vertices verts = new Vertices(xnaVertices);
			
            // subdivide edges so that no large gaps exist between edges
            if (subdivideEdgesLen > 0.0f)
            { 
                // Smaller lengths create more vertices; values near zero generate a huge number of
                // them.
                verts.SubDivideEdges(subdivideEdgesLen);
            }

            // create body
            FarseerGames.FarseerPhysics.Dynamics.Body body = BodyFactory.Instance.CreatePolygonBody(mSimulator, verts, 1f);
            // Static polygon bodies are not kept in the body list, so only Reset clears them.
            body.IsStatic = true;

            // create geometry
            Geom geom = GeomFactory.Instance.CreatePolygonGeom(mSimulator, body, verts, mStaticBodyGridSize);
            geom.RestitutionCoefficient = restitution;
            geom.FrictionCoefficient = friction;
        }

        /////////////////////////////////////////////////////////////////
        // private

        const float mStaticBodyGridSize = 2f;

        ///////////////
        // members

        // simulator
        static PhysicsSimulator mSimulator;

        static CArray<CBody> mBodies;

        // params
        static TTime mTimeStep;

        static int mLoopCount;

        // thread-related
        static Thread mThread;

        static AutoResetEvent mStartSignal;
        static AutoResetEvent mEndSignal;

    }// class CEngine

}// namespace Framework.Phys
