using System;
using System.Collections.Generic;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {
	public class Gateway : Traceable, IDisposable {
		private readonly object m_Lock;
		private String m_Connections;
		private IList<Protocol> m_Protocols;
		private Int32 m_ClientCount;
		private Boolean m_IsOpen;

		public Gateway(String connections) {
			m_Lock = new object();
			m_Connections = connections;
			m_Protocols = new List<Protocol>();

			this.ParseConnections();
		}

		protected override void DoError(System.Exception error) {
			Logging.Gateway.LogException(error);

			base.DoError(error);
		}

		public String Connections {
			get {
				return m_Connections;
			}
		}

		#region Parsing

		private void ParseConnections() {
			ConnectionsParser parser = new ConnectionsParser();

			try {
				parser.Parse(m_Connections, new ConnectionsParserEventHandler(this.OnProtocol));
			} catch (SmartInspectException) {
				m_Protocols.Clear();
				throw;
			}
		}

		private void OnProtocol(object sender, ConnectionsParserEventArgs args) {
			Protocol protocol = ProtocolFactory.GetProtocol(
				args.Protocol, args.Options);

			protocol.Error += new ErrorEventHandler(HandleError);
			protocol.AppName = Application.Caption;
			protocol.HostName = Environment.MachineName;
				
			m_Protocols.Add(protocol); 
		}

		private void HandleError(object sender, ErrorEventArgs e) {
			Logging.Gateway.EnterMethod(this, "HandleError");

			this.DoError(e.Exception);

			Logging.Gateway.LeaveMethod(this, "HandleError");
		}

		#endregion

		#region ForEach

		private void ForEach(Action<Protocol> action) {
			for (Int32 i = 0; i < m_Protocols.Count; i++) {
				try {
					action(m_Protocols[i]);
				} catch (ProtocolException e) {
					this.DoError(e);
				}
			}
		}

		#endregion

		#region Open and close

		private void Open() {
			Logging.Gateway.EnterMethod(this, "Open");
		
			ForEach(delegate(Protocol p) {
				p.Connect();
			});
		
			Logging.Gateway.LeaveMethod(this, "Open");
		}

		#endregion
		
		#region Forwarding
		
		public void Forward(Packet packet) {
			Logging.Gateway.EnterMethod(this, "Forward");

			lock (m_Lock) {
				if (!m_IsOpen) {
					m_IsOpen = true;
					Open();
				}

				ForEach(delegate(Protocol p) {
					p.WritePacket(packet);
				});
			}

			Logging.Gateway.LeaveMethod(this, "Forward");
		}

		#endregion

		private void Close() {
			Logging.Gateway.EnterMethod(this, "Close");

			ForEach(delegate(Protocol p) {
				p.Disconnect();
				});

			Logging.Gateway.LeaveMethod(this, "Close");
		}
		
		public Int32 Clients {
			get {
				return m_ClientCount;
			}
			set {
				m_ClientCount = value;
			}
		}

		#region Dispose

		protected virtual void Dispose(Boolean disposing) {
			if (disposing) {
				lock (m_Lock) {
					try {
						this.Close();
					} finally {
						m_Protocols.Clear();
						m_Protocols = null;
					}
				}
			}
		}

		public void Dispose() {
			Dispose(true);
		}

		#endregion
	}
}
