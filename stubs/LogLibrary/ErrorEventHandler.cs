// Stand-in for the logging library's ErrorEventHandler (Gurock.SmartInspect), which can't be had here.

namespace Gurock.SmartInspect {

	public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
}
