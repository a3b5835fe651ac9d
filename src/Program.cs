/*
 * Entry point for the router executable: it first makes sure the application data directory
 * exists, logging any failure and carrying on. A single argument of /install or /uninstall,
 * matched regardless of case, registers or removes the Windows service from the application's
 * name, caption and path, and any other single argument does nothing. With no arguments or more
 * than one, a new Service is handed to ServiceBase.Run.
 */
using System;
using System.IO;
using System.ServiceProcess;

namespace Gurock.SmartInspect.Router
{
    public static class Program
    {
        static void Main(string[] args)
        {
            string dir = ApplicationData.Path;

            if (!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception error)
                {
                    Logging.Config.LogException(error);
                }
            }
            
            if (args != null && args.Length == 1)
            {
                ServiceInfo info = new ServiceInfo()
                {
                    ShortName = Application.Name,
                    DisplayName = Application.Caption,
                    ServicePath = Application.Path,
                    ServiceUser = null
                };
                
                try
                {
                    switch (args[0].ToLower())
                    {
                        case "/install":
                            ServiceManager.InstallService(info);
                            break;

                        case "/uninstall":
                            ServiceManager.UninstallService(info);
                            break;
                    }
                }
                catch (Exception error)
                {
                    // Install and uninstall errors are logged, not rethrown, so the process ends
                    // normally either way.
                    Logging.Service.LogException(error);
                }
            }
            else
            {
                // Create and run the service

                ServiceBase.Run(new Service());
            }
        }
    }
}
