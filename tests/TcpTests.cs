/*
 * Builds a router from a written configuration with one tcp listener and one route that keeps a
 * file per application and denies Noisy. It then sends log entries from two client applications
 * over tcp, waits for the router to write them, and stops it. Only Quiet's three entries are
 * expected, in Quiet.txt.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Gurock.SmartInspect.Router.Tests {

	public class TcpTests {

		/// <summary>
		/// Binding port 0 makes the system pick a free port, which is released again so the
		/// router's listener can bind it.
		/// </summary>
		static int FreePort() {
			System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			int port = ((System.Net.IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static void Send(string appName, int port, int count) {
			SmartInspect application = new SmartInspect(appName);
			application.Connections = "tcp(host=127.0.0.1, port=" + port + ")";
			application.Enabled = true;
			Session session = application.AddSession("Main");

			for (int i = 0; i < count; i++) {
				session.LogMessage("entry " + i);
			}

			application.Enabled = false;
		}

		[Fact]
		public void PacketsOverTcpAreRoutedByTriggerAndFilter() {
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			int port = FreePort();
			string file = Path.Combine(dir, "Router.xml");
			File.WriteAllText(file,
				"<router><listeners><tcplistener ip=\"127.0.0.1\" port=\"" + port + "\"/></listeners><routes>" +
				"<route connections=\"text(filename=" + dir + "/%appname%.txt)\"><triggers><triggerapp/></triggers>" +
				"<filters><filterapp><filterdeny value=\"Noisy\"/></filterapp></filters></route></routes></router>");

			Router router = RouterFactory.GetRouter(ServiceConfiguration.GetConfiguration(ApplicationData.Schema, file));
			router.Start();

			Send("Noisy", port, 2);
			Send("Quiet", port, 3);

			string quiet = Path.Combine(dir, "Quiet.txt");
			// Polls up to 100 times at 100 ms, about ten seconds, until Quiet.txt has three lines,
			// since the file is written by the router and not by Send.
			for (int i = 0; i < 100 && (!File.Exists(quiet) || File.ReadAllLines(quiet).Length < 3); i++) {
				Thread.Sleep(100);
			}

			router.Stop();

			Assert.Equal(RouterState.Stopped, router.State);
			string[] lines = File.ReadAllLines(quiet);
			Assert.Equal(3, lines.Length);
			// lines[2] is entry 2, the last of the three; the text format writes the application
			// name and then the session and title on each line.
			Assert.Contains("Quiet", lines[2]);
			Assert.EndsWith("Main: entry 2", lines[2]);
			// Noisy's packets are denied by the filter, so no Noisy.txt is expected.
			Assert.False(File.Exists(Path.Combine(dir, "Noisy.txt")));
		}
	}
}
