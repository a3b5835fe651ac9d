/*
 * Delegate type for listener events, which carry ListenerEventArgs.
 */
namespace Gurock.SmartInspect.Router {

	public delegate void ListenerEventHandler(object sender, ListenerEventArgs args);
}
