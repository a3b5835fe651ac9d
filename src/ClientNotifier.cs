/*
 * Reads packets from one client's log on a dedicated thread and turns them into events. Start
 * launches Run, which enumerates the log until it ends or fails; log headers update the client's
 * application and host names, and every other packet raises OnPacket. When the loop ends, Run
 * disposes the log, marks the state Stopped, wakes any thread waiting in Stop and then raises
 * OnDisconnect. One lock object guards the state transitions shared by Stop and the reader thread.
 */
using System.Threading;
using Gurock.SmartInspect.SDK;

namespace Gurock.SmartInspect.Router {

	public class ClientNotifier : Traceable {
		private readonly object m_Lock;
		private readonly IClient m_Client;
		private ILog m_Log;
		/// <summary>
		/// Moves Unstarted, Running, Stopping, Stopped; only Run's finally block sets Stopped.
		/// </summary>
		private ClientNotifierState m_State;
		private Thread m_Thread;

		public ClientNotifier(ILog log, IClient client) {
			m_Log = log;
			m_Client = client;
			m_State = ClientNotifierState.Unstarted;
			m_Lock = new object();
		}

		protected override void DoError(System.Exception error) {
			Logging.Notifier.LogException(error);

			base.DoError(error);
		}

		public ClientNotifierState State {
			get {
				return m_State;
			}
		}

		public IClient Client {
			get {
				return m_Client;
			}
		}

		public void Start() {
			Logging.Notifier.EnterMethod(this, "Start");

			lock (m_Lock) {
				if (m_State != ClientNotifierState.Unstarted) {
					throw new ClientException("Notifier already started");
				}

				m_Thread = new Thread(new ThreadStart(this.Run));
				m_Thread.Start();

				// Set while still holding the lock, so even a Run that finishes at once must wait
				// for the lock in its finally block and cannot mark Stopped before this line.
				m_State = ClientNotifierState.Running;
			}

			Logging.Notifier.LeaveMethod(this, "Start");
		}

		public void Stop() {
			Logging.Notifier.EnterMethod(this, "Stop");

			lock (m_Lock) {
				if (m_State == ClientNotifierState.Running) {
					m_State = ClientNotifierState.Stopping;
					// Disposes the log that Run is enumerating; Run's finally block then marks
					// Stopped and pulses.
					this.Shutdown();
				}

				if (m_State == ClientNotifierState.Stopping) {
					Logging.Notifier.LogWarning("Waiting..");

					// Wait releases the lock so Run's finally block can take it, set Stopped and
					// call PulseAll; calling Stop on an unstarted or already stopped notifier
					// returns at once.
					Monitor.Wait(m_Lock);
				}
			}

			Logging.Notifier.LeaveMethod(this, "Stop");
		}

		private void Run() {
			Logging.Notifier.EnterMethod(this, "Run");

			try {
				foreach (Packet packet in m_Log) {
					this.DoPacket(packet);
				}
			} catch (System.Exception e) {
				this.DoError(e);
			} finally {
				try {
					lock (m_Lock) {
						try {
							// Calling Shutdown here again is harmless after Stop, because the
							// first call nulled m_Log.
							this.Shutdown();
						} finally {
							m_State = ClientNotifierState.Stopped;

							Logging.Notifier.LogWarning("Signaling!");
							Monitor.PulseAll(m_Lock);
						}
					}
				} finally {
					// Raised after the lock is released, so disconnect handlers never run while
					// holding m_Lock.
					this.DoDisconnect();
				}
			}

			Logging.Notifier.LeaveMethod(this, "Run");
		}

		private void Shutdown() {
			Logging.Notifier.EnterMethod(this, "Shutdown");

			if (m_Log != null) {
				try {
					m_Log.Dispose();
				} catch {
					// Ignore
				} finally {
					// Nulling makes repeated Shutdown calls no-ops; errors from Dispose are
					// swallowed.
					m_Log = null;
				}
			}

			Logging.Notifier.LeaveMethod(this, "Shutdown");
		}

		#region Events

		public event ClientEventHandler OnPacket;

		public event System.EventHandler OnDisconnect;

		#endregion

		#region Notifier

		private void DoDisconnect() {
			Logging.Notifier.EnterMethod(this, "DoDisconnect");

			if (this.OnDisconnect != null) {
				this.OnDisconnect(this, null);
			}

			Logging.Notifier.LeaveMethod(this, "DoDisconnect");
		}

		private void DoPacket(Packet packet) {
			Logging.Notifier.EnterMethod(this, "DoPacket");

			if (packet.PacketType == PacketType.LogHeader) {
				LogHeader header = packet as LogHeader;

				// Header packets only update the client and are not forwarded through OnPacket.
				m_Client.AppName = header.AppName;
				m_Client.HostName = header.HostName;
			} else {
				// Copying the delegate to a local keeps a concurrent unsubscribe from leaving a
				// null between the check and the call.
				ClientEventHandler handler = this.OnPacket;
				if (handler != null) {
					handler(this, new ClientEventArgs(m_Log, packet));
				}
			}

			Logging.Notifier.LeaveMethod(this, "DoPacket");
		}

		#endregion
	}
}
