namespace iSMP3Configurator.Model
{
    /// <summary>
    /// How a player is connected
    /// </summary>
    public enum ConnectionsMode
    {
        /// <summary>
        /// Passed to ClientManager.AddClient when a player is created.
        /// </summary>
        TCP,
        RS232
    }
}
