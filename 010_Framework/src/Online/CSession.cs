using System;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Framework.Online
{
	// wraps XNA networking, provides a higher-level interface as well as some extra
	// functionalities
	public class CSession : GameComponent
	{
		internal enum EPropertyIndex
		{
			LOBBY = 0
		}

		/// <summary>
		/// Set by every constructor call, so Global() always returns the most recently constructed
		/// session; constructing a second one silently replaces the first.
		/// </summary>
		static CSession mInstance;
		NetworkSession mNetworkSession;
		CSessionFinder mFinder;	// finds available sessions
		PacketReader mPacketReader;
		PacketWriter mPacketWriter;
		IMessageFactory mMessageFactory;	// creates messages by type
		ISessionEventHandler mEventHandler;
		int mMaxBytesPerSecondSent;
		int mMaxBytesPerSecondReceived;

		// constructor
		public CSession( Game game, IMessageFactory msgFactory )
			: base( game )
		{
			mInstance = this;
			mNetworkSession = null;
			mFinder = new CSessionFinder();
			mPacketReader = new PacketReader();
			mPacketWriter = new PacketWriter();
			mEventHandler = null;
			// A null factory falls back to CDefaultMessageFactory, so ReceiveMessages never has to
			// check the factory for null.
			mMessageFactory = (msgFactory != null) ? msgFactory : new CDefaultMessageFactory();
		}

		// global instance getter
		public static CSession Global()
		{
			return mInstance;
		}

		// initialization callback
		public override void Initialize()
		{
			base.Initialize();
		}

		// update callback
		public override void Update(GameTime gameTime)
		{
			base.Update( gameTime );
			
			// update the network session, which will periodically transmit and receive
			// data from other players
			if ( mNetworkSession != null )
			{
				// These hold the peak rate seen since the last Create or Join, which resets both
				// to zero; they never decrease while a session lasts.
				mMaxBytesPerSecondSent = CMathUtils.Max( mMaxBytesPerSecondSent, mNetworkSession.BytesPerSecondSent );
				mMaxBytesPerSecondReceived = CMathUtils.Max( mMaxBytesPerSecondReceived, mNetworkSession.BytesPerSecondReceived );

				// The session pointer is checked again inside, because a failed update calls
				// Disconnect and leaves mNetworkSession null for the rest of this frame.
				SafeUpdateNetworkSession();

				// receive messages from other players, called after updating the session
				ReceiveMessages();

				// if an event handler has been specified, update it with current time
				if ( mEventHandler != null )
				{
					// Runs even when the update above just disconnected, so the handler still gets
					// its time step in the frame it was told the session ended.
					mEventHandler.Update( new TTime( gameTime.ElapsedGameTime ) );
				}
			}
		}

		// UPDATING NETWORK

		// safely updates network session
		void SafeUpdateNetworkSession()
		{
			if ( mNetworkSession != null )
			{
				try
				{
					// Any exception here is treated as a lost session rather than being passed on
					// to the game loop.
					mNetworkSession.Update();
				}
				catch
				{
					// if session update fails, forcibly disconnect
					Disconnect();

					// then notify event handler about it
					if ( mEventHandler != null )
					{
						mEventHandler.OnSessionEnded();
					}
				}
			}
		}

		// EVENTS

		// sets event handler
		public void SetEventHandler( ISessionEventHandler handler )
		{
			mEventHandler = handler;
		}

		// gets event handler
		public ISessionEventHandler GetEventHandler()
		{
			return mEventHandler;
		}

		// SYNTAX SUGAR

		// returns true if a session is active
		public bool IsConnected()
		{
			return mNetworkSession != null;
		}

		// returns true if local player is session host
		public bool IsHost()
		{
			return ( mNetworkSession != null && mNetworkSession.IsHost );
		}

		// returns true if the session is active and in lobby state
		public bool IsInLobby()
		{
			return ( mNetworkSession != null && mNetworkSession.SessionState == NetworkSessionState.Lobby );
		}

		// returns true if the session is active and in playing state
		public bool IsPlaying()
		{
			return ( mNetworkSession != null && mNetworkSession.SessionState == NetworkSessionState.Playing );
		}

		// starts the game
		public void StartGame()
		{
			if ( mNetworkSession != null && mNetworkSession.IsHost && mNetworkSession.SessionState == NetworkSessionState.Lobby )
			{
				mNetworkSession.StartGame();
				// The LOBBY property mirrors the session state: 1 while in lobby and 0 while
				// playing. StartGame and EndGame keep it in step, and only the host ever writes
				// it.
				mNetworkSession.SessionProperties[ (int)EPropertyIndex.LOBBY ] = 0;

				Trace.WriteLine( "Lobby -> Game" );
			}
		}

		// ends the game, returns to lobby
		public void EndGame()
		{
			if ( mNetworkSession != null && mNetworkSession.IsHost && mNetworkSession.SessionState == NetworkSessionState.Playing )
			{
				mNetworkSession.EndGame();
				mNetworkSession.SessionProperties[ (int)EPropertyIndex.LOBBY ] = 1;

				Trace.WriteLine( "Game -> Lobby" );
			}
		}

		// CONNECTING, DISCONNECTING, JOINING

		// disconnects from the current session
		public void Disconnect()
		{
			// Safe to call repeatedly or with no session; the reference is cleared after Dispose
			// so IsConnected turns false at once.
			if ( mNetworkSession != null )
			{
				mNetworkSession.Dispose();
				mNetworkSession = null;

				Trace.WriteLine( "Session disconnected" );
			}
		}

		// parameter struct for Create method
		public struct TParams
		{
			public bool mXboxLive;	// if true, use XBoxLive, otherwise use System Link
			public int mMaxPlayers;	// maximum number of players allowed in session
			public TTime mLatency;	// simulated latency time
			public float mPacketLoss;	// simulated packet loss in range [0; 1]
		};

		// creates a new session with the specified parameters
		public void Create( TParams param )
		{
			// The same Xbox Live / System Link mapping is used by BeginSessionSearch, so a search
			// only finds sessions created with the same flag.
			NetworkSessionType sessionType = param.mXboxLive ? NetworkSessionType.PlayerMatch : NetworkSessionType.SystemLink;
			NetworkSessionProperties properties = new NetworkSessionProperties();
			// A new session always starts in the lobby, so the property starts at 1 to match the
			// lobby state.
			properties[(int)EPropertyIndex.LOBBY] = 1;

			// Allows one local gamer and no private slots. Create does not catch failures, unlike
			// Join, and it overwrites any session that is still open.
			mNetworkSession = NetworkSession.Create( sessionType, 1, param.mMaxPlayers, 0, properties );

			Trace.WriteLine( "Session created" );
			// ConfigureSession must run after the session is assigned, because it reads the
			// session before resetting the byte-rate peaks.
			ConfigureSession( param );
			SubscribeToEvents();
		}

		// sets parameters to the network session based on the passed values
		void ConfigureSession( TParams param )
		{
			if ( mNetworkSession != null )
			{
				// With host migration off, the session ends when the host leaves, and clients are
				// told through OnSessionEnded.
				mNetworkSession.AllowHostMigration = false;
				mNetworkSession.AllowJoinInProgress = true;

				mNetworkSession.SimulatedLatency = param.mLatency.ToTimeSpan();
				// Any value outside the range is pulled in, so -0.5 becomes 0 and 1.5 becomes 1.
				mNetworkSession.SimulatedPacketLoss = CMathUtils.Clamp( param.mPacketLoss, 0.0f, 1.0f );
			}

			// reset network monitors
			mMaxBytesPerSecondSent = 0;
			mMaxBytesPerSecondReceived = 0;
		}

		// starts listening to network session events
		void SubscribeToEvents()
		{
			if ( mNetworkSession != null )
			{
				mNetworkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>( OnPlayerJoined );
				mNetworkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>( OnPlayerLeft );
				mNetworkSession.GameStarted += new EventHandler<GameStartedEventArgs>( OnGameStarted );
				mNetworkSession.GameEnded += new EventHandler<GameEndedEventArgs>( OnGameEnded );
				mNetworkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>( OnSessionEnded );
			}
		}

		// begins listening for sessions
		public void BeginSessionSearch( bool xboxLive )
		{
			mFinder.BeginSearch( xboxLive ? NetworkSessionType.PlayerMatch : NetworkSessionType.SystemLink, 1 );
		}

		// returns true if session search completed
		public bool SessionSearchCompleted()
		{
			return mFinder.SearchCompleted();
		}

		// gets session finder
		public CSessionFinder GetSessionFinder()
		{
			return mFinder;
		}

		// joins the session with the specified index, returns false on error
		public bool Join( int sessionIndex )
		{
			bool result = false;

			// Refused while already connected or when the index is out of range, and false is
			// returned in either case.
			if ( mNetworkSession == null  && sessionIndex >= 0 && sessionIndex < mFinder.GetSessionCount() )
			{
				// The result is set to true before the attempt, and only the catch below turns it
				// back to false.
				result = true;

				AvailableNetworkSession session = mFinder.GetSession( sessionIndex );

				try
				{
					mNetworkSession = NetworkSession.Join( session );
				}
				catch
				{
					// error joining session
					result = false;
					
					// disconnect (in case the session was created)
					Disconnect();
				}

				if ( result )
				{
					Trace.WriteLine( String.Format( "Joined {0}'s session", session.HostGamertag ) );
					// Events are hooked up only after a successful join, so a failed attempt
					// leaves no handlers attached.
					SubscribeToEvents();

					// reset network monitors
					mMaxBytesPerSecondSent = 0;
					mMaxBytesPerSecondReceived = 0;
				}
			}

			return result;
		}

		// event that's called when a new player joins the session
		void OnPlayerJoined( object sender, GamerJoinedEventArgs ev )
		{
			Trace.WriteLine( String.Format( "{0} joined the session", ev.Gamer.Gamertag ) );

			CPlayer player = new CPlayer( ev.Gamer.Id, ev.Gamer.IsLocal, ev.Gamer.Gamertag );
			// The CPlayer is stored in the gamer's Tag, and GetPlayer, GetLocalPlayer and
			// ReceiveMessages read it from there. Gamers that joined before the events were
			// subscribed have no Tag set.
			ev.Gamer.Tag = player;

			if ( mEventHandler != null )
			{
				mEventHandler.OnPlayerJoined( player );
			}
		}

		// event that's called when the player leaves the session
		void OnPlayerLeft( object sender, GamerLeftEventArgs ev )
		{
			Trace.WriteLine( String.Format( "{0} left the session", ev.Gamer.Gamertag ) );

			// The player is read before the Tag is cleared, so the handler still receives the
			// CPlayer that is leaving.
			CPlayer player = ev.Gamer.Tag as CPlayer;
			if ( ev.Gamer.Tag != null )
			{
				ev.Gamer.Tag = null;
			}

			if ( player != null && mEventHandler != null )
			{
				mEventHandler.OnPlayerLeft( player );
			}
		}

		// event that's called when the game starts
		void OnGameStarted( object sender, GameStartedEventArgs ev )
		{
			Trace.WriteLine( "Game started" );

			if ( mEventHandler != null )
			{
				mEventHandler.OnGameStarted();
			}
		}

		// event that's called when the game ends
		void OnGameEnded( object sender, GameEndedEventArgs ev )
		{
			Trace.WriteLine( "Game ended" );

			if ( mEventHandler != null )
			{
				mEventHandler.OnGameEnded();
			}
		}

		// event that's called when session ends
		void OnSessionEnded( object sender, NetworkSessionEndedEventArgs ev )
		{
			Trace.WriteLine( "Session ended" );

			if ( mEventHandler != null )
			{
				mEventHandler.OnSessionEnded();
			}
		}

		// get the number of players (locals and remotes) in lobby
		public int GetAllPlayersCount()
		{
			if ( mNetworkSession == null )
				return 0;

			return mNetworkSession.AllGamers.Count;
		}

		// get the number of remote players in lobby
		public int GetRemotePlayersCount()
		{
			if ( mNetworkSession == null )
				return 0;

			return mNetworkSession.RemoteGamers.Count;
		}

		// get name of the player at specified index in remote players array
		public string GetRemotePlayerName( int index )
		{
			if ( mNetworkSession == null || index < 0 || index >= mNetworkSession.RemoteGamers.Count )
				return "";

			return mNetworkSession.RemoteGamers[index].Gamertag;
		}

		// query if a remote player is ready
		public bool IsRemotePlayerReady( int index )
		{
			if ( mNetworkSession == null || index < 0 || index >= mNetworkSession.RemoteGamers.Count )
				return false;

			return mNetworkSession.RemoteGamers[index].IsReady;
		}

		// notify that this player is ready to start the game
		public void NotifyLocalPlayerReady( bool ready )
		{
			// local player must exist and session must be in lobby state
			if ( mNetworkSession != null && mNetworkSession.LocalGamers.Count > 0 && mNetworkSession.SessionState == NetworkSessionState.Lobby )
			{
				// Readiness can only change in the lobby. Calls made while playing, or with no
				// local gamer, are ignored.
				mNetworkSession.LocalGamers[0].IsReady = ready;
			}
		}

		// query if all players are ready to start the game
		public bool AreAllPlayersReady()
		{
			if ( mNetworkSession == null )
				return false;

			return mNetworkSession.IsEveryoneReady;
		}

		public CPlayer GetLocalPlayer()
		{
			if ( mNetworkSession == null )
				return null;

			return ( mNetworkSession.LocalGamers.Count > 0 ) ? mNetworkSession.LocalGamers[0].Tag as CPlayer : null;
		}

		public CPlayer GetPlayer( int index )
		{
			if ( mNetworkSession == null || index < 0 || index >= mNetworkSession.AllGamers.Count )
				return null;

			return mNetworkSession.AllGamers[index].Tag as CPlayer;
		}

		internal NetworkGamer FindGamerById( byte id )
		{
			if ( mNetworkSession == null )
				return null;

			return mNetworkSession.FindGamerById( id );
		}

		// message management

		// sends a message to all players (including local player)
		public void SendMessage( CMessage msg )
		{
			if ( msg != null && mNetworkSession != null && mNetworkSession.LocalGamers.Count > 0 )
			{
				// Pack is expected to fill the shared mPacketWriter, which SendData then sends and
				// empties. Both steps must happen together on the same writer.
				msg.Pack();

				LocalNetworkGamer localGamer = mNetworkSession.LocalGamers[0];

				localGamer.SendData( mPacketWriter, msg.GetSendOptions() );
			}
		}

		// receives messages from all players, called every frame
		void ReceiveMessages()
		{
			if ( mNetworkSession != null && mNetworkSession.LocalGamers.Count > 0 )
			{
				LocalNetworkGamer localGamer = mNetworkSession.LocalGamers[0];

				while ( localGamer.IsDataAvailable )
				{
					NetworkGamer sender;
					// Every packet must be read, including the ones that are then discarded,
					// otherwise IsDataAvailable stays true and this loop never ends.
					localGamer.ReceiveData( mPacketReader, out sender );
					
					// discard messages sent by local player
					if ( sender != null && !sender.IsLocal )
					{
						// Wire layout: an Int32 message type, then a Boolean source flag, then the
						// body that Unpack reads.
						int type = mPacketReader.ReadInt32();
						bool fromRemote = mPacketReader.ReadBoolean();

						CMessage msg = mMessageFactory.CreateMessage( type, false, false, false );
						msg.Unpack();

						// When the flag is false the message goes to the local player rather than
						// to the sender; a sender with no Tag gets a null player and the message
						// is dropped.
						CPlayer player = fromRemote ? sender.Tag as CPlayer : GetLocalPlayer();

						if ( player != null )
						{
							player.Dispatch( msg );
						}
					}
				}
			}
		}

		// gets packet reader (for advanced users, packets should be handled by player and message)
		internal PacketReader GetPacketReader()
		{
			return mPacketReader;
		}

		// gets packet writer (for advanced users, packets should be handled by player and message)
		internal PacketWriter GetPacketWriter()
		{
			return mPacketWriter;
		}
	}
}
