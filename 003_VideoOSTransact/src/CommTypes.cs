namespace VideoOS.Transact
{
    /// <summary>
    /// CommTypes - The communication type that can be used for sending events
    /// </summary>
    public enum CommTypes
    {
        /// <summary>
        /// User Datagram Protocol
        /// </summary>
        UDP = 0,
        /// <summary>
        /// Transmission Control Protocol
        /// </summary>
        TCP = 1
    }
}
