using System;
using System.Collections;

namespace Norreren.PELTERIA.CommunicationManager
{
	/// <summary>
	/// The databases and PELTERIA users a console command applies to; the body of the MUP commands.
	/// </summary>
	[Serializable]
	public class SyncParams
	{
		private ArrayList m_databaseNamesList;
		private ArrayList m_pelteriaUserNamesList;

		public ArrayList DatabaseNamesList
		{
			get { return m_databaseNamesList; }
			set { m_databaseNamesList = value; }
		}

		public ArrayList PELTERIAUserNamesList
		{
			get { return m_pelteriaUserNamesList; }
			set { m_pelteriaUserNamesList = value; }
		}
	}
}
