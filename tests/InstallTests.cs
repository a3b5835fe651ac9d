/*
 * Runs the application as a child process under mono, with a stub sc command first on PATH, and
 * checks that /INSTALL writes one tab-separated service line to the list file named by SC_SERVICES
 * and /uninstall leaves it empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Gurock.SmartInspect.Router.Tests {

	public class InstallTests {

		static void Run(string argument, string list) {
			string stubs = Application.Directory;
			// Walks up from the application directory to the first ancestor holding stubs/sc, so
			// the stub is found wherever the tests are built.
			while (!File.Exists(Path.Combine(stubs, "stubs", "sc"))) {
				stubs = Path.GetDirectoryName(stubs);
			}

			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Application.Path + "\" " + argument);
			start.UseShellExecute = false;
			// Putting the stubs folder first makes the stub sc shadow any other sc on the path.
			start.EnvironmentVariables["PATH"] = Path.Combine(stubs, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
			start.EnvironmentVariables["SC_SERVICES"] = list;

			using (Process process = Process.Start(start)) {
				process.WaitForExit();
			}
		}

		[Fact]
		public void InstallRegistersAndUninstallRemovesTheService() {
			string list = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

			// The switches are given as /INSTALL and /uninstall, so the test expects them to be
			// matched without regard to case.
			Run("/INSTALL", list);
			Assert.Equal(new[] { Application.Name + "\t" + Application.Caption + "\t" + Application.Path + "\tLocalSystem" },
				File.ReadAllLines(list));

			Run("/uninstall", list);
			Assert.Empty(File.ReadAllLines(list));
		}
	}
}
