/*
 * Exception thrown when a listener is started while not stopped.
 */
using System;

namespace Gurock.SmartInspect.Router {

	public class ListenerException : Exception {

		public ListenerException(String message) : base(message) {
		}
	}
}
