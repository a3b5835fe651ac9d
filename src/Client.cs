using System;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {

	public abstract class Client : IClient {
		private String m_AppName;
		private String m_HostName;
		private String m_Connection;

		public abstract String Address { get; }

		public Client() {
			m_Connection = Guid.NewGuid().ToString();
			m_HostName = String.Empty;
			m_AppName = String.Empty;
		}
		
		public String Connection {
			get {
				return m_Connection;
			}
		}

		public String AppName {
			get {
				return m_AppName;
			}
			set {
				m_AppName = value;
			}
		}

		public String HostName {
			get {
				return m_HostName;
			}
			set {
				m_HostName = value;
			}
		}

		public Boolean Connected { get; set; }

		public override String ToString() {
			return this.Address;
		}
	}
}
