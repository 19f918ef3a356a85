using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiveFen.GameObjects;

namespace MiveFen
{
    namespace Tools
    {
        /// <summary>
        /// The LoadNode uses the NodeFileLoader class to load the contents of node files.
        /// When the loading is finnished the node marks itself for removal, and once it is
        /// removed it tells the loader to finish the load, making it a fairly simple class.
        /// </summary>
        public class LoadNode : MiveFen_Node
        {
            //Variables
            //****************************************
            NodeFileLoader m_loader;
            //****************************************

            public LoadNode(NodeFileLoader loader)
            {
                m_loader = loader;
            }

            // Member Functions
            //****************************************
            public override void Update(GameTime gameTime)
            {
                // ExecuteLoad is called once per frame until it returns true. The node is then
                // removed by its parent's Update, which triggers AfterRemove.
                if (m_loader.ExecuteLoad())
                    Remove = true;

                base.Update(gameTime);
            }

            /// <summary>
            /// This does not call the base version, so children of a LoadNode receive no
            /// AfterRemove.
            /// </summary>
            public override void AfterRemove()
            {
                this.m_loader.FinishLoad();
            }
            //****************************************
        }
    }
}
