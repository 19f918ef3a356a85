// Stand-in for XNA's Microsoft.Xna.Framework.Net (Xbox LIVE and System Link sessions), which
// MonoGame does not have. Sessions are local only: a created session holds the signed-in local
// gamers and no remote peer ever joins; a search finds no session. Data sent by a local gamer
// reaches every local gamer of the session, the sender too. Events are raised by Update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked,
    }

    public enum NetworkSessionState
    {
        Creating,
        Lobby,
        Playing,
    }

    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder,
    }

    public sealed class NetworkSession : IDisposable
    {
        readonly List<NetworkGamer> m_allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> m_localGamers = new List<LocalNetworkGamer>();
        readonly Queue<Action> m_pendingEvents = new Queue<Action>();
        bool m_disposed;

        NetworkSession(int maxLocalGamers, NetworkSessionProperties properties)
        {
            SessionProperties = properties ?? new NetworkSessionProperties();
            AllGamers = new GamerCollection<NetworkGamer>(m_allGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(m_localGamers);
            RemoteGamers = new GamerCollection<NetworkGamer>(new List<NetworkGamer>());
            foreach (SignedInGamer signedIn in Gamer.SignedInGamers)
            {
                if (m_localGamers.Count == maxLocalGamers)
                    break;
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, signedIn.Gamertag, (byte)m_allGamers.Count);
                m_localGamers.Add(gamer);
                m_allGamers.Add(gamer);
                m_pendingEvents.Enqueue(() => Raise(GamerJoined, new GamerJoinedEventArgs(gamer)));
            }
            if (m_localGamers.Count == 0)
                throw new InvalidOperationException("No gamer is signed in.");
            SessionState = NetworkSessionState.Lobby;
        }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            // sessionType, maxGamers and privateGamerSlots are dropped here; maxLocalGamers only
            // caps how many signed-in gamers are taken, and no argument is range-checked.
            return new NetworkSession(maxLocalGamers, null);
        }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            return new NetworkSession(maxLocalGamers, sessionProperties);
        }

        /// <summary>Searches for sessions of other machines: there are none.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(new AvailableNetworkSessionCollection(), callback, state);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)((CompletedResult)result).Value;
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw new InvalidOperationException("There is no session of another machine to join.");
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        /// <summary>
        /// Both are only stored: Deliver puts each packet in the inboxes at once, whatever latency
        /// or loss is set, where XNA would apply them.
        /// </summary>
        public TimeSpan SimulatedLatency { get; set; }
        public float SimulatedPacketLoss { get; set; }

        /// <summary>This machine hosts every session it has.</summary>
        public bool IsHost
        {
            get { return true; }
        }

        /// <summary>
        /// Fixed at zero, as is BytesPerSecondReceived: no traffic is counted.
        /// </summary>
        public int BytesPerSecondSent
        {
            get { return 0; }
        }

        public int BytesPerSecondReceived
        {
            get { return 0; }
        }

        public bool IsEveryoneReady
        {
            get
            {
                foreach (NetworkGamer gamer in m_allGamers)
                    if (!gamer.IsReady)
                        return false;
                return true;
            }
        }

        public NetworkGamer FindGamerById(byte gamerId)
        {
            foreach (NetworkGamer gamer in m_allGamers)
                if (gamer.Id == gamerId)
                    return gamer;
            return null;
        }

        public void StartGame()
        {
            SessionState = NetworkSessionState.Playing;
            m_pendingEvents.Enqueue(() => Raise(GameStarted, new GameStartedEventArgs()));
        }

        public void EndGame()
        {
            SessionState = NetworkSessionState.Lobby;
            foreach (NetworkGamer gamer in m_allGamers)
                gamer.IsReady = false;
            m_pendingEvents.Enqueue(() => Raise(GameEnded, new GameEndedEventArgs()));
        }

        /// <summary>Raises the events that are due, as the session's pump did once a frame.</summary>
        public void Update()
        {
            if (m_disposed)
                throw new ObjectDisposedException("NetworkSession");
            while (m_pendingEvents.Count > 0)
                m_pendingEvents.Dequeue()();
        }

        public void Dispose()
        {
            // Only sets the flag that Update checks; no other member refuses a disposed session,
            // and nothing in this stub ever raises GamerLeft or SessionEnded.
            m_disposed = true;
        }

        void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
                handler(this, args);
        }

        internal void Deliver(byte[] data, NetworkGamer sender)
        {
            foreach (LocalNetworkGamer gamer in m_localGamers)
                gamer.Enqueue(data, sender);
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list)
            : base(list)
        {
        }
    }

    /// <summary>The eight integer properties a session is described and searched by.</summary>
    public class NetworkSessionProperties
    {
        readonly int?[] m_values = new int?[8];

        public int? this[int index]
        {
            get { return m_values[index]; }
            set { m_values[index] = value; }
        }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag, byte id)
        {
            Gamertag = gamertag;
            Id = id;
        }

        public byte Id { get; private set; }
        public bool IsReady { get; set; }

        public virtual bool IsLocal
        {
            get { return false; }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession m_session;
        readonly Queue<KeyValuePair<byte[], NetworkGamer>> m_inbox = new Queue<KeyValuePair<byte[], NetworkGamer>>();

        internal LocalNetworkGamer(NetworkSession session, string gamertag, byte id)
            : base(gamertag, id)
        {
            m_session = session;
        }

        public override bool IsLocal
        {
            get { return true; }
        }

        public bool IsDataAvailable
        {
            get { return m_inbox.Count > 0; }
        }

        /// <summary>Sends the writer's bytes to every gamer of the session and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            // options is ignored: every packet reaches each local gamer's inbox, whole and in
            // order, before SendData returns.
            m_session.Deliver(data.TakeBytes(), this);
        }

        /// <summary>Puts the next packet into the reader, from its start; returns its length.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte[], NetworkGamer> packet = m_inbox.Dequeue();
            sender = packet.Value;
            data.Fill(packet.Key);
            return packet.Key.Length;
        }

        internal void Enqueue(byte[] data, NetworkGamer sender)
        {
            m_inbox.Enqueue(new KeyValuePair<byte[], NetworkGamer>(data, sender));
        }
    }

    /// <summary>A session of another machine found by a search (none ever is).</summary>
    public sealed class AvailableNetworkSession
    {
        AvailableNetworkSession()
        {
        }

        public string HostGamertag { get; private set; }
        public int CurrentGamerCount { get; private set; }
        public int OpenPublicGamerSlots { get; private set; }
        public QualityOfService QualityOfService { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection()
            : base(new List<AvailableNetworkSession>())
        {
        }
    }

    public sealed class QualityOfService
    {
        public TimeSpan AverageRoundtripTime { get; private set; }
        public bool IsAvailable { get; private set; }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }
}
