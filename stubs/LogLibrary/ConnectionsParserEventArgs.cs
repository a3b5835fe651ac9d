// Stand-in for the logging library's ConnectionsParserEventArgs (Gurock.SmartInspect), which can't be
// had here.
using System;
using System.Collections.Generic;

namespace Gurock.SmartInspect {

	/// <summary>
	/// One protocol of a connections string, with its options by lower-case name.
	/// </summary>
	public class ConnectionsParserEventArgs : EventArgs {
		private String m_Protocol;
		private IDictionary<String, String> m_Options;

		public ConnectionsParserEventArgs(String protocol, IDictionary<String, String> options) {
			m_Protocol = protocol;
			m_Options = options;
		}

		public String Protocol {
			get {
				return m_Protocol;
			}
		}

		public IDictionary<String, String> Options {
			get {
				return m_Options;
			}
		}
	}
}
