// Stand-in for the logging library's SiAuto (Gurock.SmartInspect), which can't be had here.

namespace Gurock.SmartInspect {

	public static class SiAuto {

		/// <summary>
		/// The one SmartInspect that the whole process shares.
		/// </summary>
		public static readonly SmartInspect Si = new SmartInspect("Auto");
	}
}
