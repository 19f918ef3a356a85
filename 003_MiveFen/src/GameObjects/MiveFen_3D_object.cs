/*
 * Draws an XNA Model with the current camera's view and projection matrices. Each mesh is placed
 * by its absolute bone transform combined with this node's GlobalMatrix. Draw does nothing until a
 * model is assigned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.GameObjects
{
    public class MiveFen_3D_object : MiveFen_Node
    {
        Model m_model;
        public Model Model
        {
            get { return m_model; }
            set { m_model = value; }
        }


        public override void Init()
        {
            Type = "MiveFen_3D_Object";
        }

        public override void Draw()
        {
            if (m_model != null)
            {
                DrawModel(m_model);
            }
        }


        public virtual void DrawModel(Model m)
        {
            // Look up shared bone transforms of the model
            Matrix[] bones = new Matrix[m.Bones.Count];
            // Fills one matrix per bone with that bone's transform relative to the model root, so
            // meshes attached to nested bones land in the right place.
            m.CopyAbsoluteBoneTransformsTo(bones);

            // For each mesh of the model
            foreach (ModelMesh mesh in m.Meshes)
            {
                // The explicit BasicEffect type in foreach casts each effect, so every mesh must
                // use BasicEffect or the loop throws InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.View = ManagerManager.CameraManager.CurrentCamera.ViewMatrix;
                    effect.Projection = ManagerManager.CameraManager.CurrentCamera.ProjectionMatrix;
                    // XNA uses row vectors, so the bone transform applies first in model space and
                    // the node's GlobalMatrix then moves the result into the world.
                    effect.World = bones[mesh.ParentBone.Index] * GlobalMatrix;
                }
                mesh.Draw();
            }
        }
    }
}
