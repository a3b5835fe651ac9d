/*
 * Tests a single Route on its own. With an application trigger, each application name gets its own
 * destination, opened from the connection string with %appname% filled in. A destination stays
 * open while any client of that name is connected and is closed when the last one goes or on
 * Reset. Malformed connection strings are refused when the route is built.
 */
using System;
using System.IO;
using Xunit;

namespace Gurock.SmartInspect.Router.Tests {

	public class RouteTests {

		static IClient Client(string appName) {
			return new PipeClient("pipe") { AppName = appName, HostName = "host" };
		}

		static void Forward(Route route, IClient client, string title) {
			route.Forward(client, new LogEntry(Level.Message, "Main", title, DateTime.Now, client.AppName, client.HostName));
		}

		/// <summary>
		/// Opening with FileShare.None fails with IOException while the route still holds the file,
		/// so a failure here means the destination is open.
		/// </summary>
		static bool IsOpen(string file) {
			try {
				File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
				return false;
			} catch (IOException) {
				return true;
			}
		}

		[Fact]
		public void AppTriggerKeepsOneDestinationPerApplication() {
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			Route route = new Route("text(filename=" + dir + "/%appname%.txt)");
			ApplicationTrigger trigger = new ApplicationTrigger();
			route.AddTrigger(trigger);

			// first and second share the application name A and so share A.txt; other writes to
			// B.txt.
			IClient first = Client("A"), second = Client("A"), other = Client("B");
			route.AddClient(first);
			route.AddClient(second);
			route.AddClient(other);
			Forward(route, first, "one");
			Forward(route, second, "two");
			Forward(route, other, "three");

			string a = Path.Combine(dir, "A.txt");
			string[] lines = File.ReadAllLines(a);
			Assert.Equal(2, lines.Length);
			Assert.EndsWith("Main: one", lines[0]);
			Assert.EndsWith("Main: two", lines[1]);
			Assert.EndsWith("Main: three", File.ReadAllText(Path.Combine(dir, "B.txt")).Trim());

			// Removing one of the two A clients keeps A.txt open; only removing the second closes
			// it.
			route.RemoveClient(first);
			Assert.True(IsOpen(a));
			route.RemoveClient(second);
			Assert.False(IsOpen(a));
			Assert.True(IsOpen(Path.Combine(dir, "B.txt")));

			// Reset closes B.txt even though its client was never removed.
			route.Reset();
			Assert.False(IsOpen(Path.Combine(dir, "B.txt")));

			// A trigger removed while a client is connected still lets its gateway go with it.
			route.AddClient(first);
			route.RemoveTrigger(trigger);
			route.RemoveClient(first);
			// With the trigger added again, second reaches A.txt anew; the check looks only at the
			// end of the file.
			route.AddTrigger(trigger);
			route.AddClient(second);
			Forward(route, second, "four");
			route.Reset();
			Assert.EndsWith("Main: four", File.ReadAllText(a).Trim());
		}

		[Fact]
		public void UnknownProtocolOrOptionIsRefused() {
			// Each is expected to throw: an unknown protocol, an unknown text option, and a
			// missing closing parenthesis.
			Assert.Throws<SmartInspectException>(() => new Route("udp(port=1)"));
			Assert.Throws<SmartInspectException>(() => new Route("text(name=log.txt)"));
			Assert.Throws<SmartInspectException>(() => new Route("text(filename=log.txt"));
		}
	}
}
