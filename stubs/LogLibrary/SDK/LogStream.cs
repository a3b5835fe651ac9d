// Stand-in for the logging library's log reader over a connection (Gurock.SmartInspect.SDK), which
// can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Gurock.SmartInspect.SDK {

	/// <summary>
	/// Reads a log from a connected stream: it sends its banner as a line, reads the client's banner
	/// line, then yields each packet until the stream ends. Dispose closes the stream, which ends a
	/// read blocked on another thread.
	/// </summary>
	public class LogStream : ILog {
		private readonly Stream m_Stream;
		private readonly String m_Banner;
		private volatile Boolean m_Disposed;
		private Boolean m_Greeted;

		public LogStream(Stream stream, String banner) {
			m_Stream = stream;
			m_Banner = banner;
		}

		public IEnumerator<Packet> GetEnumerator() {
			Packet packet;

			while ((packet = Read()) != null) {
				yield return packet;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// The banners are swapped on the first read, so that the constructor never blocks.
		/// </summary>
		private Packet Read() {
			try {
				if (!m_Greeted) {
					m_Greeted = true;
					WriteLine(m_Stream, m_Banner);

					if (ReadLine(m_Stream) == null) {
						return null;
					}
				}

				return Packet.Read(m_Stream);
			} catch (Exception) when (m_Disposed) {
				return null;
			}
		}

		public void Dispose() {
			m_Disposed = true;
			m_Stream.Close();
		}

		#region Banner lines

		internal static String ReadLine(Stream stream) {
			MemoryStream line = new MemoryStream();
			Int32 b;

			while ((b = stream.ReadByte()) != '\n') {
				if (b < 0) {
					return null;
				}

				line.WriteByte((byte) b);
			}

			return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
		}

		internal static void WriteLine(Stream stream, String line) {
			byte[] data = Encoding.UTF8.GetBytes(line + "\n");
			stream.Write(data, 0, data.Length);
			stream.Flush();
		}

		#endregion
	}
}
