// Stand-in for the logging library's LogHeader (Gurock.SmartInspect), which can't be had here.
using System;
using System.IO;

namespace Gurock.SmartInspect {

	/// <summary>
	/// The first packet of a connection: it names the application and host that send the rest.
	/// </summary>
	public class LogHeader : Packet {
		private String m_AppName;
		private String m_HostName;

		public LogHeader(String appName, String hostName) {
			m_AppName = appName;
			m_HostName = hostName;
		}

		internal LogHeader(BinaryReader reader) : this(reader.ReadString(), reader.ReadString()) {
		}

		public override PacketType PacketType {
			get {
				return PacketType.LogHeader;
			}
		}

		public String AppName {
			get {
				return m_AppName;
			}
		}

		public String HostName {
			get {
				return m_HostName;
			}
		}

		protected override void WriteBody(BinaryWriter writer) {
			writer.Write(m_AppName);
			writer.Write(m_HostName);
		}
	}
}
