// Stand-in for the logging library's SmartInspect (Gurock.SmartInspect), which can't be had here.
using System;
using System.Collections.Generic;

namespace Gurock.SmartInspect {

	/// <summary>
	/// Enabling creates and connects the protocols named in Connections; disabling disconnects them.
	/// Its sessions write a log entry to every protocol while enabled and at or above Level. A
	/// failing protocol never throws into the caller of a log call.
	/// </summary>
	public class SmartInspect {
		private readonly object m_Lock;
		private readonly IList<Protocol> m_Protocols;
		private readonly String m_HostName;
		private String m_Connections;
		private String m_AppName;
		private Boolean m_Enabled;
		private Level m_Level;

		public SmartInspect(String appName) {
			m_Lock = new object();
			m_Protocols = new List<Protocol>();
			m_HostName = Environment.MachineName;
			m_Connections = String.Empty;
			m_AppName = appName;
			m_Level = Level.Debug;
		}

		public static String Version {
			get {
				return typeof(SmartInspect).Assembly.GetName().Version.ToString();
			}
		}

		public String Connections {
			get {
				return m_Connections;
			}
			set {
				lock (m_Lock) {
					m_Connections = value;
				}
			}
		}

		public String AppName {
			get {
				return m_AppName;
			}
			set {
				lock (m_Lock) {
					m_AppName = value;
				}
			}
		}

		public Level Level {
			get {
				return m_Level;
			}
			set {
				m_Level = value;
			}
		}

		public Boolean Enabled {
			get {
				return m_Enabled;
			}
			set {
				lock (m_Lock) {
					if (value && !m_Enabled) {
						Connect();
					} else if (!value && m_Enabled) {
						Disconnect();
					}

					m_Enabled = value;
				}
			}
		}

		public Session AddSession(String name) {
			return new Session(this, name);
		}

		private void Connect() {
			new ConnectionsParser().Parse(m_Connections, delegate(object sender, ConnectionsParserEventArgs args) {
				Protocol protocol = ProtocolFactory.GetProtocol(args.Protocol, args.Options);
				protocol.AppName = m_AppName;
				protocol.HostName = m_HostName;
				m_Protocols.Add(protocol);
			});

			foreach (Protocol protocol in m_Protocols) {
				try {
					protocol.Connect();
				} catch (ProtocolException) {
					// Its writes fail and are dropped in turn
				}
			}
		}

		private void Disconnect() {
			foreach (Protocol protocol in m_Protocols) {
				try {
					protocol.Disconnect();
				} catch (ProtocolException) {
					// Ignore
				}
			}

			m_Protocols.Clear();
		}

		internal void Write(String session, Level level, String title) {
			if (!m_Enabled || level < m_Level) {
				return;
			}

			LogEntry entry = new LogEntry(level, session, title, DateTime.Now, m_AppName, m_HostName);

			lock (m_Lock) {
				foreach (Protocol protocol in m_Protocols) {
					try {
						protocol.WritePacket(entry);
					} catch (ProtocolException) {
						// Ignore
					}
				}
			}
		}
	}
}
