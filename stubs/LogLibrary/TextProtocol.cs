// Stand-in for the logging library's text protocol (Gurock.SmartInspect), which can't be had here.
using System;
using System.Globalization;
using System.Text;

namespace Gurock.SmartInspect {

	/// <summary>
	/// The file protocol's options; one readable line a log entry: time, level, application, host,
	/// session and title. Other packets are left out.
	/// </summary>
	public class TextProtocol : FileProtocol {

		protected override byte[] Format(Packet packet) {
			LogEntry entry = packet as LogEntry;

			if (entry == null) {
				return null;
			}

			String line = String.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3} {4}: {5}\n",
				entry.Time, entry.Level, entry.AppName, entry.HostName, entry.SessionName, entry.Title);

			return Encoding.UTF8.GetBytes(line);
		}
	}
}
