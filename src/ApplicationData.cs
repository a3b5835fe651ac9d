using System;
using System.IO;
#if MAIN
using Gurock.SmartInspect;
#endif

namespace Gurock.SmartInspect.Router {
	public static class ApplicationData {

		public static string Log {
			get {
				return GetApplicationDataFile(LOG_EXTENSION);
			}
		}

		public static string ErrorLog {
			get {
				return GetApplicationDataFile(ERRORLOG_EXTENSION);
			}
		}

		public static string Configuration {
			get {
				return GetApplicationFile(CONFIG_EXTENSION);
			}
		}

		public static string Schema {
			get {
				return GetApplicationFile(SCHEMA_EXTENSION); 
			}
		}

		public static string Path {
			get {
				string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

				if (String.IsNullOrEmpty(path)) {
					throw new ServiceException(MSG_CANT_GET_PATH);
				}

				return System.IO.Path.Combine(path, RELATIVE_PATH);
			}
		}

		private static string GetApplicationDataFile(string extension) {
			string name = System.IO.Path.GetFileName(Application.Path);
			return System.IO.Path.Combine(Path, System.IO.Path.ChangeExtension(name, extension));
		}

		private static string GetApplicationFile(string extension) {
			string path = Application.Path;
			string file = System.IO.Path.ChangeExtension(path, extension);

			if (File.Exists(file)) {
				return file;
			} else {
				return GetApplicationDataFile(extension);
			}
		}

        #region Member

        private const string LOG_EXTENSION = ".sil";
		private const string CONFIG_EXTENSION = ".xml";
		private const string SCHEMA_EXTENSION = ".xsd";
		private const string ERRORLOG_EXTENSION = ".txt";

		private const string RELATIVE_PATH = "SmartInspect\\Router";

		private const string MSG_CANT_GET_PATH = "Unable to get service application data path";

        #endregion
    }

}
