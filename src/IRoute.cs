/*
 * Clients are added and removed and their packets forwarded; failures surface through OnError.
 */
using System;

namespace Gurock.SmartInspect.Router {

	public interface IRoute {
		Boolean IsDefault { get; }

		event ErrorEventHandler OnError;

		void AddClient(IClient client);

		void RemoveClient(IClient client);

		void Forward(IClient client, Packet packet);

		void Reset();
	}
}
