using System;
using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Data object that holds a note/history type.
	/// </summary>
	public class PELTERIANoteHistoryType : DomainObject
	{
		private string m_name = "";
		private int m_typeId;
		private bool m_IsActive = true;

		public PELTERIANoteHistoryType()
		{
		}

		#region Properties
		public string NHistoryTypeName
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int NHistoryTypeId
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
		#endregion

		/// <summary>
		/// The history types ACTHistoryTypes names are the database's own and synced by default.
		/// </summary>
		public bool IsDefaultType(int nHistoryTypeId)
		{
			return Enum.IsDefined(typeof(ACTHistoryTypes), nHistoryTypeId);
		}

		/// <summary>
		/// Maps a history type name sent by the handheld ("Call Completed", "To-do Done") to the
		/// ACTHistoryTypes id of that name, or -1 when there is none.
		/// </summary>
		public static int GetMappedActHistoryTypeID(string historyTypeName)
		{
			if (historyTypeName == null)
				return -1;
			string name = historyTypeName.Replace(" ", "").Replace("-", "");
			foreach (ACTHistoryTypes type in Enum.GetValues(typeof(ACTHistoryTypes)))
			{
				if (String.Compare(type.ToString(), name, true) == 0)
					return (int)type;
			}
			return -1;
		}

		/// <summary>
		/// Returns the name, so list controls display it.
		/// </summary>
		public override string ToString()
		{
			return this.NHistoryTypeName;
		}
	}
}
