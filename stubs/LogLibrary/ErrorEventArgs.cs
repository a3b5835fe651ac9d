// Stand-in for the logging library's ErrorEventArgs (Gurock.SmartInspect), which can't be had here.
using System;

namespace Gurock.SmartInspect {

	public class ErrorEventArgs : EventArgs {
		private Exception m_Exception;

		public ErrorEventArgs(Exception exception) {
			m_Exception = exception;
		}

		public Exception Exception {
			get {
				return m_Exception;
			}
		}
	}
}
