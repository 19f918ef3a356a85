using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// One model of the scene (a stage, an item, the island), drawn at World.
    /// </summary>
    class Piece
    {
        private Model model;
        private Matrix[] transforms;

        public Matrix World = Matrix.Identity;

        public Piece(ContentManager content, string name)
        {
            model = content.Load<Model>("Models/" + name);
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        public void Draw(GraphicsDevice graphics, Matrix view, Matrix projection)
        {
            graphics.BlendState = BlendState.Opaque;
            graphics.DepthStencilState = DepthStencilState.Default;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * World;
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// The model belongs to the content manager, which hands the same one to the next piece
        /// of that name, so only this piece lets go of it.
        /// </summary>
        public void Dispose()
        {
            model = null;
        }
    }
}
