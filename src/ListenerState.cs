/*
 * Listener lifecycle; Stopping lasts until the pending accept ends and calls SetStopped.
 */
namespace Gurock.SmartInspect.Router {

	public enum ListenerState {
		Stopped,
		Started,
		Stopping
	}
}
