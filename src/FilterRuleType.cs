/*
 * The two kinds of filter rule, as in filterallow and filterdeny.
 */
namespace Gurock.SmartInspect.Router {

	public enum FilterRuleType {
		Allow,
		Deny
	}
}
