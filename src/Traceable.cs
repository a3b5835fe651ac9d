using System;
#if MAIN
using Gurock.SmartInspect;
#endif

namespace Gurock.SmartInspect.Router {

	public class Traceable {

		public event ErrorEventHandler OnError;

		protected virtual void DoError(Exception error) {
			ErrorEventHandler handler = this.OnError;
			if (handler != null) {
				handler(this, new ErrorEventArgs(error));
			}
		}
	}
}
