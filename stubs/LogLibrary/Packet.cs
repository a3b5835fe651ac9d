// Stand-in for the logging library's Packet (Gurock.SmartInspect), which can't be had here. Its
// framing is the stand-in's own and serves both the file protocol and the wire.
using System;
using System.IO;
using System.Text;

namespace Gurock.SmartInspect {

	/// <summary>
	/// A packet is framed as its type and the length of its body, both Int32 values, then the body.
	/// </summary>
	public abstract class Packet {
		private const Int32 FRAME_SIZE = 8;

		public abstract PacketType PacketType { get; }

		protected abstract void WriteBody(BinaryWriter writer);

		internal byte[] ToBytes() {
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);

			writer.Write((Int32) this.PacketType);
			writer.Write(0);
			this.WriteBody(writer);
			writer.Flush();

			byte[] data = stream.ToArray();
			BitConverter.GetBytes(data.Length - FRAME_SIZE).CopyTo(data, 4);

			return data;
		}

		/// <summary>
		/// Returns null where the stream ends before a packet begins.
		/// </summary>
		internal static Packet Read(Stream stream) {
			byte[] frame = ReadBytes(stream, FRAME_SIZE, true);

			if (frame == null) {
				return null;
			}

			byte[] body = ReadBytes(stream, BitConverter.ToInt32(frame, 4), false);
			BinaryReader reader = new BinaryReader(new MemoryStream(body), Encoding.UTF8);

			switch ((PacketType) BitConverter.ToInt32(frame, 0)) {
				case PacketType.LogHeader:
					return new LogHeader(reader);

				case PacketType.LogEntry:
					return new LogEntry(reader);

				default:
					throw new SmartInspectException("Unknown packet type");
			}
		}

		private static byte[] ReadBytes(Stream stream, Int32 count, Boolean mayEnd) {
			byte[] buffer = new byte[count];
			Int32 offset = 0;

			while (offset < count) {
				Int32 read = stream.Read(buffer, offset, count - offset);

				if (read <= 0) {
					if (offset == 0 && mayEnd) {
						return null;
					}

					throw new SmartInspectException("Incomplete packet");
				}

				offset += read;
			}

			return buffer;
		}
	}
}
