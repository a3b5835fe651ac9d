// Stand-in for the logging library's log reader over a named pipe (Gurock.SmartInspect.SDK), which
// can't be had here.
using System;
using System.IO.Pipes;

namespace Gurock.SmartInspect.SDK {

	public class LogPipe : LogStream {

		public LogPipe(PipeStream stream, String banner) : base(stream, banner) {
		}
	}
}
