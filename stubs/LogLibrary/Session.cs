// Stand-in for the logging library's Session (Gurock.SmartInspect), which can't be had here.
using System;
using System.Drawing;

namespace Gurock.SmartInspect {

	/// <summary>
	/// Names the part of an application that logs. Method tracing, strings and booleans are logged at
	/// Debug, messages at Message, warnings at Warning and exceptions at Error.
	/// </summary>
	public class Session {
		private readonly SmartInspect m_Parent;
		private readonly String m_Name;

		internal Session(SmartInspect parent, String name) {
			m_Parent = parent;
			m_Name = name;
		}

		public Color Color { get; set; }

		public void EnterMethod(object instance, String methodName) {
			m_Parent.Write(m_Name, Level.Debug, "Enter: " + instance.GetType().Name + "." + methodName);
		}

		public void LeaveMethod(object instance, String methodName) {
			m_Parent.Write(m_Name, Level.Debug, "Leave: " + instance.GetType().Name + "." + methodName);
		}

		public void LogMessage(String title) {
			m_Parent.Write(m_Name, Level.Message, title);
		}

		public void LogWarning(String title) {
			m_Parent.Write(m_Name, Level.Warning, title);
		}

		public void LogException(Exception exception) {
			m_Parent.Write(m_Name, Level.Error, exception.GetType().Name + ": " + exception.Message);
		}

		public void LogString(String name, String value) {
			m_Parent.Write(m_Name, Level.Debug, name + " = \"" + value + "\"");
		}

		public void LogBool(String name, Boolean value) {
			m_Parent.Write(m_Name, Level.Debug, name + " = " + value);
		}
	}
}
