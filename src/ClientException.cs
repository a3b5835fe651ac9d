/*
 * Exception thrown when a client notifier is started more than once.
 */
using System;

namespace Gurock.SmartInspect.Router {

	public class ClientException : Exception {

		public ClientException(String message) : base(message) {
		}
	}
}
