namespace Framework.Online
{
    /// <summary>
    /// Interface that must be implemented to receive peer connection events. It is required in order to use network
    /// sending.
    /// </summary>
    public interface ISessionEventHandler
    {
        /// <summary>
        /// Called by the session when a new player is connected.
        /// </summary>
        /// <param name="player">New player.</param>
        void OnPlayerJoined(CPlayer player);

        /// <summary>
        /// Called by the session when a player disconnected from the session.
        /// </summary>
        /// <param name="player">Disconnected player.</param>
        void OnPlayerLeft(CPlayer player);

        /// <summary>
        /// Called by the session when all players have joined.
        /// </summary>
        void OnGameStarted();

        /// <summary>
        /// Called by the session when the game was finished.
        /// </summary>
        void OnGameEnded();

        /// <summary>
        /// Called by the session when it ended.
        /// </summary>
        void OnSessionEnded();

        /// <summary>
        /// Called every frame.
        /// </summary>
        /// <param name="elapsed"></param>
        void Update(TTime elapsed);
    }
}
