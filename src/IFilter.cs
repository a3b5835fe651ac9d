/*
 * A filter decides, client by client, whether that client is accepted.
 */
using System;

namespace Gurock.SmartInspect.Router {

	public interface IFilter {
		Boolean Accepts(IClient client);
	}
}
