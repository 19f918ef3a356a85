using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

using MiveFen.Tools;

namespace MiveFen.Tools
{
    /*The loading class that is used to post load to the screen.*/
    public class MiveFen_Loader
    {
        //string of the current loading message
        private string m_loadMessage = "";

        /// <summary>
        /// Packages load in list order, one for each ExecuteLoad call.
        /// </summary>
        private List<LoadPackage> m_packageList = new List<LoadPackage>();

        private int m_currentLoadIndex = 0;

        public string LoadMessage
        {
            get { return m_loadMessage; }
            set { m_loadMessage = value; }
        }

        public List<LoadPackage> PackageList
        {
            get { return m_packageList; }
            set { m_packageList = value; }
        }

        private int m_percentageDone = 0;

        private bool m_isFinished = false;
        public bool IsFinished
        {
            get { return m_isFinished; }
            set { m_isFinished = value; }
        }

        private bool m_fromContent = false;
        public bool FromContent
        {
            get { return m_fromContent; }
            set { m_fromContent = value; }
        }

        public MiveFen_Loader()
        {
            //Set the bool to the default false;
            m_fromContent = false;
            //set up the package list
            Init();
        }

        public MiveFen_Loader(bool fromContent)
        {
            //set bool based on if we need to load thru the ContentManager
            m_fromContent = fromContent;
            Init();
        }

        public virtual void Init()
        { }

        /// <summary>
        /// Call once per frame; it returns true only after every package is handled, and an empty
        /// list finishes on the first call.
        /// </summary>
        public bool ExecuteLoad()
        {
            if (m_currentLoadIndex < m_packageList.Count)
            {
                string currentMessage = PackageList[m_currentLoadIndex].LoadMessage;
                //check if the message is still the same as the previous load
                if (LoadMessage != currentMessage)
                {
                    //log the message and update the new load message so we dont log again
                    ManagerManager.LogManager.Log(currentMessage);
                    LoadMessage = currentMessage;
                }

                HandleLoad(PackageList[m_currentLoadIndex]);

                m_currentLoadIndex++;
                // Integer division gives 0 until the last package, then 1, so this is a done flag
                // and not a percentage.
                m_percentageDone = (int)((float)m_currentLoadIndex / (float)PackageList.Count);

                return false;
            }
            
            m_isFinished = true;
            return true;
        }

        /*This function gets called in order of the LoadPackage List that was automatically set up in order of function calls.*/
        public virtual void HandleLoad(LoadPackage package)
        { }
    }
}
