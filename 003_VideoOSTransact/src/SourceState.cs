namespace VideoOS.Transact
{
    /// <summary>
    /// State of a Transact source
    /// </summary>
    public enum SourceState
    {
        /// <summary>
        /// Source is Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Source is Disabled
        /// </summary>
        Disabled = 1,

        /// <summary>
        /// Source is suspended
        /// </summary>
        Suspended = 2,

        /// <summary>
        /// Source is running
        /// </summary>
        Running = 3
    }
}
