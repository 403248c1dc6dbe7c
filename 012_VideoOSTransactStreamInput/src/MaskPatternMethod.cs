namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// MaskPatternMethod - Use wildcards or regular expressions for matches
    /// </summary>
    public enum MaskPatternMethod
    {
        /// <summary>
        /// Use wildcards for match
        /// </summary>
        Wildcards = 0,
        /// <summary>
        /// Use regular expression for match
        /// </summary>
        RegularExpression = 1,
        /// <summary>
        /// Use events for match
        /// </summary>
        Events = 2,
    }
}
