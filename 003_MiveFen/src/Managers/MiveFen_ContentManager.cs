/*
 * A registry of XNA content managers under string keys, through which sprites and shaders load
 * their assets. Getting an unknown key logs and returns null instead of throwing, while adding an
 * existing key throws from Dictionary.Add. Unloading a key unloads and disposes its manager and
 * drops it, and CleanUp does this for every entry except the one keyed Content.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace MiveFen.Managers
{
    public class MiveFen_ContentManager
    {
        #region Properties
        private Dictionary<string, ContentManager> m_contentManagers = new Dictionary<string, ContentManager>();
        #endregion

        public void AddContentManager(ContentManager content, string key)
        {
            m_contentManagers.Add(key, content);

			ManagerManager.LogManager.Log("Added contentManager with key: " + key + " and rootDir: " + 
				content.RootDirectory);
        }

        public void CreateAndAddContentManager(string key, string rootDir)
        {
            ContentManager content = new ContentManager(ManagerManager.GameManager.Services, rootDir);
            m_contentManagers.Add(key, content);
            ManagerManager.LogManager.Log("Created and added contentManager with key: " + key + " and rootDir: " + 
				content.RootDirectory);
        }

		public ContentManager GetContentManagerWithKey(string key)
		{
			try
			{
				// Callers that chain Load onto this result throw a NullReferenceException when the
				// key is missing.
				return m_contentManagers[key];
			}
			catch(Exception e)
			{
				ManagerManager.LogManager.Log("Failed to get contentManager with key: " + key);
				ManagerManager.LogManager.Log(e.Message);
                return null;
			}		
		}

        public void UnloadContentManager(string key)
        {
            ContentManager content = GetContentManagerWithKey(key);
            if (content == null)
            {
                return;
            }
            // The key is removed before Dispose, so later lookups miss instead of returning a
            // disposed manager.
            content.Unload();
            m_contentManagers.Remove(key);
            ManagerManager.LogManager.Log("Unloaded contentManager with key: " + key);
            content.Dispose();
        }

        public void CleanUp()
        {
            foreach (KeyValuePair<string, ContentManager> contentPair in m_contentManagers)
            {
                // The manager under Content is neither unloaded nor disposed, yet Clear still
                // removes it from the map.
                if (contentPair.Key != "Content")
                {
                    contentPair.Value.Unload();
                    contentPair.Value.Dispose();
                }

            }
            m_contentManagers.Clear();
            ManagerManager.LogManager.Log("Unloaded all contentManagers");
        }
    }
}
