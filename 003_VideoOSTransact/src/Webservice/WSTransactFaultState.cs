using System;
using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// WSTransact Fault Exception State
    /// </summary>
    [DataContract]
    public enum WSTransactFaultState
    {
        /// <summary>
        /// No defined fault exception state
        /// </summary>
        [EnumMember]
        Undefined = 0,

        /// <summary>
        /// Token fault exception state
        /// </summary>
        [EnumMember]
        Token = 1,

        /// <summary>
        /// CLC fauit exception state
        /// </summary>
        [EnumMember]
        CLC = 2,

        /// <summary>
        /// Bad parameter fauit exception state
        /// </summary>
        [EnumMember]
        BadParameter = 3
    }
}
