/*
 * Connects listeners to routes: every connect, packet and disconnect event from a listener is
 * passed to each registered route while the router's lock is held. Start and Stop move the router
 * through the Stopped, Started and Stopping states. Listeners and routes can be added in any
 * state, but listeners are only launched by Start. Errors raised by routes and listeners, and
 * failures caught while starting or stopping them, go to DoError, which logs them before the base
 * class handles them.
 */
using System;
using System.Collections.Generic;

namespace Gurock.SmartInspect.Router
{
    public class Router : Traceable
    {
        #region Fields

        /// <summary>
        /// At most one route is the default; it is also kept in m_Routes and gets events like every
        /// other route.
        /// </summary>
        private IRoute m_DefaultRoute;
        /// <summary>
        /// Both lists are created by the first Add call, so null means nothing was ever added.
        /// </summary>
        private IList<IRoute> m_Routes;
        private IList<IListener> m_Listeners;
        /// <summary>
        /// Guards the lists and the state, and is also the monitor that Stop waits on and pulses.
        /// </summary>
        private object m_Lock;
        private RouterState m_State;

        #endregion

        #region Construction

        public Router()
        {
            m_Lock = new object();
            m_State = RouterState.Stopped;
        }

        #endregion

        #region Properties

        public RouterState State
        {
            get { return m_State; }
        }

        protected override void DoError(Exception error)
        {
            Logging.Router.LogException(error);
            base.DoError(error);
        }

        #endregion

        #region Members

        public void AddRoute(IRoute route)
        {
            Logging.Router.EnterMethod(this, "AddRoute");

            if (route == null)
            {
                throw new ArgumentNullException("route");
            }

            // RemoveRoute detaches with a new but equal delegate, which works because delegates
            // compare by target and method.
            route.OnError += new ErrorEventHandler(HandleError);

            lock (m_Lock)
            {
                if (m_Routes == null)
                {
                    m_Routes = new List<IRoute>();
                }

                if (route.IsDefault)
                {
                    // A second default route is rejected with RouterException, and the first one
                    // stays in place.
                    if (m_DefaultRoute != null)
                    {
                        throw new RouterException(
                            "Default route already set");
                    }
                    
                    m_DefaultRoute = route;
                }

                m_Routes.Add(route);
            }

            Logging.Router.LeaveMethod(this, "AddRoute");
        }

        public void RemoveRoute(IRoute route)
        {
            Logging.Router.EnterMethod(this, "RemoveRoute");

            if (route == null)
            {
                throw new ArgumentNullException("route");
            }

            route.OnError -= new ErrorEventHandler(HandleError);

            lock (m_Lock)
            {
                if (m_Routes != null)
                {
                    m_Routes.Remove(route);
                }

                if (route == m_DefaultRoute)
                {
                    m_DefaultRoute = null;
                }
            }

            Logging.Router.LeaveMethod(this, "RemoveRoute");
        }

        public void AddListener(IListener listener)
        {
            Logging.Router.EnterMethod(this, "AddListener");

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            // These four handlers are the only way this router learns of clients and packets from
            // a listener.
            listener.OnConnect += new ListenerEventHandler(HandleConnect);
            listener.OnDisconnect += new ListenerEventHandler(HandleDisconnect);
            listener.OnError += new ErrorEventHandler(HandleError);
            listener.OnPacket += new ListenerEventHandler(HandlePacket);

            lock (m_Lock)
            {
                if (m_Listeners == null)
                {
                    m_Listeners = new List<IListener>();
                }

                m_Listeners.Add(listener);
            }

            Logging.Router.LeaveMethod(this, "AddListener");
        }

        public void RemoveListener(IListener listener)
        {
            Logging.Router.EnterMethod(this, "RemoveListener");

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            listener.OnConnect -= new ListenerEventHandler(HandleConnect);
            listener.OnDisconnect -= new ListenerEventHandler(HandleDisconnect);
            listener.OnError -= new ErrorEventHandler(HandleError);
            listener.OnPacket -= new ListenerEventHandler(HandlePacket);

            lock (m_Lock)
            {
                if (m_Listeners != null)
                {
                    m_Listeners.Remove(listener);
                }
            }

            Logging.Router.LeaveMethod(this, "RemoveListener");
        }

        public void Start()
        {
            Logging.Router.EnterMethod(this, "Start");

            lock (m_Lock)
            {
                // Start is allowed only from Stopped; a router that is still Stopping also throws,
                // so Start must come after Stop has returned.
                if (m_State != RouterState.Stopped)
                {
                    throw new RouterException("Router already running");
                }

                if (m_Listeners != null)
                {
                    foreach (IListener listener in m_Listeners)
                    {
                        // A listener that fails to start is reported and skipped; the others still
                        // start and the state still becomes Started.
                        try
                        {
                            listener.Start();
                        }
                        catch (Exception error)
                        {
                            DoError(error);
                        }
                    }
                }

                m_State = RouterState.Started;
            }

            Logging.Router.LeaveMethod(this, "Start");
        }

        public void Stop()
        {
            Logging.Router.EnterMethod(this, "Stop");
            IList<IListener> listeners = null;
            IList<IRoute> routes = null;

            lock (m_Lock)
            {
                // Only the caller that finds the router Started takes snapshots and does the work;
                // a caller arriving while it is Stopping gets none, and on a stopped router Stop
                // does nothing.
                if (m_State == RouterState.Started)
                {
                    m_State = RouterState.Stopping;
                    // Snapshots let listeners and routes be stopped outside the lock, since their
                    // event handlers take the same lock.
                    // A router without listeners or routes gets empty snapshots.
                    listeners = m_Listeners != null ? new List<IListener>(m_Listeners) : new List<IListener>();
                    routes = m_Routes != null ? new List<IRoute>(m_Routes) : new List<IRoute>();
                }
            }

            if (listeners != null)
            {
                foreach (IListener listener in listeners)
                {
                    try
                    {
                        // Listeners are stopped before routes are reset; a failure on one listener
                        // is reported and the rest are still stopped.
                        listener.Stop();
                    }
                    catch (Exception error)
                    {
                        DoError(error);
                    }
                }

                listeners.Clear();
            }

            if (routes != null)
            {
                foreach (IRoute route in routes)
                {
                    try
                    {
                        // For a Route, Reset disposes its gateways and forgets its clients but
                        // keeps triggers and filters for the next Start.
                        route.Reset();
                    }
                    catch (Exception error)
                    {
                        DoError(error);
                    }
                }

                routes.Clear();
            }

            lock (m_Lock)
            {
                // A non-null snapshot marks the caller that did the stopping: it sets Stopped and
                // wakes every waiting Stop. Another caller that still sees Stopping releases the
                // lock inside Wait until that pulse arrives.
                if (listeners != null)
                {
                    m_State = RouterState.Stopped;
                    Logging.Router.LogWarning("Signaling!");
                    System.Threading.Monitor.PulseAll(m_Lock);
                }
                else if (m_State == RouterState.Stopping)
                {
                    Logging.Router.LogWarning("Waiting..");
                    System.Threading.Monitor.Wait(m_Lock);
                }
            }

            Logging.Router.LeaveMethod(this, "Stop");
        }

        /// <summary>
        /// Holding the router lock keeps the route list fixed during the loop and serializes
        /// packets with connects and disconnects; Route takes its own lock inside, so the lock
        /// order here is router lock then route lock.
        /// </summary>
        void HandlePacket(object sender, ListenerEventArgs args)
        {
            Logging.Router.EnterMethod(this, "HandlePacket");

            lock (m_Lock)
            {
                if (m_Routes != null)
                {
                    foreach (IRoute route in m_Routes)
                    {
                        route.Forward(args.Client, args.Packet);
                    }
                }
            }

            Logging.Router.LeaveMethod(this, "HandlePacket");
        }

        /// <summary>
        /// Every route is offered the client; a Route whose filter denies it keeps no entry, so
        /// later packets from that client skip that route.
        /// </summary>
        void HandleConnect(object sender, ListenerEventArgs args)
        {
            Logging.Router.EnterMethod(this, "HandleConnect");

            lock (m_Lock)
            {
                if (m_Routes != null)
                {
                    foreach (IRoute route in m_Routes)
                    {
                        route.AddClient(args.Client);
                    }
                }
            }

            Logging.Router.LeaveMethod(this, "HandleConnect");
        }

        /// <summary>
        /// Every route is told, even those that never accepted the client; Route ignores a client
        /// it has no gateway for.
        /// </summary>
        void HandleDisconnect(object sender, ListenerEventArgs args)
        {
            Logging.Router.EnterMethod(this, "HandleDisconnect");

            lock (m_Lock)
            {
                if (m_Routes != null)
                {
                    foreach (IRoute route in m_Routes)
                    {
                        route.RemoveClient(args.Client);
                    }
                }
            }

            Logging.Router.LeaveMethod(this, "HandleDisconnect");
        }

        void HandleError(object sender, ErrorEventArgs e)
        {
            Logging.Listener.EnterMethod(this, "HandleError");
            DoError(e.Exception);
            Logging.Listener.LeaveMethod(this, "HandleError");
        }
        
        #endregion
    }
}
