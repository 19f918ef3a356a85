/*
 * Runs the current scene and switches scenes, either at once or through the old scene's exit
 * sequence and the new scene's enter sequence. While a change runs, Update drives only the
 * sequence step, one call per frame, and the normal scene Update resumes once the enter sequence
 * reports that it is done. Draw and Draw2D always draw whichever scene is current: the old one
 * during its exit, the new one during its entry.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using MiveFen.Managers;

namespace MiveFen.GameObjects
{
    public class MiveFen_SceneHandler
    {
        private MiveFen_Scene m_currentScene;
        private MiveFen_Scene m_changeToScene;

        private bool m_runExitSequence;
        private bool m_runEnterSequence;

        public MiveFen_Scene CurrentScene
        {
            get { return m_currentScene; }
            set { m_currentScene = value; }
        }
        public MiveFen_Scene ChangeToScene
        {
            get { return m_changeToScene; }
            set { m_changeToScene = value; }
        }
        public virtual void Update(GameTime gameTime)
        {
            if(m_runExitSequence)
            {
                if (m_currentScene != null)
                {
                    // ExitSequence is called every frame until it returns true. Only then does the
                    // pending scene become current and its entry begin.
                    if (m_currentScene.ExitSequence(gameTime) == true)
                    {
                        m_runExitSequence = false;
                        m_runEnterSequence = true;
                        m_currentScene = m_changeToScene;
                    }
                }
                else
                {
                    // With no current scene there is nothing to exit, so the change skips straight
                    // to the enter sequence.
                    m_runEnterSequence = true;
                    m_currentScene = m_changeToScene;
                }
            }
            else if(m_runEnterSequence)
            {
                if (m_currentScene.EnterSequence(gameTime) == true)
                {
                    m_runEnterSequence = false;
                }
            }
            else
            {
                // Once no sequence is running, a current scene must already be set, since it is
                // dereferenced here without a null check.
                m_currentScene.Update(gameTime);
            }
        }
        public virtual void Draw()
        {
            if (m_currentScene != null)
            {
                m_currentScene.Draw();
            }
        }
        public virtual void Draw2D()
        {
            if (m_currentScene != null)
            {
                m_currentScene.Draw2D();
            }
        }
        public virtual void ChangeScene(MiveFen_Scene newScene, bool runSequences)
        {
            if(runSequences)
            {
                m_changeToScene = newScene;
                m_runExitSequence = true;
            }
            else
            {
                // The immediate switch calls AfterRemove on the scene it replaces, after the new
                // scene has already become current.
                MiveFen_Scene oldScene = m_currentScene;
                m_currentScene = newScene;
                if (oldScene != null)
                {
                    oldScene.AfterRemove();
                }
            }
            
        }
    }
}
