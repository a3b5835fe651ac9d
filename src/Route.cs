/*
 * Routes packets from connected clients to gateways, so that clients whose triggers expand to the
 * same key share one Gateway. AddClient applies the optional filter group, builds the key from the
 * triggers, and creates and reference-counts gateways. Forward looks up a client's gateway, while
 * RemoveClient and Reset dispose gateways that no longer serve anyone. One lock object guards the
 * tables and the trigger and filter lists, and gateway forwarding and disposal happen after that
 * lock is released.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Gurock.SmartInspect.Router
{
    public class Route : Traceable, IRoute
    {
        #region Fields

        /// <summary>
        /// Only stored and reported here; Router reads it to allow at most one default route.
        /// </summary>
        private bool m_IsDefault;
        private object m_Lock;
        private string m_Connections;
        /// <summary>
        /// Null until AddFilter is first called; a null filter lets every client through.
        /// </summary>
        private FilterGroup m_Filter;
        private IList<Gateway> m_Gateways;
        /// <summary>
        /// Holds each accepted client and its gateway; filtered-out clients never get an entry, so
        /// Forward drops their packets.
        /// </summary>
        private IDictionary<IClient, Gateway> m_ClientTable;
        /// <summary>
        /// Keyed by the dot-joined trigger expansion; with no triggers the key is the empty string,
        /// so all accepted clients share a single gateway.
        /// </summary>
        private IDictionary<string, Gateway> m_TriggersTable;
        /// <summary>
        /// Null until AddTrigger is first called; the list order fixes the order of parts in the
        /// key.
        /// </summary>
        private IList<ITrigger> m_Triggers;

        #endregion

        #region Construction

        public Route(string connections)
        {
            // The connections string is checked before anything is stored, so any exception from
            // the parser or protocol factory leaves the constructor and no Route is created.
            ValidateConnections(connections);
            m_Connections = connections;
            m_Lock = new object();
            m_TriggersTable = new Dictionary<string, Gateway>();
            m_Gateways = new List<Gateway>();
            m_ClientTable = new Dictionary<IClient, Gateway>();
        }

        void ValidateConnections(string connections)
        {
            Logging.Route.EnterMethod(this, "ValidateConnections");
            Logging.Route.LogMessage(connections);
            ConnectionsParser parser = new ConnectionsParser();
            parser.Parse(connections, new ConnectionsParserEventHandler(OnProtocol));
            Logging.Route.LeaveMethod(this, "ValidateConnections");
        }

        void OnProtocol(object sender, ConnectionsParserEventArgs args)
        {
            // The returned protocol is discarded; the call only puts each protocol name and its
            // options through the factory at construction time.
            ProtocolFactory.GetProtocol(args.Protocol, args.Options);
        }

        protected override void DoError(Exception error)
        {
            Logging.Route.LogException(error);
            base.DoError(error);
        }

        #endregion

        #region IRoute

        public bool IsDefault
        {
            get { return m_IsDefault; }
            set { m_IsDefault = value; }
        }

        public void AddClient(IClient client)
        {
            Logging.Route.EnterMethod(this, "AddClient");
            string name;
            Gateway gateway;
            
            lock (m_Lock)
            {
                if (m_Filter == null ||
                    m_Filter.Accepts(client))
                {
                    name = ExpandTriggers(client);

                    if (!m_TriggersTable.TryGetValue(
                        name, out gateway))
                    {
                        // A new gateway's errors go to HandleError, which logs them and passes
                        // them on through this route's own error handling.
                        gateway = CreateGateway(client);
                        gateway.OnError += new ErrorEventHandler(HandleError);
                        m_Gateways.Add(gateway);
                        m_TriggersTable[name] = gateway;
                    }

                    // Clients is the reference count that RemoveClient lowers; a gateway is
                    // disposed only when it drops to zero.
                    gateway.Clients++;
                    m_ClientTable[client] = gateway;
                }
                else
                {
                    Logging.Filter.LogWarning("Denied!");
                }
            }

            Logging.Route.LeaveMethod(this, "AddClient");
        }

        void HandleError(object sender, ErrorEventArgs e)
        {
            Logging.Route.EnterMethod(this, "HandleError");
            DoError(e.Exception);
            Logging.Route.LeaveMethod(this, "HandleError");
        }

        Gateway CreateGateway(IClient client)
        {
            string connections = ExpandConnections(client);
            return new Gateway(connections);
        }

        /// <summary>
        /// Joins each trigger's expansion for the client with dots; two triggers expanding to App1
        /// and hostA give the key App1.hostA, which any other client with the same expansions also
        /// gets.
        /// </summary>
        string ExpandTriggers(IClient client)
        {
            if (m_Triggers == null ||
                m_Triggers.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder result = new StringBuilder();

            foreach (ITrigger trigger in m_Triggers)
            {
                if (result.Length > 0)
                {
                    result.Append('.');
                }

                result.Append(trigger.Expand(client));
            }

            return result.ToString();
        }

        /// <summary>
        /// Replaces every occurrence of each trigger's Name in the connections string with that
        /// trigger's expansion, one trigger after another; if a trigger named N expands to App1,
        /// each N becomes App1. Without triggers the stored string is returned unchanged.
        /// </summary>
        string ExpandConnections(IClient client)
        {
            if (m_Triggers == null ||
                m_Triggers.Count == 0)
            {
                return m_Connections;
            }

            StringBuilder result = new StringBuilder(m_Connections);

            foreach (ITrigger trigger in m_Triggers)
            {
                result.Replace(trigger.Name, trigger.Expand(client));
            }

            return result.ToString();
        }

        public void Forward(IClient client, Packet packet)
        {
            Logging.Route.EnterMethod(this, "Forward");
            Gateway gateway = null;

            lock (m_Lock)
            {
                // Only the lookup is locked; the packet is forwarded after the lock is released,
                // so AddClient and RemoveClient on other threads are not held up by it.
                m_ClientTable.TryGetValue(client, out gateway);
            }

            if (gateway != null)
            {
                gateway.Forward(packet);
            }

            Logging.Route.LeaveMethod(this, "Forward");
        }

        public void RemoveClient(IClient client)
        {
            Logging.Route.EnterMethod(this, "RemoveClient");
            Gateway gateway = null;
            bool removed = false;

            lock (m_Lock)
            {
                m_ClientTable.TryGetValue(client, out gateway);

                if (gateway != null)
                {
                    m_ClientTable.Remove(client);

                    // When the last client leaves, the gateway is taken out of both tables, and
                    // disposal waits until the lock is released.
                    if (--gateway.Clients == 0)
                    {
                        removed = true;
                        m_Gateways.Remove(gateway);
                        // The entry is found by its gateway, since the triggers may have changed
                        // since AddClient.
                        foreach (KeyValuePair<string, Gateway> entry in m_TriggersTable)
                        {
                            if (entry.Value == gateway)
                            {
                                m_TriggersTable.Remove(entry.Key);
                                break;
                            }
                        }
                    }
                }
            }

            if (gateway != null && removed)
            {
                gateway.Dispose();
            }

            Logging.Route.LeaveMethod(this, "RemoveClient");
        }

        public void Reset()
        {
            Logging.Route.EnterMethod(this, "Reset");
            List<Gateway> gateways;

            lock (m_Lock)
            {
                // The gateways are copied before Clear so they can be disposed outside the lock;
                // triggers and filters are kept, so the route can accept clients again afterwards.
                gateways = new List<Gateway>(m_Gateways);
                Clear();
            }

            gateways.ForEach(delegate(Gateway g) { g.Dispose(); });

            Logging.Route.LeaveMethod(this, "Reset");
        }

        void Clear()
        {
            m_ClientTable.Clear();
            m_TriggersTable.Clear();
            m_Gateways.Clear();
        }

        public void AddTrigger(ITrigger trigger)
        {
            Logging.Route.EnterMethod(this, "AddTrigger");

            if (trigger == null)
            {
                throw new ArgumentNullException("trigger");
            }

            lock (m_Lock)
            {
                if (m_Triggers == null)
                {
                    m_Triggers = new List<ITrigger>();
                }

                // A trigger added after clients have connected only affects later clients;
                // existing gateways stay under the keys they were registered with.
                m_Triggers.Add(trigger);
            }

            Logging.Route.LeaveMethod(this, "AddTrigger");
        }

        public void RemoveTrigger(ITrigger trigger)
        {
            Logging.Route.EnterMethod(this, "RemoveTrigger");

            if (trigger == null)
            {
                throw new ArgumentNullException("trigger");
            }

            lock (m_Lock)
            {
                if (m_Triggers != null)
                {
                    m_Triggers.Remove(trigger);
                }
            }

            Logging.Route.LeaveMethod(this, "RemoveTrigger");
        }

        public void AddFilter(IFilter filter)
        {
            Logging.Route.EnterMethod(this, "AddFilter");

            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            lock (m_Lock)
            {
                if (m_Filter == null)
                {
                    // The first filter creates the FilterAll group that AddClient consults;
                    // removing filters later leaves the group in place instead of setting it back
                    // to null.
                    m_Filter = new FilterAll();
                }

                m_Filter.Add(filter);
            }

            Logging.Route.LeaveMethod(this, "AddFilter");
        }

        public void RemoveFilter(IFilter filter)
        {
            Logging.Route.EnterMethod(this, "RemoveFilter");

            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            lock (m_Lock)
            {
                if (m_Filter != null)
                {
                    m_Filter.Remove(filter);
                }
            }

            Logging.Route.LeaveMethod(this, "RemoveFilter");
        }

        #endregion
    }
}
