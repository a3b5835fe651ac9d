// Stand-in for the logging library's SmartInspectException (Gurock.SmartInspect), which can't be had
// here.
using System;

namespace Gurock.SmartInspect {

	/// <summary>
	/// Thrown for malformed connections, unknown protocols and options, and bad packets.
	/// </summary>
	public class SmartInspectException : Exception {

		public SmartInspectException(String message) : base(message) {
		}

		public SmartInspectException(String message, Exception inner) : base(message, inner) {
		}
	}
}
