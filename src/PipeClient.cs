/*
 * Client whose address is the name of the pipe it connected through.
 */
using System;

namespace Gurock.SmartInspect.Router {

	public class PipeClient : Client {
		private String m_PipeName;

		public PipeClient(String pipeName) {
			m_PipeName = pipeName;
		}

		public override String Address {
			get {
				return m_PipeName;
			}
		}
	}
}
