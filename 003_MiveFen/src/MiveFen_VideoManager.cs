/*
 * Keeps named videos and named video players in two dictionaries. Videos load through a content
 * manager chosen by key from ManagerManager.ContentManager, and players are created on demand. A
 * duplicate name, missing key or load error is caught and logged, and becomes a null return or a
 * no-op instead of an exception. CleanUp disposes every player and empties the player dictionary;
 * loaded videos stay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace MiveFen
{
    public class MiveFen_VideoManager
    {
        private Dictionary<string, Video> m_videos = new Dictionary<string, Video>();
        private Dictionary<string, VideoPlayer> m_videoPlayers = new Dictionary<string, VideoPlayer>();

        public MiveFen_VideoManager()
        {
        }

        public virtual void CleanUp()
        {
            for (int i = 0; i < m_videoPlayers.Count; i++)
            {
                // Disposes each player before the dictionary is cleared, so no player remains
                // registered after it is disposed.
                m_videoPlayers.ElementAt(i).Value.Dispose();
            }
            m_videoPlayers.Clear();
        }

        public virtual VideoPlayer CreateNewVideoplayer(string name)
        {
            try
            {
                // Add throws ArgumentException when the name already exists, or
                // ArgumentNullException for a null name. The catch then logs and returns null, and
                // any existing player under that name is left untouched.
                m_videoPlayers.Add(name, new VideoPlayer());
                ManagerManager.LogManager.Log("New videoplayer created with name: " + name);
                return GetVideoplayer(name);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to add a videoplayer to dictionary but it already existed");
                ManagerManager.LogManager.Log(e.Message);
                return null;
            }
        }

        public virtual void RemoveVideoplayer(string name)
        {
            try
            {
                // Dictionary.Remove returns false for an absent key rather than throwing, so the
                // catch runs only for a null name. The removal message is logged in both cases.
                m_videoPlayers.Remove(name);
                ManagerManager.LogManager.Log("Videoplayer removed. Name: " + name);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to remove a videoplayer from dictionary but it did not exist");
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        public virtual void LoadVideo(string content, string filename, string nameOfVideo)
        {
            try
            {
                // The content key picks a registered content manager, such as "Content" or
                // "MiveFen_Content". If nameOfVideo is already used, Add throws after the load and
                // the catch only logs.
                m_videos.Add(nameOfVideo, ManagerManager.ContentManager.GetContentManagerWithKey(content).Load<Video>(filename));
                ManagerManager.LogManager.Log("Loaded video " + filename + " and added it with name " + nameOfVideo);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Attempt to load video failed. Name: " + filename);
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        public virtual void RemoveVideo(string name)
        {
            try
            {
                m_videos.Remove(name);
                ManagerManager.LogManager.Log("Videoplayer removed. Name: " + name);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to remove a video from dictionary but it did not exist");
                ManagerManager.LogManager.Log(e.Message);
            }
        }

        public virtual Video GetVideo(string name)
        {
            try
            {
                // A missing name raises KeyNotFoundException, which is turned into a logged null.
                // Callers must check for null.
                return m_videos[name];
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to acces video with name " + name + " but it did not exist in dictionary");
                ManagerManager.LogManager.Log(e.Message);
                return null;
            }
        }

        public virtual VideoPlayer GetVideoplayer(string name)
        {
            try
            {
                // Same lookup rule as GetVideo: an unknown name logs and returns null.
                return m_videoPlayers[name];
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("Tried to acces videoplayer with name " + name + " but it did not exist in dictionary");
                ManagerManager.LogManager.Log(e.Message);
                return null;
            }
        }
    }
}
