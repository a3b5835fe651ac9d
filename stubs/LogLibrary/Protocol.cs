// Stand-in for the logging library's Protocol (Gurock.SmartInspect), which can't be had here.
using System;
using System.Collections.Generic;

namespace Gurock.SmartInspect {

	/// <summary>
	/// A destination of packets. Every protocol takes the option level: log entries below it are
	/// dropped. Any failure to connect, write or disconnect is thrown as a ProtocolException.
	/// </summary>
	public abstract class Protocol {
		private Level m_Level;
		private String m_AppName;
		private String m_HostName;

		protected Protocol() {
			m_Level = Level.Debug;
			m_AppName = String.Empty;
			m_HostName = String.Empty;
		}

		public String AppName {
			get {
				return m_AppName;
			}
			set {
				m_AppName = value;
			}
		}

		public String HostName {
			get {
				return m_HostName;
			}
			set {
				m_HostName = value;
			}
		}

		/// <summary>
		/// The stand-in's protocols are synchronous and throw their failures, so none raises this.
		/// </summary>
#pragma warning disable 67
		public event ErrorEventHandler Error;
#pragma warning restore 67

		#region Options

		internal void LoadOptions(IDictionary<String, String> options) {
			foreach (KeyValuePair<String, String> option in options) {
				Boolean known;

				try {
					if (option.Key == "level") {
						m_Level = (Level) Enum.Parse(typeof(Level), option.Value, true);
						known = true;
					} else {
						known = LoadOption(option.Key, option.Value);
					}
				} catch (Exception e) {
					throw new SmartInspectException("Invalid value of option \"" + option.Key + "\": " + e.Message, e);
				}

				if (!known) {
					throw new SmartInspectException("Unknown option \"" + option.Key + "\"");
				}
			}
		}

		/// <summary>
		/// Returns false for an option that the protocol does not know.
		/// </summary>
		protected abstract Boolean LoadOption(String key, String value);

		#endregion

		#region Connect, write and disconnect

		protected abstract void InternalConnect();

		protected abstract void InternalWritePacket(Packet packet);

		/// <summary>
		/// Must be harmless when not connected.
		/// </summary>
		protected abstract void InternalDisconnect();

		public void Connect() {
			try {
				InternalConnect();
			} catch (Exception e) {
				throw new ProtocolException("Unable to connect: " + e.Message, e);
			}
		}

		public void WritePacket(Packet packet) {
			LogEntry entry = packet as LogEntry;

			if (entry != null && entry.Level < m_Level) {
				return;
			}

			try {
				InternalWritePacket(packet);
			} catch (Exception e) {
				throw new ProtocolException("Unable to write: " + e.Message, e);
			}
		}

		public void Disconnect() {
			try {
				InternalDisconnect();
			} catch (Exception e) {
				throw new ProtocolException("Unable to disconnect: " + e.Message, e);
			}
		}

		#endregion
	}
}
