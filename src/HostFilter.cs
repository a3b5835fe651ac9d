using System;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {

	public class HostFilter : Filter {

		protected override String GetValue(IClient client) {
			return client.HostName;
		}
	}
}
