/*
 * Delegate type for handlers of events that carry ClientEventArgs.
 */
namespace Gurock.SmartInspect.Router {

	public delegate void ClientEventHandler(object sender, ClientEventArgs args);
}
