// Stand-in for the logging library's ProtocolFactory (Gurock.SmartInspect), which can't be had here.
using System;
using System.Collections.Generic;

namespace Gurock.SmartInspect {

	public static class ProtocolFactory {

		/// <summary>
		/// Throws SmartInspectException for an unknown protocol, or an option it does not know.
		/// </summary>
		public static Protocol GetProtocol(String name, IDictionary<String, String> options) {
			Protocol protocol;

			switch (name) {
				case "file":
					protocol = new FileProtocol();
					break;

				case "text":
					protocol = new TextProtocol();
					break;

				case "tcp":
					protocol = new TcpProtocol();
					break;

				default:
					throw new SmartInspectException("Unknown protocol \"" + name + "\"");
			}

			protocol.LoadOptions(options);

			return protocol;
		}
	}
}
