/*
 * Registers or deletes a Windows service by building an sc command line from a ServiceInfo and
 * running sc once. Output from sc is logged when it succeeds and becomes a ServiceException
 * message when it fails.
 */
using System.Diagnostics;

namespace Gurock.SmartInspect.Router
{
    /// <summary>
    /// Registers and removes the service through Windows' service control tool sc.
    /// </summary>
    public static class ServiceManager
    {
        public static void InstallService(ServiceInfo info)
        {
            // sc needs a space after each "name=" option. For example, ShortName "router" starts
            // the command as: create router binPath= "...".
            string arguments = string.Format("create {0} binPath= \"{1}\" DisplayName= \"{2}\"",
                info.ShortName, info.ServicePath, info.DisplayName);

            if (info.ServiceUser != null)
            {
                arguments += " obj= " + info.ServiceUser;
            }

            RunServiceControl(arguments);
        }

        public static void UninstallService(ServiceInfo info)
        {
            RunServiceControl("delete " + info.ShortName);
        }

        /// <summary>
        /// sc prints its errors to standard output; a non-zero exit code throws them.
        /// </summary>
        static void RunServiceControl(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("sc", arguments);
            start.UseShellExecute = false;
            // Redirecting standard output lets sc's text be logged or thrown instead of reaching
            // the console.
            start.RedirectStandardOutput = true;

            using (Process process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps sc from blocking on a full output
                // pipe while this thread waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    throw new ServiceException(output.Trim());
                }

                Logging.Service.LogMessage(output.Trim());
            }
        }
    }
}
