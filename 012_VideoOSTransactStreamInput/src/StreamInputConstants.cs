using System.Text;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Holds the names used as settings keys and the search method values stored under
    /// SEARCHMETHOD_KEY. All members are static, so the type is never instantiated.
    /// </summary>
    public class StreamInputConstants
    {
        #region Constant string key objects

        //Default names in registration 

        /// <summary>
        /// EscapeFilter key
        /// </summary>
        public static readonly string ESCAPEFILTER_KEY = "EscapeFilter";

        /// <summary>
        /// Encoding key
        /// </summary> 
        public static readonly string ENCODING_KEY = "Encoding";

        /// <summary>
        /// StartMask key
        /// </summary>
        public static readonly string STARTMASK_KEY = "StartMask";

        /// <summary>
        /// StopMask key
        /// </summary>
        public static readonly string STOPMASK_KEY = "StopMask";

        /// <summary>
        /// SearchMethod key
        /// </summary>
        public static readonly string SEARCHMETHOD_KEY = "SearchMethod";

        /// <summary>
        /// Search method -- "Wildcards"
        /// </summary>
        public static readonly string SEARCHMETHOD_WILDCARDS = "Wildcards";

        /// <summary>
        /// Search method -- "Regular Expression"
        /// </summary>
        public static readonly string SEARCHMETHOD_REGULAREXPRESSION = "Regular Expression";

        ///<summary>
        /// Search method -- "Events"
        /// </summary>
        public static readonly string SEARCHMETHOD_EVENTS = "Events";

        /// <summary>
        /// Text used for "no data" in data string field
        /// </summary>
        public static readonly string EMPTY_DATA_STRING = "@#NODATAFORKUKU#@";

        #endregion

        /// <summary>
        /// Private so the class serves only as a holder for the static key strings.
        /// </summary>
        private StreamInputConstants()
        {
        }
    }
}
