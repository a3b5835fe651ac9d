/*
 * Sets up the program's own diagnostic logging through the SmartInspect SDK and exposes one named
 * session per component. The static constructor runs Configure before creating sessions, so
 * connections and the application name are set before any session is used; the first access to any
 * member triggers it. Output goes to a size-limited binary log and a separate text file limited to
 * errors, both named by ApplicationData.
 */
using System;
using Gurock.SmartInspect.SDK;

namespace Gurock.SmartInspect.Router {

    public static class Logging {

        #region Constructor

        static Logging() {
            Logging.Configure();

            // Only the Listener and Router sessions get custom colors.
            Logging.Listener = SiAuto.Si.AddSession("Listener");
            Logging.Listener.Color = System.Drawing.Color.LightBlue;

            Logging.Router = SiAuto.Si.AddSession("Router");
            Logging.Router.Color = System.Drawing.Color.LightYellow;
            
            Logging.Notifier = SiAuto.Si.AddSession("Notifier");
            Logging.Config = SiAuto.Si.AddSession("Configuration");
            Logging.Route = SiAuto.Si.AddSession("Route");
            Logging.Gateway = SiAuto.Si.AddSession("Gateway");
            Logging.Service = SiAuto.Si.AddSession("Service");
            Logging.Filter = SiAuto.Si.AddSession("Filter");
        }

        #endregion

        #region Configuration

        public static Session Service { get; private set; }

        public static Session Router { get; private set; }

        public static Session Route { get; private set; }

        public static Session Listener { get; private set; }

        public static Session Notifier { get; private set; }

        public static Session Config { get; private set; }

        public static Session Gateway { get; private set; }

        public static Session Filter { get; private set; }

        private static void Configure() {
			SiAuto.Si.Connections = GetConnections();
			SiAuto.Si.AppName = Logging.APP_NAME;
			SiAuto.Si.Enabled = true;
        }
				
		private static String GetConnections() {
            var builder = new ConnectionsBuilder();
			builder.BeginProtocol("file");
			// ApplicationData.Log can throw ServiceException; an exception in this static
			// constructor surfaces as TypeInitializationException, and every later access to
			// Logging fails as well.
			builder.AddOption("filename", ApplicationData.Log);
			builder.AddOption("maxsize", "5MB");
			builder.AddOption("maxparts", 5);
			builder.AddOption("append", true);
			builder.EndProtocol();

			builder.BeginProtocol("text");
			builder.AddOption("filename", ApplicationData.ErrorLog);
			// The Error level restricts this text file to error entries.
			builder.AddOption("level", Level.Error);
			builder.AddOption("maxsize", "5MB");
			builder.AddOption("maxparts", 5);
			builder.AddOption("append", true);
			builder.EndProtocol();

            return builder.Connections;
		}

        #endregion

        #region Accessor

        /// <summary>
        /// Enabled and Level forward to the shared SiAuto.Si instance, so they affect all sessions
        /// at once.
        /// </summary>
        public static Boolean Enabled {
            get {
                return SiAuto.Si.Enabled;
            }
            set {
                SiAuto.Si.Enabled = value;
            }
        }

        public static Level Level {
            get {
                return SiAuto.Si.Level;
            }
            set {
                SiAuto.Si.Level = value;
            }
        }

        #endregion
        
        #region Member

        private const String APP_NAME = "SmartInspect Router";

        #endregion
    }
}
