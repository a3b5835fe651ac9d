using System;

namespace Gurock.SmartInspect.Router {

	/// <summary>
	/// Name is the placeholder in a route's connections that Expand's value replaces.
	/// </summary>
	public interface ITrigger {
		String Expand(IClient client);

		String Name { get; }
	}
}
