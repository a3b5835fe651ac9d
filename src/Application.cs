using System;
using System.IO;
using System.Reflection;
#if MAIN
using Gurock.SmartInspect;
#endif

namespace Gurock.SmartInspect.Router {
	public static class Application {

		public static string Path {
			get {
				string path = Assembly.GetExecutingAssembly().Location;

				if (String.IsNullOrEmpty(path)) {
					throw new ServiceException(MSG_CANT_GET_PATH);
				}

				return path;
			}
		}

		public static string Directory {
			get {
				return System.IO.Path.GetDirectoryName(Application.Path);
			}
		}

		public static string Name {
			get {
				return NAME;
			}
		}

		public static string Caption {
			get {
			  return CAPTION;
			}
		}

		public static string Banner {
			get { 
				return Application.Caption + " v" + SmartInspect.Version;
			}
		}

        #region Member

        private const string NAME = "SmartInspectRouter";
		private const string CAPTION = "SmartInspect Router";

		private const string MSG_CANT_GET_PATH = "Unable to get service application path";

        #endregion
    }
}
