// Stand-in for the logging library's ConnectionsBuilder (Gurock.SmartInspect), which can't be had
// here.
using System;
using System.Globalization;
using System.Text;

namespace Gurock.SmartInspect {

	/// <summary>
	/// Builds text such as file(filename="log.sil", maxsize="5MB"), text(...). Every value is quoted
	/// and a quote inside it doubled, so that ConnectionsParser gives it back as it was.
	/// </summary>
	public class ConnectionsBuilder {
		private StringBuilder m_Builder;
		private Boolean m_HasOptions;

		public ConnectionsBuilder() {
			m_Builder = new StringBuilder();
		}

		public String Connections {
			get {
				return m_Builder.ToString();
			}
		}

		public void BeginProtocol(String protocol) {
			if (m_Builder.Length > 0) {
				m_Builder.Append(", ");
			}

			m_Builder.Append(protocol).Append('(');
			m_HasOptions = false;
		}

		public void AddOption(String key, String value) {
			if (m_HasOptions) {
				m_Builder.Append(", ");
			}

			m_Builder.Append(key).Append("=\"").Append(value.Replace("\"", "\"\"")).Append('"');
			m_HasOptions = true;
		}

		public void AddOption(String key, Int32 value) {
			AddOption(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void AddOption(String key, Boolean value) {
			AddOption(key, value ? "true" : "false");
		}

		public void AddOption(String key, Level value) {
			AddOption(key, value.ToString().ToLowerInvariant());
		}

		public void EndProtocol() {
			m_Builder.Append(')');
		}
	}
}
