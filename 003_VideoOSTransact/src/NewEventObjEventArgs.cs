using System;

namespace VideoOS.Transact
{
    /// <summary>
    /// The event arguments for the TransactServer.NewEventObjEvent event
    /// </summary>
    public class NewEventObjEventArgs : EventArgs
    {
        private EventHandleObject _evenHandleObject;
        /// <summary>
        /// EventHandleObject
        /// </summary>
        /// <returns>When the event is forwarded the eventhandlerobject is returned</returns>
        public EventHandleObject EventHandleObject { get { return _evenHandleObject; } }
        
        /// <summary>
        /// Create a new NewEventObjEventArgs
        /// </summary>
        internal NewEventObjEventArgs(EventHandleObject evenHandleObject)
        {
            _evenHandleObject = evenHandleObject;
        }
    }
}
