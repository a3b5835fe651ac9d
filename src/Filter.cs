using System;
using System.Collections.Generic;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {

	public abstract class Filter : IFilter {

		public IList<IFilterRule> Rules { get; private set; }


		public Filter() {
			this.Rules = new List<IFilterRule>();
		}

		public bool Accepts(IClient client) {
			Logging.Filter.EnterMethod(this, "Accepts");

			bool accepts = true;

			if (Rules.Count > 0) {
				string value = GetValue(client);

				if (!String.IsNullOrEmpty(value)) {
					foreach (IFilterRule rule in Rules) {
						bool? allowed = rule.Allows(value);

						if (allowed != null) {
							accepts = allowed.Value;
							break;
						}
					}
				}
			} else {
				Logging.Filter.LogWarning("No rules");
			}

			Logging.Filter.LogBool("accepts", accepts);
			Logging.Filter.LeaveMethod(this, "Accepts");

			return accepts;
		}

		protected abstract String GetValue(IClient client);
	}
}
