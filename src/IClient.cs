using System;

namespace Gurock.SmartInspect.Router {

	/// <summary>
	/// A connected application: AppName and HostName come from its log header, Connection tells
	/// apart clients that share one Address.
	/// </summary>
	public interface IClient {
		String Address { get; }

		String Connection { get; }

		String AppName { get; set; }

		String HostName { get; set; }

		Boolean Connected { get; set; }
	}
}
