// Stand-in for the logging library's LogEntry (Gurock.SmartInspect), which can't be had here.
using System;
using System.IO;

namespace Gurock.SmartInspect {

	/// <summary>
	/// What a session writes: one message with its level, session, time, application and host.
	/// </summary>
	public class LogEntry : Packet {
		private Level m_Level;
		private String m_SessionName;
		private String m_Title;
		private DateTime m_Time;
		private String m_AppName;
		private String m_HostName;

		public LogEntry(Level level, String sessionName, String title, DateTime time,
			String appName, String hostName) {
			m_Level = level;
			m_SessionName = sessionName;
			m_Title = title;
			m_Time = time;
			m_AppName = appName;
			m_HostName = hostName;
		}

		internal LogEntry(BinaryReader reader) : this((Level) reader.ReadInt32(), reader.ReadString(),
			reader.ReadString(), DateTime.FromBinary(reader.ReadInt64()), reader.ReadString(),
			reader.ReadString()) {
		}

		public override PacketType PacketType {
			get {
				return PacketType.LogEntry;
			}
		}

		public Level Level {
			get {
				return m_Level;
			}
		}

		public String SessionName {
			get {
				return m_SessionName;
			}
		}

		public String Title {
			get {
				return m_Title;
			}
		}

		public DateTime Time {
			get {
				return m_Time;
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
			writer.Write((Int32) m_Level);
			writer.Write(m_SessionName);
			writer.Write(m_Title);
			writer.Write(m_Time.ToBinary());
			writer.Write(m_AppName);
			writer.Write(m_HostName);
		}
	}
}
