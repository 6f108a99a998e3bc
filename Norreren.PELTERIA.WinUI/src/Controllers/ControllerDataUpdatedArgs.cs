using System;

namespace Norreren.PELTERIA.Controllers
{
	public delegate void DelegateConfigurationUpdated(object sender, ControllerDataUpdatedArgs e);
	public delegate void DelegateControllerDataUpdated(object sender, ControllerDataUpdatedArgs e);

	/// <summary>
	/// Names what changed (a command tag or a wizard field) and, for wizard data, the new value.
	/// </summary>
	public class ControllerDataUpdatedArgs : EventArgs
	{
		private string m_subjectName;
		private object m_data;

		public ControllerDataUpdatedArgs(string subjectName) : this(subjectName, null)
		{
		}

		public ControllerDataUpdatedArgs(string subjectName, object data)
		{
			m_subjectName = subjectName;
			m_data = data;
		}

		public string SubjectName
		{
			get { return m_subjectName; }
		}

		public object Data
		{
			get { return m_data; }
		}
	}
}
