using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// Transact Source state parameter description
    /// </summary>
    [DataContract]
    public enum WSTransactSourceState
    {
        /// <summary>
        /// Source is Undefined
        /// </summary>
        [EnumMember]
        Undefined = 0,

        /// <summary>
        /// Source is Disabled
        /// </summary>
        [EnumMember]
        Disabled = 1,

        /// <summary>
        /// Source is suspended
        /// </summary>
        [EnumMember]
        Suspended = 2,

        /// <summary>
        /// Source is running
        /// </summary>
        [EnumMember]
        Running = 3
    }
}
