using System;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {
	public class FilterAny : FilterGroup {

		public override Boolean Accepts(IClient client) {
			Logging.Filter.EnterMethod(this, "Accepts");

			Boolean accepts = false;

			if (Filters.Count > 0) {
				foreach (IFilter filter in Filters) {
					if (filter.Accepts(client)) {
						accepts = true;
						break;
					}
				}
			} else {
				Logging.Filter.LogWarning("No filters");
				accepts = true;
			}

			Logging.Filter.LogBool("accepts", accepts);
			Logging.Filter.LeaveMethod(this, "Accepts");

			return accepts;
		}
	}
}
