using System;
using System.Net;
using System.Net.Sockets;
using Gurock.SmartInspect.SDK;

namespace Gurock.SmartInspect.Router {

	public class TcpListener : Listener {
		static private readonly String m_Banner = Application.Banner;

		private System.Net.Sockets.TcpListener m_Listener;
		private IPAddress m_Address;
		private Int32 m_Port;

		public TcpListener(IPAddress address, Int32 port) {
			m_Address = address;
			m_Port = port;
		}

		#region Listener

		protected override void ImplStart() {
			Logging.Listener.EnterMethod(this, "ImplStart");

			m_Listener = new System.Net.Sockets.TcpListener(m_Address, m_Port);
			m_Listener.Start();

			this.BeginAccept();

			Logging.Listener.LeaveMethod(this, "ImplStart");
		}

		protected override void ImplStop() {
			Logging.Listener.EnterMethod(this, "ImplStop");

			// Stopping the socket listener makes the pending EndAccept throw
			// ObjectDisposedException, and that path calls SetStopped.
			m_Listener.Stop();

			Logging.Listener.LeaveMethod(this, "ImplStop");
		}

		private void BeginAccept() {
			Logging.Listener.EnterMethod(this, "BeginAccept");
			m_Listener.BeginAcceptSocket(new AsyncCallback(this.EndAccept), m_Listener);
			Logging.Listener.LeaveMethod(this, "BeginAccept");
		}

		private void EndAccept(IAsyncResult result) {
			Logging.Listener.EnterMethod(this, "EndAccept");

			System.Net.Sockets.TcpListener listener = result.AsyncState as System.Net.Sockets.TcpListener;

			if (listener != null) {
				Boolean disposed = false;
				Socket socket = null;

				try {
					socket = listener.EndAcceptSocket(result);
					// The connection is handed to the notifier, which owns it from here.
					this.Accept(new ClientNotifier(new LogStream(new NetworkStream(socket, true), m_Banner),
						new TcpClient(socket.RemoteEndPoint)));
				} catch (ObjectDisposedException) {
					this.SetStopped();

					disposed = true;
				} catch (Exception e) {
					if (socket != null) {
						socket.Close();
					}

					this.DoError(e);
				}

				// The next accept begins under the listener lock, so a Stop in progress cannot
				// interleave with it; a Stop that came first has stopped the socket listener.
				if (!disposed) {
					Exception error = null;

					this.Lock();
					try {
						if (this.State == ListenerState.Stopping) {
							this.SetStopped();
						} else {
							this.BeginAccept();
						}
					} catch (Exception e) {
						error = e;
					} finally {
						this.Unlock();
					}

					if (error != null) {
						this.DoError(error);
					}
				}
			}

			Logging.Listener.LeaveMethod(this, "EndAccept");
		}

		#endregion
	}
}
