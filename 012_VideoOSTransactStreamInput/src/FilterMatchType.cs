namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// FilterMatchType
    /// </summary>
    public enum FilterMatchType
    {
        /// <summary>
        /// No match was found
        /// </summary>
        NoMatch = 0,
        /// <summary>
        /// Exact match
        /// </summary>
        MatchExact = 1,
        /// <summary>
        /// Can only match the prefix of filter
        /// </summary>
        MatchPrefix = 2,
    }
}
