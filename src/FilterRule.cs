using System;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {

	public class FilterRule : IFilterRule {

		public FilterRule(FilterRuleType type, String reference) {
			if (reference == null) {
				throw new ArgumentNullException("reference");
			}

			m_Type = type;
			m_Reference = reference;
			m_Wildcard = reference.Equals("*");
		}

		public Boolean? Allows(String value) {
			Logging.Filter.EnterMethod(this, "Allows");

			Boolean match;

			if (m_Wildcard) {
				Logging.Filter.LogMessage("Wildcard!");

				match = true;
			} else {
				Logging.Filter.LogString("value", value);

				match = m_Reference.Equals(value, StringComparison.InvariantCultureIgnoreCase);
			}

			Logging.Filter.LogBool("match", match);

			Boolean? allowed = null;

			if (match) {
				if (m_Type == FilterRuleType.Deny) {
					Logging.Filter.LogWarning("Denied!");

					allowed = false;
				} else {
					Logging.Filter.LogMessage("Allowed");

					allowed = true;
				}
			}

			Logging.Filter.LeaveMethod(this, "Allows");

			return allowed;
		}

        #region Member

        private FilterRuleType m_Type;
        private String m_Reference;
        private Boolean m_Wildcard;

        #endregion
	}
}
