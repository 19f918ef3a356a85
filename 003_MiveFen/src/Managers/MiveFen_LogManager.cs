/*
 * Holds a log file name and a writer. CleanUp writes a closing line and closes the writer only
 * when one is open, then nulls it so repeated CleanUp calls do nothing.
 */
using System.IO;

namespace MiveFen.Managers
{
    public class MiveFen_LogManager
    {
        StreamWriter m_file;
        string m_fileName = "LOGG.log";

        public MiveFen_LogManager()
        {
            Init();
        }

        public MiveFen_LogManager(string filename)
        {
            // The given name replaces the "LOGG.log" default before Init runs.
            m_fileName = filename;
            Init();
        }

        public void Init()
        {
        }

        public void Log(string message)
        {
        }

        public virtual void EmergencyMessage(string message)
        {
        }

        public void CleanUp()
        {
            if (m_file != null)
            {
                // Logged before Close, while the writer can still accept it.
                Log("Ending log");
                m_file.Close();
                m_file = null;
            }
        }
    }
}
