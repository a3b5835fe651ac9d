/*
 * Base for listeners that accept client connections and relay each client's packets as events.
 * Start and Stop move a shared state under one lock and call the subclass's ImplStart and
 * ImplStop; the subclass passes each accepted connection to Accept as a ClientNotifier. Notifier
 * packets flow through HandlePacket into DoPacket, which raises OnConnect on a client's first
 * forwarded packet before OnPacket, and a notifier's disconnect removes it and raises
 * OnDisconnect. Stop blocks until the subclass calls SetStopped.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Gurock.SmartInspect.SDK;

namespace Gurock.SmartInspect.Router {

	public abstract class Listener : Traceable, IListener {
		private readonly object m_Lock;
		/// <summary>
		/// Running notifiers; guarded by m_Lock.
		/// </summary>
		private readonly IList<ClientNotifier> m_Notifiers;
		/// <summary>
		/// Moves Stopped, Started, Stopping and back to Stopped, the last step only through
		/// SetStopped.
		/// </summary>
		private ListenerState m_State;

		public Listener() {
			m_Lock = new object();
			m_Notifiers = new List<ClientNotifier>();
			m_State = ListenerState.Stopped;
		}

		protected override void DoError(System.Exception error) {
			Logging.Listener.LogException(error);

			base.DoError(error);
		}

		public ListenerState State {
			get {
				return m_State;
			}
		}

		#region Implementation physical listener

		protected abstract void ImplStart();
		protected abstract void ImplStop();

		#endregion

		#region Locking

		/// <summary>
		/// Exposes the same monitor to subclasses so they can check State and restart as one step
		/// relative to Stop; each Lock needs a matching Unlock.
		/// </summary>
		protected void Lock() {
			Monitor.Enter(m_Lock);
		}

		protected void Unlock() {
			Monitor.Exit(m_Lock);
		}

		#endregion

		#region Start

		public void Start() {
			Logging.Listener.EnterMethod(this, "Start");

			lock (m_Lock) {
				if (m_State != ListenerState.Stopped) {
					throw new ListenerException("Listener already running");
				}

				// Runs before the state changes, so if ImplStart throws the listener stays Stopped
				// and Start can be called again.
				ImplStart();

				m_State = ListenerState.Started;
			}

			Logging.Listener.LeaveMethod(this, "Start");
		}

		#endregion

		#region Stop

		public void Stop() {
			Logging.Listener.EnterMethod(this, "Stop");

			IList<ClientNotifier> notifiers = null;

			lock (m_Lock) {
				if (m_State == ListenerState.Started) {
					m_State = ListenerState.Stopping;

					// The list is copied and cleared under the lock, but the notifiers are stopped
					// outside it: each notifier Stop blocks until its thread ends, and a thread
					// already inside HandleDisconnect needs m_Lock in RemoveNotifier.
					notifiers = new List<ClientNotifier>(m_Notifiers);
					m_Notifiers.Clear();

					ImplStop();
				}
			}

			if (notifiers != null) {
				foreach (ClientNotifier notifier in notifiers) {
					// Handlers are detached before stopping, so notifiers shut down here raise no
					// events into this listener; removing a new delegate works because delegates
					// with the same target and method compare equal.
					notifier.OnPacket -= new ClientEventHandler(this.HandlePacket);
					notifier.OnDisconnect -= new EventHandler(this.HandleDisconnect);
					notifier.OnError -= new ErrorEventHandler(this.HandleError);

					try {
						notifier.Stop();
					} catch (Exception e) {
						// Errors are reported one by one so a failing notifier does not keep the
						// rest from stopping.
						this.DoError(e);
					}
				}

				notifiers.Clear();
			}

			lock (m_Lock) {
				if (m_State == ListenerState.Stopping) {
					Logging.Listener.LogWarning("Waiting..");

					// Waits for the subclass to call SetStopped; if ImplStop already did so
					// synchronously the state is Stopped and no wait happens.
					Monitor.Wait(m_Lock);
				}
			}

			Logging.Listener.LeaveMethod(this, "Stop");
		}

		protected void SetStopped() {
			Logging.Listener.EnterMethod(this, "SetStopped");

			lock (m_Lock) {
				m_State = ListenerState.Stopped;

			    Logging.Listener.LogWarning("Signaling!");
				Monitor.PulseAll(m_Lock);
			}

			Logging.Listener.LeaveMethod(this, "SetStopped");
		}

		#endregion

		#region Accept

		/// <summary>
		/// The notifier is registered before it is started, so no packet or disconnect can arrive
		/// before AddNotifier attaches handlers.
		/// </summary>
		protected void Accept(ClientNotifier notifier) {
			AddNotifier(notifier);
			notifier.Start();
		}

		#endregion

		#region Notifier

		private void AddNotifier(ClientNotifier notifier) {
			Logging.Listener.EnterMethod(this, "AddNotifier");

			notifier.OnPacket += new ClientEventHandler(this.HandlePacket);
			notifier.OnDisconnect += new EventHandler(this.HandleDisconnect);
			notifier.OnError += new ErrorEventHandler(this.HandleError);

			lock (m_Lock) {
				m_Notifiers.Add(notifier);
			}

			Logging.Listener.LeaveMethod(this, "AddNotifier");
		}

		private void RemoveNotifier(ClientNotifier notifier) {
			Logging.Listener.EnterMethod(this, "RemoveNotifier");

			notifier.OnPacket -= new ClientEventHandler(this.HandlePacket);
			notifier.OnDisconnect -= new EventHandler(this.HandleDisconnect);
			notifier.OnError -= new ErrorEventHandler(this.HandleError);

			lock (m_Lock) {
				m_Notifiers.Remove(notifier);
			}

			Logging.Listener.LeaveMethod(this, "RemoveNotifier");
		}

		private void HandleDisconnect(object sender, EventArgs e) {
			Logging.Listener.EnterMethod(this, "HandleDisconnect");

			// Events from any sender other than a ClientNotifier are ignored.
			ClientNotifier notifier = sender as ClientNotifier;

			if (notifier != null) {
				this.RemoveNotifier(notifier);
				this.DoDisconnect(notifier.Client);
			}

			Logging.Listener.LeaveMethod(this, "HandleDisconnect");
		}

		private void HandleError(object sender, ErrorEventArgs e) {
			Logging.Listener.EnterMethod(this, "HandleError");

			this.DoError(e.Exception);

			Logging.Listener.LeaveMethod(this, "HandleError");
		}

		private void HandlePacket(object sender, ClientEventArgs args) {
			Logging.Listener.EnterMethod(this, "HandlePacket");

			ClientNotifier notifier = sender as ClientNotifier;

			if (notifier != null) {
				this.DoPacket(notifier.Client, args.Packet);
			}

			Logging.Listener.LeaveMethod(this, "HandlePacket");
		}

		#endregion
		
		#region Events

		public event ListenerEventHandler OnConnect;

		public event ListenerEventHandler OnDisconnect;

		public event ListenerEventHandler OnPacket;

		#endregion

		#region Listener

		protected virtual void DoConnect(IClient client) {
			Logging.Listener.EnterMethod(this, "DoConnect");

			if (this.OnConnect != null) {
				this.OnConnect(this, new ListenerEventArgs(client, null));
			}

			Logging.Listener.LeaveMethod(this, "DoConnect");
		}

		protected virtual void DoDisconnect(IClient client) {
			Logging.Listener.EnterMethod(this, "DoDisconnect");

			if (this.OnDisconnect != null) {
				this.OnDisconnect(this, new ListenerEventArgs(client, null));
			}

			Logging.Listener.LeaveMethod(this, "DoDisconnect");
		}

		protected virtual void DoPacket(IClient client, Packet packet) {
			Logging.Listener.EnterMethod(this, "DoPacket");

			// The first forwarded packet marks the client connected and raises OnConnect before
			// OnPacket; for example, a header followed by a message sets the names, then the
			// message raises OnConnect and then OnPacket.
			if (!client.Connected) {
				client.Connected = true;
				this.DoConnect(client);
			}

			if (this.OnPacket != null) {
				this.OnPacket(this, new ListenerEventArgs(client, packet));
			}

			Logging.Listener.LeaveMethod(this, "DoPacket");
		}

		#endregion
	}
}
