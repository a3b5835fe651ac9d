// Stand-in for the logging library's file protocol (Gurock.SmartInspect), which can't be had here.
// Its file format is the stand-in's own: the packets in their framing, one after the other.
using System;
using System.Globalization;
using System.IO;

namespace Gurock.SmartInspect {

	/// <summary>
	/// Options filename, append, maxsize (bytes, or with KB, MB or GB) and maxparts. When a write
	/// would pass maxsize the file is moved aside as part 1 (log.sil becomes log.1.sil), older parts
	/// move up one number, and parts above maxparts are deleted.
	/// </summary>
	public class FileProtocol : Protocol {
		private String m_FileName;
		private Boolean m_Append;
		private Int64 m_MaxSize;
		private Int32 m_MaxParts;
		private FileStream m_Stream;

		protected override Boolean LoadOption(String key, String value) {
			switch (key) {
				case "filename":
					m_FileName = value;
					return true;

				case "append":
					m_Append = Boolean.Parse(value);
					return true;

				case "maxsize":
					m_MaxSize = ParseSize(value);
					return true;

				case "maxparts":
					m_MaxParts = Int32.Parse(value, CultureInfo.InvariantCulture);
					return true;

				default:
					return false;
			}
		}

		private static Int64 ParseSize(String value) {
			String[] units = { "KB", "MB", "GB" };
			Int64 factor = 1;
			value = value.Trim().ToUpperInvariant();

			for (Int32 i = 0; i < units.Length; i++) {
				if (value.EndsWith(units[i])) {
					factor = 1L << (10 * (i + 1));
					value = value.Substring(0, value.Length - 2);
				}
			}

			return Int64.Parse(value, CultureInfo.InvariantCulture) * factor;
		}

		/// <summary>
		/// The bytes that a packet adds to the file, or null for a packet that the file leaves out.
		/// </summary>
		protected virtual byte[] Format(Packet packet) {
			return packet.ToBytes();
		}

		protected override void InternalConnect() {
			Open(m_Append ? FileMode.Append : FileMode.Create);
		}

		private void Open(FileMode mode) {
			m_Stream = new FileStream(m_FileName, mode, FileAccess.Write, FileShare.Read);
		}

		protected override void InternalWritePacket(Packet packet) {
			byte[] data = Format(packet);

			if (data == null) {
				return;
			}

			if (m_MaxSize > 0 && m_Stream.Length > 0 && m_Stream.Length + data.Length > m_MaxSize) {
				Rotate();
			}

			m_Stream.Write(data, 0, data.Length);
			m_Stream.Flush();
		}

		private void Rotate() {
			m_Stream.Close();

			for (Int32 i = m_MaxParts; i >= 1; i--) {
				if (i == m_MaxParts) {
					File.Delete(GetPart(i));
				} else if (File.Exists(GetPart(i))) {
					File.Move(GetPart(i), GetPart(i + 1));
				}
			}

			if (m_MaxParts > 0) {
				File.Move(m_FileName, GetPart(1));
			}

			Open(FileMode.Create);
		}

		private String GetPart(Int32 number) {
			return Path.ChangeExtension(m_FileName, number + Path.GetExtension(m_FileName));
		}

		protected override void InternalDisconnect() {
			if (m_Stream != null) {
				try {
					m_Stream.Close();
				} finally {
					m_Stream = null;
				}
			}
		}
	}
}
