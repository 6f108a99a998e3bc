using System.Collections.Generic;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// How the database defines a field: name, format, length, type, drop-down and each user's
	/// access to it (keyed by user ID).
	/// </summary>
	public class PELTERIAFieldStruct
	{
		private string m_dbFieldName = "";
		private string m_displayName = "";
		private string m_sampleData = "";
		private string m_entryRules = "";
		private string m_format = "";
		private int m_length;
		private DropDown m_dropDown;
		private PELTERIADataType m_dataType;
		private bool m_allowEmpty = true;
		private bool m_allowMultiSelect;
		private bool m_isLimitToList;
		private Dictionary<string, FieldSecurityAccess> m_fieldAccess = new Dictionary<string, FieldSecurityAccess>();

		public PELTERIAFieldStruct()
		{
		}

		public string DBFieldName
		{
			get { return m_dbFieldName; }
			set { m_dbFieldName = value; }
		}

		public string DisplayName
		{
			get { return m_displayName; }
			set { m_displayName = value; }
		}

		public string SampleData
		{
			get { return m_sampleData; }
			set { m_sampleData = value; }
		}

		public string Entry_Rules
		{
			get { return m_entryRules; }
			set { m_entryRules = value; }
		}

		public string Format
		{
			get { return m_format; }
			set { m_format = value; }
		}

		public int Length
		{
			get { return m_length; }
			set { m_length = value; }
		}

		public DropDown DropDown
		{
			get { return m_dropDown; }
			set { m_dropDown = value; }
		}

		public PELTERIADataType PELTERIADataType
		{
			get { return m_dataType; }
			set { m_dataType = value; }
		}

		public bool AllowEmpty
		{
			get { return m_allowEmpty; }
			set { m_allowEmpty = value; }
		}

		public bool AllowMultiSelect
		{
			get { return m_allowMultiSelect; }
			set { m_allowMultiSelect = value; }
		}

		public bool IsLimitToList
		{
			get { return m_isLimitToList; }
			set { m_isLimitToList = value; }
		}

		public Dictionary<string, FieldSecurityAccess> FieldAccess
		{
			get { return m_fieldAccess; }
			set { m_fieldAccess = value; }
		}
	}
}
