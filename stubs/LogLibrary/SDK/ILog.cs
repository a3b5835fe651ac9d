// Stand-in for the logging library's ILog (Gurock.SmartInspect.SDK), which can't be had here.
using System;
using System.Collections.Generic;

namespace Gurock.SmartInspect.SDK {

	/// <summary>
	/// The packets of one log, read as they come; disposing it ends the reading.
	/// </summary>
	public interface ILog : IEnumerable<Packet>, IDisposable {
	}
}
