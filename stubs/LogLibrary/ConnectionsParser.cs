// Stand-in for the logging library's ConnectionsParser (Gurock.SmartInspect), which can't be had here.
using System;
using System.Collections.Generic;
using System.Text;

namespace Gurock.SmartInspect {

	/// <summary>
	/// Reads protocol(name=value, ...), protocol(...): a value is either quoted, with a doubled quote
	/// standing for one, or runs to the next comma or closing parenthesis.
	/// </summary>
	public class ConnectionsParser {
		private String m_Text;
		private Int32 m_Position;

		public void Parse(String connections, ConnectionsParserEventHandler callback) {
			m_Text = connections;
			m_Position = 0;

			SkipSpace();

			while (m_Position < m_Text.Length) {
				String protocol = ReadName();
				IDictionary<String, String> options = new Dictionary<String, String>();

				Expect('(');
				SkipSpace();

				if (!Accept(')')) {
					do {
						String key = ReadName();
						Expect('=');
						options[key] = ReadValue();
					} while (Accept(','));

					Expect(')');
				}

				callback(this, new ConnectionsParserEventArgs(protocol, options));

				if (m_Position < m_Text.Length) {
					Expect(',');
				}
			}
		}

		private String ReadName() {
			SkipSpace();
			Int32 start = m_Position;

			while (m_Position < m_Text.Length && Char.IsLetterOrDigit(m_Text[m_Position])) {
				m_Position++;
			}

			if (m_Position == start) {
				throw Error("a name");
			}

			return m_Text.Substring(start, m_Position - start).ToLowerInvariant();
		}

		private String ReadValue() {
			SkipSpace();

			if (!Accept('"')) {
				Int32 start = m_Position;

				while (m_Position < m_Text.Length && m_Text[m_Position] != ',' && m_Text[m_Position] != ')') {
					m_Position++;
				}

				return m_Text.Substring(start, m_Position - start).Trim();
			}

			StringBuilder value = new StringBuilder();

			while (true) {
				if (m_Position >= m_Text.Length) {
					throw Error("a closing quote");
				}

				Char c = m_Text[m_Position++];

				if (c == '"') {
					if (m_Position >= m_Text.Length || m_Text[m_Position] != '"') {
						return value.ToString();
					}

					m_Position++;
				}

				value.Append(c);
			}
		}

		private void SkipSpace() {
			while (m_Position < m_Text.Length && Char.IsWhiteSpace(m_Text[m_Position])) {
				m_Position++;
			}
		}

		private Boolean Accept(Char c) {
			SkipSpace();

			if (m_Position < m_Text.Length && m_Text[m_Position] == c) {
				m_Position++;
				return true;
			}

			return false;
		}

		private void Expect(Char c) {
			if (!Accept(c)) {
				throw Error("'" + c + "'");
			}
		}

		private SmartInspectException Error(String expected) {
			return new SmartInspectException(String.Format("Malformed connections: {0} expected at {1} in \"{2}\"",
				expected, m_Position, m_Text));
		}
	}
}
