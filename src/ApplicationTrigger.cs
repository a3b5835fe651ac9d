using System;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {

	public class ApplicationTrigger : ITrigger {

		public String Expand(IClient client) {
			return client.AppName;
		}

		public String Name {
			get {
				return NAME;
			}
		}

        #region Member

        private const String NAME = "%appname%";

        #endregion
    }
}
