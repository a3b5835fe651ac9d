/*
 * States a client notifier moves through, from unstarted to stopped.
 */
namespace Gurock.SmartInspect.Router {

	public enum ClientNotifierState {
		Unstarted,
		Running,
		Stopping,
		Stopped
	}
}
