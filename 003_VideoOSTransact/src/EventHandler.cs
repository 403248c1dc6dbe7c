using System;
using System.Collections.Generic;
using System.Text;
using VideoOS.Transact;
using System.Net.Sockets;
using System.Threading;

namespace VideoOS.Transact
{
    /// <summary>
    /// EventHandler used for udp event communication.<para></para>
    /// communicatation is done as a background process 
    /// </summary>
    public class EventHandler
    {
        private List<EventHandleObject> _eventList = new List<EventHandleObject>();
        private bool _stop = false;

        /// <summary>
        /// Run
        /// </summary>
        /// <returns>Starts the main handling of events. Should be invoked as a background process.</returns>
        public void Run()
        {
           
            TransactServer.GetInstance().NewEventObjEvent += new NewEventObjEventHandler(AddEventObject);
            TransactServer.GetInstance().StopEventHandlerEvent += new StopEventHandlerEventHandler(StopEventHandler);
            
            
            try
            {
               
                // As long as we have not been requested to stop we run through all the elements
                // in _eventList. All elements in the list are processed and we remove
                // the elements from the list when they are processed.
                while (!_stop)
                {
                    while (true)
                    {
                        EventHandleObject eventHandleObject;
                        lock (_eventList)
                        {
                            if (_eventList.Count == 0) break;
                            eventHandleObject = _eventList[0];
                            _eventList.RemoveAt(0);
                        }
                        try
                        {

                            // get all events from the event groups
                            ITransactEventConfigurations allEventConfigurations = TransactServer.GetInstance().EventConfigurations;

                            // load all the event configurations into a list of I'TransactEventConfiguration for further handling
                            List<ITransactEventConfiguration> eventConfigurationsToHandle = new List<ITransactEventConfiguration>();
                            foreach (ITransactEventConfiguration eventConf in allEventConfigurations)
                            {
                                eventConfigurationsToHandle.Add(eventConf);
                            }

                            // this list contains event groups that triggered events
                            List<ITransactEventConfiguration> eventGroupsThatTriggeredEvents = new List<ITransactEventConfiguration>();

                            // this list contains event groups that potentially may trigger events byt combination
                            List<ITransactEventConfiguration> eventGroupsThatMayTriggerEvents = new List<ITransactEventConfiguration>();

                            // go through all EventGroups in the EventHandleObject
                            foreach (Guid eventGrpId in eventHandleObject.EventGroupIds)
                            {
                                // send event, if anything matche this event group
                                bool eventTriggered = false;

                                ITransactEventConfiguration eventGrp = allEventConfigurations.Find(eventGrpId);
                                foreach (ITransactEvent eventItem in eventGrp.Events)
                                {
                                    // check to see if any of the search events matches the transaction line and UDP is enabled
                                    if (eventItem.ShouldSendEvent(eventHandleObject.EventString))
                                    {
                                        eventTriggered = true;
                                        // send event
                                        SendEvent(eventGrp.Host, eventGrp.Port, eventItem.EventString, eventGrp.CommType);
                                        // add this group to the list of groups that triggered events
                                        eventGroupsThatTriggeredEvents.Add(eventGrp);
                                    }
                                }

                                // add the groups with combination match definition to the list of "may trigger" 
                                if (!eventTriggered && eventGrp.EventGroupCombinationMatchDefinition != string.Empty)
                                {
                                    eventGroupsThatMayTriggerEvents.Add(eventGrp);
                                }
                            }

                            // we then check all the events that "may trigger", if they can be triggered by a combination of other matched events
                            // and we do this until no matches are found

                            //begin by assuming that we have a "may trigger match"
                            bool mayTriggerCombinationMatch = true;
                            List<ITransactEventConfiguration> removeEventGroupsThatMayTriggerEvents = new List<ITransactEventConfiguration>();
                            while (mayTriggerCombinationMatch)
                            {
                                mayTriggerCombinationMatch = false;
                                foreach (ITransactEventConfiguration mayTriggerEvent in eventGroupsThatMayTriggerEvents)
                                {
                                    if (mayTriggerEvent.IsTriggeredByEventGroupCombination(eventGroupsThatTriggeredEvents, eventConfigurationsToHandle))
                                    {
                                        mayTriggerCombinationMatch = true;

                                        // send event, if anything matche this event group
                                        SendEvent(mayTriggerEvent.Host, mayTriggerEvent.Port, mayTriggerEvent.EventGroupCombinationMatchEventString, mayTriggerEvent.CommType);
                                    
                                        // add this group to the list of groups that triggered events
                                        eventGroupsThatTriggeredEvents.Add(mayTriggerEvent);

                                        // remember to remove this event group from the "mayTriggerList" as it has already triggered
                                        removeEventGroupsThatMayTriggerEvents.Add(mayTriggerEvent);
                                
                                    }
                                }

                                // now do some cleanup of the mayTriggerlist
                                foreach (ITransactEventConfiguration theevent in removeEventGroupsThatMayTriggerEvents)
                                {
                                    eventGroupsThatMayTriggerEvents.Remove(theevent);
                                }
                                removeEventGroupsThatMayTriggerEvents.Clear();
                            }
                        }
                        catch (Exception ex)
                        {
                            TransactLogger.LogDebug("Event Handler - Failed to handle event(" + eventHandleObject.EventString + "): " + ex.Message);
                        }
                    }
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogDebug("Closing Event Handler - Failure: "+ ex.Message);
            }
            lock (_eventList)
            {
                foreach (EventHandleObject handleObj in _eventList)
                {
                    TransactLogger.LogDebug("Closing Event Handler - Event not send: " + handleObj.EventString);
                }
            }
        }

        private void StopEventHandler(object from, EventArgs args)
        {
            TransactServer.GetInstance().NewEventObjEvent -= new NewEventObjEventHandler(AddEventObject);
            TransactServer.GetInstance().StopEventHandlerEvent -= new StopEventHandlerEventHandler(StopEventHandler);
            _stop = true;
        }

        /// <summary>
        /// AddEvent
        /// </summary>
        /// <returns>Add a new EventHandleObject to the list of objects to evaluate</returns>
        private void AddEventObject(object from, NewEventObjEventArgs args)
        {
            lock (_eventList)
            {
                _eventList.Add(args.EventHandleObject);
            }
        }

        /// <summary>
        /// Sends an event by tcp or udp.
        /// </summary>
        /// <param name="host">target host name</param>
        /// <param name="port">target host port</param>
        /// <param name="eventString">the content of the event to send</param>
        /// <param name="commType">The communication type (TCP or UDP) to use when sending the event</param>
        public void SendEvent(string host, int port, string eventString, CommTypes commType)
        {
            switch (commType)
            {
                case CommTypes.TCP:
                    sendTcp(host, port, eventString);
                    break;
                default:
                    sendUdp(host, port, eventString);
                    break;
            }
        }

        private void sendTcp(string host, int port, string eventString)
        {
            try
            {
                using (TcpClient tcpClient = new TcpClient(host, port))
                {
                    TransactLogger.LogDebug("Event - Send TCP: " + host + "," + Convert.ToString(port) + "," + eventString);
                    Byte[] data = System.Text.Encoding.ASCII.GetBytes(eventString);
                    tcpClient.GetStream().Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogDebug("Event - Failed to send event(" + eventString + "):" + ex.Message);
            }
        }

        private void sendUdp(string host, int port, string eventString)
        {
            try
            {
                using (UdpClient udpClient = new UdpClient(host, port))
                {
                    TransactLogger.LogDebug("Event - Send UDP: " + host + "," + Convert.ToString(port) + "," + eventString);
                    Byte[] data = System.Text.Encoding.ASCII.GetBytes(eventString);
                    udpClient.Send(data, data.Length);
                    
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogDebug("Event - Failed to send event(" + eventString + "):" + ex.Message);
            }
        }
    }
    
    /// <summary>
    /// A list of event group Ids, the represent the event groups that triggered the events.
    /// </summary>
    public class EventHandleObject
    {
        private List<Guid> _eventGroupIds;
        /// <summary>
        /// EventGroupIds
        /// </summary>
        /// <returns>Return a list of event group ids</returns>
        public List<Guid> EventGroupIds
        {
            set { _eventGroupIds = value; }
            get { return _eventGroupIds; }
        }

        private string _eventString;
        /// <summary>
        /// EventString
        /// </summary>
        /// <returns>Return the receipt line event string that triggered the UDP events</returns>
        public string EventString
        {
            set { _eventString = value; }
            get { return _eventString; }
        }

        /// <summary>
        /// Create a new EventHandleObject
        /// </summary>
        public EventHandleObject(List<Guid> eventGroupIds, string eventString)
        {
            _eventGroupIds = eventGroupIds;
            _eventString = eventString;
        }
    }
}
