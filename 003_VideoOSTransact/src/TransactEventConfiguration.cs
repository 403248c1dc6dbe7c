using System.Collections.Generic;
using System;
using System.Linq;
using VideoOS.Transact.Data;

namespace VideoOS.Transact
{
    /// <summary>
    ///     TransactEventConfiguration is used to read/store info for a single event-configuration.
    /// </summary>
    public class TransactEventConfiguration : ITransactEventConfiguration
    {
        private Guid _id = Guid.Empty;
        private string _name = "";
        private string _host = "";
        private int _port = 0;
        private CommTypes _commType;
        private ITransactEvents _events = null;
        private string _eventGroupCombinationMatchDefinition = "";
        private string _eventGroupCombinationMatchEventString = "";

        internal TransactEventConfiguration(Guid id, string name, string host, int port, CommTypes commType)
        {
            _id = id;
            _name = name;
            _host = host;
            _port = port;
            _commType = commType;
        }

        internal TransactEventConfiguration(Guid id, string name, string host, int port, string commTypeAsString)
        {
            _id = id;
            _name = name;
            _host = host;
            _port = port;
            // The parse ignores case; an unknown name throws ArgumentException from the
            // constructor.
            _commType = (CommTypes) Enum.Parse(typeof (CommTypes), commTypeAsString, true);
        }

        #region ITransactEventConfiguration Members

        /// <summary>
        ///     Gets and sets Id attribute. Only really valid if the configuration is read from a
        ///     <see
        ///         cref="Video.Data.TransactDbReader" />
        ///     object.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        ///     Gets and sets Name attribute.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        ///     Gets and sets host (computer/IP-number).
        /// </summary>
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        /// <summary>
        ///     Gets and sets port number to communicate on.
        /// </summary>
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        ///     Gets and sets the way this configuration communicates.
        /// </summary>
        public CommTypes CommType
        {
            get { return _commType; }
            set { _commType = value; }
        }

        /// <summary>
        ///     Gets and sets the events to listen for, defined for this configuration.
        /// </summary>
        public ITransactEvents Events
        {
            get { return _events; }
            set { _events = value; }
        }

        /// <summary>
        ///     Gets or sets the event group combination match definition
        /// </summary>
        /// <remarks>
        ///     The definition is represented in the following way
        ///     e.g.: "EventGroup1" AND "EventGroup2"
        ///     Note:
        ///     - The match can be combined by using the "AND", "OR" or "NOT" operator and parentheses
        /// </remarks>
        public string EventGroupCombinationMatchDefinition
        {
            get { return _eventGroupCombinationMatchDefinition; }
            set { _eventGroupCombinationMatchDefinition = value; }
        }

        /// <summary>
        ///     Gets or sets the event group combination match event string
        /// </summary>
        /// <remarks>
        ///     The business event is to be used for event match tests
        /// </remarks>
        public string EventGroupCombinationMatchEventString
        {
            get { return _eventGroupCombinationMatchEventString; }
            set { _eventGroupCombinationMatchEventString = value; }
        }

        /// <summary>
        ///     Verifies whether the current configuration is either triggered by the set of supplied configurations or not
        /// </summary>
        /// <returns>True if the current configuration matches the required pre event match requirement, false otherwise</returns>
        public bool IsTriggeredByEventGroupCombination(List<ITransactEventConfiguration> triggeredEventGroups,
            List<ITransactEventConfiguration> allEventGroups)
        {
            try
            {
                // An empty definition never triggers; a null definition throws at the character
                // loop and is caught, also giving false.
                if (EventGroupCombinationMatchDefinition == string.Empty)
                {
                    return false;
                }

                List<String> parts = new List<string>();

                String part = "";
                bool inString = false;

                // Tokenizer: quoted text is one token including its quotes, spaces separate
                // tokens, and parentheses are tokens of their own. For example "A" AND ("B" OR C)
                // gives "A", AND, (, "B", OR, C, ). An unclosed quote leaves the rest in a token
                // that is added at the end.
                foreach (char c in EventGroupCombinationMatchDefinition.ToCharArray())
                {
                    if (c == '\"' && inString == false)
                    {
                        inString = true;
                        part = "\"";
                        continue;
                    }
                    else if (c == '\"' && inString != false)
                    {
                        inString = false;
                        parts.Add(part + "\"");
                        part = string.Empty;
                        continue;
                    }
                    else if (inString)
                    {
                        part += c;
                        continue;
                    }

                    if (c == ' ')
                    {
                        if (part != string.Empty)
                        {
                            parts.Add(part);
                            part = string.Empty;
                        }
                    }
                    else if (c == '(' || c == ')')
                    {
                        if (part != string.Empty)
                        {
                            parts.Add(part);
                            part = string.Empty;
                        }
                        parts.Add(c.ToString());
                    }
                    else
                    {
                        part += c;
                    }
                }

                if (part != string.Empty)
                {
                    parts.Add(part);
                }

                List<object> temp = new List<object>();
                foreach (string part_ in parts)
                {
                    // Operators and TRUE/FALSE match in any case and are stored in upper case;
                    // every other token is treated as a group name.
                    if (part_.ToUpper() == "NOT" || part_.ToUpper() == "AND" || part_.ToUpper() == "OR" ||
                        part_.ToUpper() == "TRUE" || part_.ToUpper() == "FALSE")
                    {
                        temp.Add(part_.ToUpper());
                    }
                    else if (part_ == "(" || part_ == ")")
                    {
                        temp.Add(part_);
                    }
                    else
                    {
                        string trimmedPart = part_;
                        if (part_.StartsWith("\""))
                        {
                            trimmedPart = trimmedPart.Substring(1);
                        }

                        if (part_.EndsWith("\""))
                        {
                            trimmedPart = trimmedPart.Substring(0, trimmedPart.Length - 1);
                        }

                        ITransactEventConfiguration triggeredGroup;
                        ITransactEventConfiguration eventGroup;
                        try
                        {
                            // First throws when no triggered group has the name, which the catch
                            // uses as "not triggered". A triggered group becomes true and a known
                            // but untriggered one false. A reference to this configuration's own
                            // name, or to an unknown name, makes the whole check false.
                            triggeredGroup =
                                triggeredEventGroups.First(s => s.Name == trimmedPart);

                            if (triggeredGroup.Name != Name)
                            {
                                temp.Add(true);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch
                        {
                            try
                            {
                                eventGroup =
                                    allEventGroups.First(s => s.Name == trimmedPart);

                                if (eventGroup.Name != Name)
                                {
                                    temp.Add(false);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            catch
                            {
                                return false;
                            }
                        }
                    }
                }

                bool loopAgain = true;
                while (loopAgain)
                {
                    loopAgain = false;
                    int s = -1;
                    int e = -1;
                    object subResult = null;
                    // Finds the first ")" and the last "(" before it, so the innermost group is
                    // reduced first. For example (true AND (false OR true)) reduces the inner
                    // group to true and then the outer one.
                    for (int x = 0; x < temp.Count; x++)
                    {
                        if (temp[x] as string == "(")
                        {
                            s = x;
                        }
                        else if (temp[x] as string == ")")
                        {
                            e = x;
                            subResult = ParseSubMatchDefinition(temp.GetRange(s + 1, x - s - 1));
                            break;
                        }
                    }

                    // Only detects a lone "(" or a lone ")"; each pass reduces one group until no
                    // parentheses remain.
                    if ((s != -1 && e == -1) || (s == -1 && e != -1))
                        return false;

                    if (subResult != null)
                    {
                        temp.RemoveRange(s, e - s + 1);
                        temp.Insert(s, subResult);
                        loopAgain = true;
                    }
                }

                // The final list must reduce to a bool; a leftover operator throws an
                // InvalidCastException, which is caught and gives false.
                return (bool) ParseSubMatchDefinition(temp);
            }
            catch (Exception ex)
            {
                TransactLogger.LogException(String.Format("Failed to parse event group combination string({0}): ",
                    EventGroupCombinationMatchDefinition), ex);
                return false;
            }
        }

        #endregion

        private object ParseSubMatchDefinition(List<object> parts)
        {
            // Evaluates strictly left to right with no precedence: true OR false AND false becomes
            // (true OR false) AND false, which is false. NOT applies to the value right after it,
            // wherever it stands, before AND and OR are taken.
            while (parts.Count > 1)
            {
                int not = parts.LastIndexOf("NOT");
                if (not >= 0 && not + 1 < parts.Count)
                {
                    bool part1 = (bool) parts[not + 1];

                    parts.RemoveAt(not);
                    parts.RemoveAt(not);
                    parts.Insert(not, !part1);
                }
                else if (parts[1] as string == "AND")
                {
                    bool operationResult = ((bool) parts[0] && (bool) parts[2]);
                    parts.RemoveAt(0);
                    parts.RemoveAt(0);
                    parts.RemoveAt(0);
                    parts.Insert(0, operationResult);
                }
                else if (parts[1] as string == "OR")
                {
                    bool operationResult = ((bool) parts[0] || (bool) parts[2]);
                    parts.RemoveAt(0);
                    parts.RemoveAt(0);
                    parts.RemoveAt(0);
                    parts.Insert(0, operationResult);
                }
                else
                {
                    // An unexpected token order makes the result false rather than throwing.
                    return false;
                }
            }
            if (parts.Count == 1)
                return parts[0];
            else
                return false;
        }
    }
}
