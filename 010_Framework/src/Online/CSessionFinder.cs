using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework.Net;

namespace Framework.Online
{
    /// <summary>
    /// A default-constructed info has mMaxPlayers 0 and is therefore reported invalid.
    /// </summary>
    public struct TSessionInfo
    {
        public string mName;
        public int mMaxPlayers;
        public int mCurrentPlayers;
        public TTime mPing;
        public bool mInLobby;

        // Public functions
        public bool IsValid()
        {
            return mMaxPlayers > 0;
        }
    }

    public class CSessionFinder
    {
        // Member variables
        private AvailableNetworkSessionCollection mAvailableSessions;
        private IAsyncResult mAsyncResult;

        // Constructor is internal and can only called by Engine class
        internal CSessionFinder()
        {
            mAvailableSessions = null;
            mAsyncResult = null;
        }

        // Internal functions
        internal void BeginSearch(NetworkSessionType sessionType, int maxLocalPlayers)
        {
            // Reset available sessions
            mAvailableSessions = null;

            // Start the asynchronous search by calling the BeginFind() function
            // The result is fetched in SearchCompleted() once it's done
            if (mAsyncResult == null)
                mAsyncResult = NetworkSession.BeginFind(sessionType, maxLocalPlayers, null, null, null);
        }

        internal bool SearchCompleted()
        {
            bool searchIsFinished = false;

            // Wait until searching is finished...
            if (mAvailableSessions != null)
            {
                // Search is theoretically finished, but wait until ping is available
                searchIsFinished = IsPingAvailable();
            }
            else
            {
                if (mAsyncResult != null && mAsyncResult.IsCompleted)
                {
                    // The actual search of sessions
                    mAvailableSessions = NetworkSession.EndFind(mAsyncResult);
                    // Cleared so a new BeginSearch can start another search.
                    mAsyncResult = null;
                }
            }

            return searchIsFinished;
        }

        // Public functions
        public int GetSessionCount()
        {
            return (mAvailableSessions != null) ? mAvailableSessions.Count : 0;
        }

        internal AvailableNetworkSession GetSession(int index)
        {
            // Out-of-range indices are not checked here.
            return (mAvailableSessions != null) ? mAvailableSessions[index] : null;
        }

        public TSessionInfo GetSessionInfo(int index)
        {
            TSessionInfo info = new TSessionInfo();

            AvailableNetworkSession session = GetSession(index);
            if (session != null)
            {
                info.mName = session.HostGamertag;
                info.mCurrentPlayers = session.CurrentGamerCount;
                // Counts only public slots, so private slots are excluded from the maximum; for
                // example 3 gamers plus 5 open slots gives 8.
                info.mMaxPlayers = session.CurrentGamerCount + session.OpenPublicGamerSlots;
                info.mPing = new TTime(session.QualityOfService.AverageRoundtripTime);

                // Session property 0 is read as the lobby flag; the session counts as in the lobby
                // only when it is set and equals 1.
                int? inLobby = session.SessionProperties[0];
                info.mInLobby = (inLobby.GetValueOrDefault() == 1 && inLobby != null);
            }

            return info;
        }

        // Private functions
        private bool IsPingAvailable()
        {
            bool isAvailable = true;

            // Check availability for each gamer's ping
            int count = mAvailableSessions.Count;
            for (int i = 0; i < count && isAvailable != false; ++i)
            {
                AvailableNetworkSession session = mAvailableSessions[i];
                // Stops at the first session whose ping is not yet available; null entries are
                // skipped.
                if (session != null)
                    isAvailable = session.QualityOfService.IsAvailable;
            }

            return isAvailable;
        }
    }
}
