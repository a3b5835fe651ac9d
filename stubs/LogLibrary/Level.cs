// Stand-in for the logging library's Level (Gurock.SmartInspect), which can't be had here.

namespace Gurock.SmartInspect {

	/// <summary>
	/// The levels of a log entry, from the lowest to the highest.
	/// </summary>
	public enum Level {
		Debug,
		Verbose,
		Message,
		Warning,
		Error,
		Fatal
	}
}
