/*
 * Describes how one opportunity field maps to a database field: its HHName, database name,
 * user-defined name, entry rules, format, length, data type, access and an optional drop-down
 * list, serialized as OpportunityFieldInfo XML. ETime marks the last real change. Most private
 * setters refresh it only when the new value differs, while the public properties assign without
 * touching it. One updateFieldInfo overload applies a field struct during mapping and the other
 * copies another field info during sync. GetUpdatedDropDownItems compares two drop-downs and lists
 * deletions as "D" and additions as "N".
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using System.Runtime.Serialization.Formatters;

namespace Norreren.PELTERIA.DomainModel
{
	[XmlType("OpportunityFieldInfo")]
	public class PELTERIAOpportunityFieldInfo : IDisposable
	{
		#region Fields
		
		/// <summary>
		/// Written as an XML attribute; it starts at creation time and moves forward only through
		/// the change-detecting setters.
		/// </summary>
		[XmlAttribute]
		public DateTime ETime = DateTime.Now;
		private string m_hhName = "";
		private string m_dbName = "";
		private string m_userDefinedName = "";
		private string m_entryRules = "";
		private string m_format = "";
		private FieldSecurityAccess m_fieldAccess = FieldSecurityAccess.Read_Write; 
		private int m_length = 0;
		private bool m_syncDropDown = false;
		private DropDown m_dropDown = null;
		private PELTERIADataType m_dataType = PELTERIADataType.String; 
		private bool m_isAllowEmpty = false;
		private bool m_isAllowMultiSelect = false;

		#endregion

		#region Constructors

		public PELTERIAOpportunityFieldInfo()
		{
		}
        
		/// <summary>
		/// defaultValue becomes DBName only when it is non-empty, and an empty userDefinedName
		/// falls back to hhName. For example ("", "Amount", "", ...) gives DBName "" and
		/// UserDefinedName "Amount". userDefinedName must not be null, because Equals is called on
		/// it.
		/// </summary>
		public PELTERIAOpportunityFieldInfo(string defaultValue, string hhName, string userDefinedName, bool syncDropDown, FieldSecurityAccess fieldAccess, bool isAllowEmpty, bool isAllowMultiSelect)
		{
			ETime = DateTime.Now;
			m_hhName = hhName;
			m_userDefinedName = userDefinedName;
			m_entryRules = "";
			m_length = 0;
			m_format = "";
			m_syncDropDown = syncDropDown;
			m_fieldAccess = fieldAccess;
			m_isAllowEmpty = isAllowEmpty;
			m_isAllowMultiSelect = isAllowMultiSelect;
			if (defaultValue != null && !defaultValue.Equals(""))
			{
				m_dbName = defaultValue;
			}
			if (m_userDefinedName.Equals(""))
			{
				m_userDefinedName = m_hhName;
			}
		}

		/// <summary>
		/// Copies every value, including ETime, so the copy keeps the source's change time. The
		/// drop-down is rebuilt from new items whose names pass through
		/// GlobalUtils.NormalizeStringForXML, and ItemCount is set to the rebuilt count. If the
		/// source has a drop-down with null ListItems, the copy gets an empty DropDown with no name
		/// copied.
		/// </summary>
		public PELTERIAOpportunityFieldInfo(PELTERIAOpportunityFieldInfo cloneFI)
		{
			ETime = cloneFI.ETime;
			m_hhName = cloneFI.HHName;
			m_userDefinedName = cloneFI.UserDefinedName;
			m_entryRules = cloneFI.Entry_Rules;
			m_length = cloneFI.Length;
			m_format = cloneFI.Format;
			m_syncDropDown = cloneFI.SyncDropDown;
			m_fieldAccess = cloneFI.FieldAccess;
			m_isAllowEmpty = cloneFI.AllowEmpty;
			m_isAllowMultiSelect = cloneFI.AllowMultiSelect;
			m_dbName = cloneFI.DBName;
			if (cloneFI.DropDown != null)
			{
				m_dropDown = new DropDown();
				ArrayList aList = new ArrayList();
				DropDownItem[] tempArray = cloneFI.DropDown.ListItems;
				if(tempArray != null)
				{
					DropDownItem ddi = null;
					for(int i = 0; i < tempArray.Length; i++)
					{
						ddi = new DropDownItem(GlobalUtils.NormalizeStringForXML(tempArray[i].ItemName), tempArray[i].Type);
						aList.Add(ddi);
					}
					m_dropDown.ItemCount = aList.Count;					
					m_dropDown.ListItems = (DropDownItem[]) aList.ToArray(typeof(DropDownItem));
					m_dropDown.Name = cloneFI.DropDown.Name;
				}
			}
			m_dataType = cloneFI.PELTERIADataType;
		}
        #endregion

	    #region IDisposable Implementation
        
        /// <summary>
        /// Only suppresses finalization; nothing is released.
        /// </summary>
        public void Dispose()
		{
			//Suppress finalization.
			System.GC.SuppressFinalize(this); 
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Mapping path, and the order of steps matters. SyncDropDown is set first because the
		/// entry-rule branch reads m_syncDropDown. Access is resolved before DBName because
		/// No_Access clears the mapping. A null struct only clears DBName. Any exception is
		/// swallowed, and the fields already set stay set.
		/// </summary>
		public void updateFieldInfo(string dbName, string userDefinedName, bool syncDropDown, PELTERIAFieldStruct fs, string userID)
		{
			try
			{

				this.UserDefinedName = userDefinedName;
				setSyncDropDown(syncDropDown);

				if (fs != null) 
				{
					if (m_syncDropDown == true)
					{
						// With syncing on, "None" becomes "Only from drop-down", so values come
						// from the list; with syncing off the rules are always forced to "None".
						if (fs.Entry_Rules.Equals("None"))
						{
							setEntryRules("Only from drop-down");
						}
						else
						{	
							setEntryRules(fs.Entry_Rules);
						}
					}
					else
					{
						setEntryRules("None");
					}
					setFormat(fs.Format);
					setLength(fs.Length);

					if (syncDropDown == true)
					{
						setDropdown(fs.DropDown);
					}
					else
					{
						setDropdown(null);
					}

					setDataType(fs.PELTERIADataType);

					// The user's entry in the struct's access dictionary decides access, and a
					// user with no entry gets Read_Write.
					setFieldAccess(fs.FieldAccess, userID);
					if (m_fieldAccess != FieldSecurityAccess.No_Access)
					{
						setDBName(dbName);
					}
					else
					{
						setDBName("");
					}
					setAllowEmpty(fs.AllowEmpty);
					setAllowMultiSelect(fs.AllowMultiSelect);
				}
				else
				{
					setDBName("");
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Field access is taken from the source only when the filter is an PELTERIAUser.
		/// </summary>
		public void updateFieldInfo(PELTERIAOpportunityFieldInfo fi, ISyncFilter syncFilter)
		{
			setDBName(fi.DBName);
			UserDefinedName = fi.UserDefinedName;
			setSyncDropDown(fi.SyncDropDown);
			setEntryRules(fi.Entry_Rules);
			setFormat(fi.Format);
			setLength(fi.Length);
			if (fi.SyncDropDown)
				setDropdown(fi.DropDown);
			else
				setDropdown(null);
            
			setDataType(fi.PELTERIADataType);
			if (syncFilter is PELTERIAUser)
				setFieldAccess(fi.FieldAccess);
			setAllowEmpty(fi.AllowEmpty);
			setAllowMultiSelect(fi.AllowMultiSelect);

		}


		/// <summary>
		/// The localized do-not-map text is stored as an empty DBName. ETime moves only on a real
		/// change, and a null name throws.
		/// </summary>
		private void setDBName(string newDbName)
		{
			string setDBFieldTo;
			
			if (newDbName.Equals(ResourceUtils.getDoNotMapString()))
			{
				setDBFieldTo = "";
			}
			else
			{
				setDBFieldTo = newDbName;
			}

			if (!m_dbName.Equals(setDBFieldTo))
			{
				m_dbName = setDBFieldTo;
				ETime = DateTime.Now;
			}
		}


		private void setFormat(string newFormat)
		{
			if (!m_format.Equals(newFormat))
			{
				m_format = newFormat;
				ETime = DateTime.Now;
			}
		}

		private void setSyncDropDown(Boolean syncDropDown)
		{
			if (m_syncDropDown != syncDropDown)
			{
				m_syncDropDown = syncDropDown;
				ETime = DateTime.Now;
			}
		}

		private void setLength(int newLength)
		{
			if (m_length != newLength)
			{
				m_length = newLength;
				ETime = DateTime.Now;
			}
		}

		private void setEntryRules(string newEntryRules)
		{
			if (!m_entryRules.Equals(newEntryRules))
			{
				m_entryRules = newEntryRules;
				ETime = DateTime.Now;
			}
		}


		private void setDataType(PELTERIADataType newDataType)
		{
			if (!m_dataType.Equals(newDataType))
			{
				m_dataType = newDataType;
				ETime = DateTime.Now;
			}
		}


		private void setAllowEmpty(bool allowEmpty)
		{
			if (m_isAllowEmpty != allowEmpty)
			{
				m_isAllowEmpty = allowEmpty;
				ETime = DateTime.Now;
			}
		}

		private void setAllowMultiSelect(bool allowMultiSelect)
		{
			if (m_isAllowMultiSelect != allowMultiSelect)
			{
				m_isAllowMultiSelect = allowMultiSelect;
				ETime = DateTime.Now;
			}
		}


		/// <summary>
		/// A null argument clears the list, and when there is no current list the given object
		/// itself is adopted. Otherwise the lists are merged: items the new list marks "D" are
		/// removed, items marked "N" that are missing are appended, and other types are ignored.
		/// Matching uses DropDownItem's Equals. Example: current [A, B] with new [B:D, C:N] gives
		/// [A, C]. ETime is not touched.
		/// </summary>
		public void setDropdown(DropDown newDropDown)
		{
			if (newDropDown == null)
			{
				m_dropDown = null;
				return;
			}
			else if (m_dropDown == null)
			{
				m_dropDown = newDropDown;				
				return;
			}	
		
			// Duplicates in the current list are collapsed here, so each item is kept at most
			// once.
			ArrayList originalDropDownItemsList = new ArrayList();
			for (int i = 0; i < this.DropDown.ListItems.Length; i++)
			{
				if (!originalDropDownItemsList.Contains(this.DropDown.ListItems[i]))
					originalDropDownItemsList.Add(this.DropDown.ListItems[i]);
			}
  			for (int j = 0; j < newDropDown.ListItems.Length; j++)
			{
				// NOTE: we do not delete the new added items that hasn't been uploaded to configuration yet. 
				if (newDropDown.ListItems[j].Type.Equals("D") && originalDropDownItemsList.Contains(newDropDown.ListItems[j]))
					originalDropDownItemsList.Remove(newDropDown.ListItems[j]);
				
				if (newDropDown.ListItems[j].Type.Equals("N") && !originalDropDownItemsList.Contains(newDropDown.ListItems[j]))
					originalDropDownItemsList.Add(newDropDown.ListItems[j]);
			}
			this.DropDown.ListItems = (DropDownItem[]) originalDropDownItemsList.ToArray(typeof(DropDownItem));
			m_dropDown.Name = newDropDown.Name;
		}


		/// <summary>
		/// A null dictionary throws; a user with no entry leaves curAccess at Read_Write.
		/// </summary>
		private void setFieldAccess(System.Collections.Generic.Dictionary<string, FieldSecurityAccess> newFieldAccess, string userID )
		{
			FieldSecurityAccess curAccess = FieldSecurityAccess.Read_Write;

			// Look up current user in hashTable
			if (newFieldAccess.ContainsKey(userID))
			{
				newFieldAccess.TryGetValue(userID, out curAccess);
			}
			// Set Current Access
			if (!m_fieldAccess.Equals(curAccess))
			{
				m_fieldAccess = curAccess;
				ETime = DateTime.Now;
			}
		}

		// Used in sync but not in mapping
		public void setFieldAccess(FieldSecurityAccess newFieldAccess)
		{
			// Unlike the other setters, this one leaves ETime unchanged.
			if (!m_fieldAccess.Equals(newFieldAccess))
			{
				m_fieldAccess = newFieldAccess;
			}
		}

		/// <summary>
		/// Returns the edits that turn the current list into searchDropDown, compared by ItemName
		/// only. Names only in the current list come back as "D", names only in searchDropDown as
		/// "N", and names in both produce nothing. Example: current [A, B] and search [B, C] give
		/// [A:D, C:N]. If one side is null, all items of the other side are returned; if both are
		/// null, the result is empty.
		/// </summary>
		public DropDownItem[] GetUpdatedDropDownItems(DropDown searchDropDown)
		{
			ArrayList upItemsList = new ArrayList();
			if (searchDropDown == null && m_dropDown == null)
			{
				return (DropDownItem[]) upItemsList.ToArray(typeof(DropDownItem));
			}
			else if (searchDropDown == null && m_dropDown != null)
			{
				for(int i = 0; i < m_dropDown.ListItems.Length; i++)
				{
					DropDownItem ddi = new DropDownItem(m_dropDown.ListItems[i].ItemName, "D");
					upItemsList.Add(ddi);
				}
				//Add it to the architecture object
				return (DropDownItem[]) upItemsList.ToArray(typeof(DropDownItem));
			}
			else if (m_dropDown == null && searchDropDown != null)
			{
				for(int i = 0; i < searchDropDown.ListItems.Length; i++)
				{
					DropDownItem ddi = new DropDownItem(searchDropDown.ListItems[i].ItemName, "N");
					upItemsList.Add(ddi);
				}
				//Add it to the architecture object
				return (DropDownItem[]) upItemsList.ToArray(typeof(DropDownItem));
			}
			else
			{
				// Keyed by item name, so only the first of several same-named search items is
				// kept.
				Hashtable newValueHashTable = new Hashtable();
				for(int i = 0; i < searchDropDown.ListItems.Length; i++)
				{
					if (!newValueHashTable.ContainsKey(searchDropDown.ListItems[i].ItemName))
					{
						newValueHashTable.Add(searchDropDown.ListItems[i].ItemName, searchDropDown.ListItems[i].Type);
					}
				}
				Hashtable dropDownHashTable = new Hashtable();
				for(int i = 0; i < m_dropDown.ListItems.Length; i++)
				{
					string key = m_dropDown.ListItems[i].ItemName;
					if (!dropDownHashTable.ContainsKey(key))
					{
						dropDownHashTable.Add(key, m_dropDown.ListItems[i]);
					}
					// Each current item missing from the search list adds a "D", so a name
					// repeated in the current list yields repeated deletions.
					if (!newValueHashTable.ContainsKey(key))
					{
						DropDownItem ddi = new DropDownItem(key, "D");
						upItemsList.Add(ddi);
					}
				}
				for(int i = 0; i < searchDropDown.ListItems.Length; i++)
				{
					string key = searchDropDown.ListItems[i].ItemName;
					if (!dropDownHashTable.ContainsKey(key))
					{
						DropDownItem ddi = new DropDownItem(key, "N");
						upItemsList.Add(ddi);
					}
				}	

				//Add new element to the architecture object
				return (DropDownItem[]) upItemsList.ToArray(typeof(DropDownItem));
			}
		}	

		#endregion

		#region Properties

		/// <summary>
		/// Serialized under the element name BBName, not the property name.
		/// </summary>
		[XmlElement("BBName")]
		public string HHName
		{
			get { return m_hhName; }
			set { m_hhName = value; }
		}

		public string DBName
		{
			get { return m_dbName; }
			set { m_dbName = value; }
		}

		/// <summary>
		/// Serialized under the element name ACTName.
		/// </summary>
		[XmlElement("ACTName")]
		public string UserDefinedName
		{
			get { return m_userDefinedName; }
			set { m_userDefinedName = value; }
		}

		public string Entry_Rules
		{
			get { return m_entryRules; }
			set { m_entryRules = value; }
		}

		public FieldSecurityAccess FieldAccess
		{
			get { return m_fieldAccess; }
			set { m_fieldAccess = value; }
		}

		public int Length
		{
			get { return m_length; }
			set { m_length = value; }
		}

		public string Format
		{
			get { return m_format; }
			set { m_format = value; }
		}

		public Boolean SyncDropDown
		{
			get { return m_syncDropDown; }
			set { m_syncDropDown = value; }
		}

		
		public DropDown DropDown
		{
			get 
			{ 
				return m_dropDown; 
			}
			set 
			{ 
				m_dropDown = value;
			}
		}

		/// <summary>
		/// Derived from DBName through GlobalUtils.IsMapped and left out of the XML.
		/// </summary>
		[XmlIgnore]
		public bool IsMapped
		{
			get
			{
				return GlobalUtils.IsMapped (m_dbName);
			}
		}

		[XmlElement("DataType")]
		public PELTERIADataType PELTERIADataType
		{
			get { return m_dataType; }
			set { m_dataType = value; }
		}

		public bool AllowEmpty
		{
			get { return m_isAllowEmpty; }
			set { m_isAllowEmpty = value; }
		}

		public bool AllowMultiSelect
		{
			get { return m_isAllowMultiSelect; }
			set { m_isAllowMultiSelect = value; }
		}
		
		#endregion 
       
	}
}
