using System;

namespace Gurock.SmartInspect.Router {

	/// <summary>
	/// Allows returns null where the rule does not match the value, so that the next rule decides.
	/// </summary>
	public interface IFilterRule {
		Boolean? Allows(String value);
	}
}
