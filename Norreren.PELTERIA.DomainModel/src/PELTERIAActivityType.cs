using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Data object that holds an activity type and the note/history types that belong to it.
	/// </summary>
	public class PELTERIAActivityType : DomainObject
	{
		private string m_name = "";
		private int m_typeId;
		private bool m_IsActive = true;
		private PELTERIANoteHistoryType[] m_noteHistoryTypeList;

		public PELTERIAActivityType()
		{
		}

		#region Properties
		public string ActivityTypeName
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The database's id of the type; -1 marks the "Other" entry that gathers the history
		/// types of no activity type.
		/// </summary>
		public int ActivityTypeId
		{
			get { return m_typeId; }
			set { m_typeId = value; }
		}

		[XmlAttribute]
		public bool IsActive
		{
			get { return m_IsActive; }
			set { m_IsActive = value; }
		}

		public PELTERIANoteHistoryType[] NoteHistoryTypeList
		{
			get { return m_noteHistoryTypeList; }
			set { m_noteHistoryTypeList = value; }
		}
		#endregion

		/// <summary>
		/// Types of the database (built in or added) are synced by default; the "Other" entry
		/// (id -1) is not.
		/// </summary>
		public bool IsDefaultType(int activityTypeId)
		{
			return activityTypeId >= 0;
		}

		/// <summary>
		/// Returns the name, so list controls display it.
		/// </summary>
		public override string ToString()
		{
			return this.ActivityTypeName;
		}
	}
}
