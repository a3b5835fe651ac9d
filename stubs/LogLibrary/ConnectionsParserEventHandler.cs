// Stand-in for the logging library's ConnectionsParserEventHandler (Gurock.SmartInspect), which can't
// be had here.

namespace Gurock.SmartInspect {

	public delegate void ConnectionsParserEventHandler(object sender, ConnectionsParserEventArgs e);
}
