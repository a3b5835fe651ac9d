using System;
#if MAIN
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {

    public class ClientEventArgs : EventArgs
    {
		private ILog m_Log;
		private Packet m_Packet;

        public ClientEventArgs(ILog log, Packet packet)
        {
			m_Log = log;
			m_Packet = packet;
        }
		
		public Packet Packet {
			get {
				return m_Packet;
			}
		}

		public ILog Log {
			get {
				return m_Log;
			}
		}
	}

}
