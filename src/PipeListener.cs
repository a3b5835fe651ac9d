/*
 * Listens on a named pipe and hands each connected pipe instance to the base Listener as a client.
 * ImplStart creates one server instance and begins an asynchronous wait; EndAccept wraps a
 * connected stream in a LogPipe-backed ClientNotifier and then, under the listener lock, either
 * finishes a pending stop or calls ImplStart again for the next client. Closing the waiting
 * instance in ImplStop makes EndAccept see ObjectDisposedException, which marks the listener
 * stopped.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using Gurock.SmartInspect.SDK;

namespace Gurock.SmartInspect.Router {

	public class PipeListener : Listener {
		private const Int32 BUFFER_SIZE = 8192;

		/// <summary>
		/// Computed once for the type and passed to each LogPipe.
		/// </summary>
		static private readonly String m_Banner = Application.Banner;

		private NamedPipeServerStream m_Stream;
		private String m_PipeName;
		private Int32 m_MaxInstances;

		public PipeListener(String pipeName, Int32 maxInstances) {
			m_PipeName = pipeName;
			m_MaxInstances = maxInstances;
		}

		#region Listener

		protected override void ImplStart() {
			Logging.Listener.EnterMethod(this, "ImplStart");

			PipeSecurity security = new PipeSecurity();

			// Grants every user, through the world SID, data and attribute access and the right to
			// create new instances, so processes under other accounts can connect.
			PipeAccessRule rule = new PipeAccessRule(
				new SecurityIdentifier(WellKnownSidType.WorldSid, null),
					PipeAccessRights.ReadData |
					PipeAccessRights.WriteData |
					PipeAccessRights.ReadAttributes |
					PipeAccessRights.WriteAttributes |
					PipeAccessRights.ReadExtendedAttributes |
					PipeAccessRights.WriteExtendedAttributes |
					PipeAccessRights.CreateNewInstance |
					PipeAccessRights.ReadPermissions,
				AccessControlType.Allow);
			
			security.AddAccessRule(rule);

			// Each call creates a fresh server instance, because a connected instance now belongs
			// to its notifier; m_MaxInstances bounds how many exist at once.
			m_Stream = new NamedPipeServerStream(m_PipeName, 
				PipeDirection.InOut, m_MaxInstances, 
				PipeTransmissionMode.Byte, 
				PipeOptions.Asynchronous,
				BUFFER_SIZE,
				BUFFER_SIZE,
				security,
				HandleInheritability.None,
				PipeAccessRights.ChangePermissions);
			
			this.BeginAccept();


			Logging.Listener.LeaveMethod(this, "ImplStart");
		}

		protected override void ImplStop() {
			Logging.Listener.EnterMethod(this, "ImplStop");

			if (m_Stream != null) {
				try {
					m_Stream.Close();
				} finally {
					m_Stream = null;
				}
			} else {
				// Without a stream no pending wait will reach EndAccept to call SetStopped, so it
				// is called here to release Stop's wait.
				this.SetStopped();
			}			

			Logging.Listener.LeaveMethod(this, "ImplStop");
		}

		private void BeginAccept() {
			Logging.Listener.EnterMethod(this, "BeginAccept");
			// The stream is passed as state so the callback works on the instance that was waited
			// on, even after m_Stream is replaced.
			m_Stream.BeginWaitForConnection(new AsyncCallback(this.EndAccept), m_Stream);
			Logging.Listener.LeaveMethod(this, "BeginAccept");
		}

		private void EndAccept(IAsyncResult result) {
			Logging.Listener.EnterMethod(this, "EndAccept");

			NamedPipeServerStream stream = result.AsyncState as NamedPipeServerStream;
			
			if (stream != null) {
				Boolean disposed = false;
				
				try {
					stream.EndWaitForConnection(result);
					this.Accept(new ClientNotifier(new LogPipe(stream, m_Banner), new PipeClient(m_PipeName)));
				} catch (ObjectDisposedException) {
					this.SetStopped();

					disposed = true;
				} catch (Exception e) {
					// Only this instance is closed; the block below still opens a new one for the
					// next client.
					stream.Close();
					this.DoError(e);
				}

				// After every connection or error except disposal, a new instance is opened under
				// the listener lock, so a Stop in progress cannot interleave with it; a Stop that
				// came first has closed the stream and waits for SetStopped.
				if (!disposed) {
					Exception error = null;

					this.Lock();
					try {
						if (this.State == ListenerState.Stopping) {
							this.SetStopped();
						} else {
							this.ImplStart();
						}
					} catch (Exception e) {
						// Clearing the stream makes a later ImplStop take the SetStopped branch
						// instead of waiting on a callback that never comes.
						m_Stream = null;
						error = e;
					} finally {
						this.Unlock();
					}

					if (error != null) {
						// Reported after Unlock so error handlers run without holding the listener
						// lock.
						this.DoError(error);
					}
				}
			}
			
			Logging.Listener.LeaveMethod(this, "EndAccept");
		}

		#endregion
	}
}
