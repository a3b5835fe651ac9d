/*
 * Carries the client an event concerns and, for packet events, the packet; connect and disconnect
 * events pass a null packet.
 */
using System;

namespace Gurock.SmartInspect.Router {

	public class ListenerEventArgs : EventArgs {
		private IClient m_Client;
		private Packet m_Packet;

		public ListenerEventArgs(IClient client, Packet packet) {
			m_Client = client;
			m_Packet = packet;
		}

		public IClient Client {
			get {
				return m_Client;
			}
			set {
				m_Client = value;
			}
		}

		public Packet Packet {
			get {
				return m_Packet;
			}
			set {
				m_Packet = value;
			}
		}
	}
}
