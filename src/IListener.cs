/*
 * Accepts client connections between Start and Stop, raising events for connections, packets and
 * errors.
 */
namespace Gurock.SmartInspect.Router {

	public interface IListener {
		void Start();

		void Stop();

		event ListenerEventHandler OnConnect;

		event ListenerEventHandler OnDisconnect;

		event ListenerEventHandler OnPacket;

		event ErrorEventHandler OnError;
	}
}
