// Stand-in for the logging library's ProtocolException (Gurock.SmartInspect), which can't be had here.
using System;

namespace Gurock.SmartInspect {

	/// <summary>
	/// Thrown when a protocol fails to connect, write or disconnect.
	/// </summary>
	public class ProtocolException : SmartInspectException {

		public ProtocolException(String message, Exception inner) : base(message, inner) {
		}
	}
}
