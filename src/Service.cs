/*
 * Runs the router as a Windows service. On start it validates and loads the XML configuration,
 * builds a router from it, applies the configured log level and starts the router from the
 * application directory. Any failure there is logged and rethrown, so the start fails. A normal
 * stop and a system shutdown both stop and drop the router and then switch logging off.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using Gurock.SmartInspect.Router.Configuration;

namespace Gurock.SmartInspect.Router
{
    public class Service : ServiceBase
    {
        #region Fields

        private IContainer components;
        private Router m_Router;

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Component design

        private void InitializeComponent()
        {
            ServiceName = "SmartInspectRouter";
        }

        #endregion

        #region Construction

        public Service()
        {
            InitializeComponent();
        }

        #endregion

        #region Members

        /// <summary>
        /// Shutdown takes the same path as a normal stop, so listeners and routes are shut down
        /// either way.
        /// </summary>
        protected override void OnShutdown()
        {
            OnStop();
        }

        void OnError(object sender, ErrorEventArgs args)
        {
            // We log this through Router.Logging
        }

        protected override void OnStart(string[] args)
        {
            router config;

            Logging.Service.EnterMethod(this, "OnStart");

            try
            {
                // The file is checked against the schema before it is deserialized, so an invalid
                // file throws here and no router is built.
                config = ServiceConfiguration.GetConfiguration(
                    ApplicationData.Schema, ApplicationData.Configuration);

                m_Router = RouterFactory.GetRouter(config);
            }
            catch (Exception error)
            {
                Logging.Config.LogException(error);
                throw;
            }

            if (config != null)
            {
                // The log level is applied only after the router is built, so logging during
                // configuration uses whatever level is already in effect.
                ApplyLogging(config.logging);
            }

            if (m_Router != null)
            {
                try
                {
                    // Relative paths used once the router runs resolve against the application
                    // directory, not the directory the service process started in.
                    System.IO.Directory.SetCurrentDirectory(
                        Application.Directory);

                    m_Router.OnError += new ErrorEventHandler(OnError);
                    m_Router.Start();
                }
                catch (Exception error)
                {
                    Logging.Config.LogException(error);
                    throw;
                }
            }
            
            Logging.Service.LeaveMethod(this, "OnStart");
        }

        void ApplyLogging(logging logging)
        {
            Logging.Config.EnterMethod(this, "ApplyLogging");

            if (logging != null)
            {
                // A level not listed here leaves Logging.Level unchanged; a missing logging
                // element falls back to Error.
                switch (logging.level)
                {
                    case loglevel.debug:
                        Logging.Level = Gurock.SmartInspect.Level.Debug;
                        break;

                    case loglevel.verbose:
                        Logging.Level = Gurock.SmartInspect.Level.Verbose;
                        break;

                    case loglevel.message:
                        Logging.Level = Gurock.SmartInspect.Level.Message;
                        break;

                    case loglevel.warning:
                        Logging.Level = Gurock.SmartInspect.Level.Warning;
                        break;

                    case loglevel.error:
                        Logging.Level = Gurock.SmartInspect.Level.Error;
                        break;

                    case loglevel.fatal:
                        Logging.Level = Gurock.SmartInspect.Level.Fatal;
                        break;
                }
            }
            else
            {
                Logging.Level = Gurock.SmartInspect.Level.Error;
            }

            Logging.Config.LeaveMethod(this, "ApplyLogging");
        }

        protected override void OnStop()
        {
            Logging.Service.EnterMethod(this, "OnStop");

            if (m_Router != null)
            {
                try
                {
                    m_Router.Stop();
                }
                catch (Exception error)
                {
                    Logging.Service.LogException(error);
                }
                finally
                {
                    // The field is cleared even if Stop throws, so a later stop or shutdown does
                    // nothing more.
                    m_Router = null;
                }
            }

            Logging.Service.LeaveMethod(this, "OnStop");
            // Logging is switched off last, after the leave call.
            Logging.Enabled = false;
        }
        
        #endregion
    }
}
