using System;
using System.Net;

namespace Gurock.SmartInspect.Router {

	/// <summary>
	/// The address is the remote end point of the connection.
	/// </summary>
	public class TcpClient : Client {
		private EndPoint m_EndPoint;

		public TcpClient(EndPoint endPoint) {
			m_EndPoint = endPoint;
		}

		public override String Address {
			get {
				return m_EndPoint.ToString();
			}
		}
	}
}
