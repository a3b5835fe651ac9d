// Stand-in for the logging library's PacketType (Gurock.SmartInspect), which can't be had here.

namespace Gurock.SmartInspect {

	public enum PacketType {
		LogHeader = 1,
		LogEntry = 2
	}
}
