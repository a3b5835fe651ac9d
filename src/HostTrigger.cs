using System;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {

	public class HostTrigger : ITrigger {

		public String Expand(IClient client) {
			return client.HostName;
		}

		public String Name {
			get {
				return NAME;
			}
		}

        #region Member

        private const String NAME = "%hostname%";

        #endregion
    }
}
