// Stand-in for the logging library's tcp protocol (Gurock.SmartInspect), which can't be had here. Its
// wire format is the stand-in's own: a banner line each way, then packets in their framing.
using System;
using System.Globalization;
using System.IO;
using Gurock.SmartInspect.SDK;

namespace Gurock.SmartInspect {

	/// <summary>
	/// Options host and port. Connect reads the server's banner, sends its own and then a log header
	/// that names the application and host of every packet that follows.
	/// </summary>
	public class TcpProtocol : Protocol {
		private String m_Host;
		private Int32 m_Port;
		private System.Net.Sockets.TcpClient m_Client;
		private Stream m_Stream;

		public TcpProtocol() {
			m_Host = "localhost";
			m_Port = 4228;
		}

		protected override Boolean LoadOption(String key, String value) {
			switch (key) {
				case "host":
					m_Host = value;
					return true;

				case "port":
					m_Port = Int32.Parse(value, CultureInfo.InvariantCulture);
					return true;

				default:
					return false;
			}
		}

		protected override void InternalConnect() {
			m_Client = new System.Net.Sockets.TcpClient();
			m_Client.Connect(m_Host, m_Port);
			m_Stream = m_Client.GetStream();

			LogStream.ReadLine(m_Stream);
			LogStream.WriteLine(m_Stream, "LogLibrary v" + SmartInspect.Version);
			InternalWritePacket(new LogHeader(this.AppName, this.HostName));
		}

		protected override void InternalWritePacket(Packet packet) {
			byte[] data = packet.ToBytes();
			m_Stream.Write(data, 0, data.Length);
		}

		protected override void InternalDisconnect() {
			if (m_Client != null) {
				try {
					m_Client.Close();
				} finally {
					m_Client = null;
					m_Stream = null;
				}
			}
		}
	}
}
