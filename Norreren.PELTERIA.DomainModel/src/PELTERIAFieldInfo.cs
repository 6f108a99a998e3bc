/*
 * Describes one field mapping: handheld name, database name, user-visible name, entry rules,
 * access level, length, format, data type and an optional drop-down list, with ETime written as an
 * XML attribute. The two updateFieldInfo overloads merge incoming settings through private
 * setters. Each private setter changes its field and stamps ETime with the current time only when
 * the value really differs, so ETime marks the last real change. setDropdown merges item lists
 * using the "N" and "D" type marks. GetUpdatedDropDownItems produces such marked lists by
 * comparing item names against another drop-down.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// 
	/// This clas is used to persist information about the Database Information for the Contact,Account,Tasks to the PELTERIAFieldStruct.xml
	/// </summary>
	/// 
	[XmlType("FieldInfo")]
	public class PELTERIAFieldInfo:IDisposable
	{
		private string m_hhName = "";
		private string m_dbName = "";
		private string m_userDefinedName = "";
		private string m_entryRules = "";
		/// <summary>
		/// New instances start with full access and the Label data type until an update replaces
		/// them.
		/// </summary>
		private FieldSecurityAccess m_fieldAccess = FieldSecurityAccess.FullAccess;
		private int m_length = 0;
		private string m_format = "";
		private bool m_syncDropDown = false;
		private DropDown m_dropDown = null;
		private PELTERIADataType m_dataType = PELTERIADataType.Label;
		private Boolean m_isAllowEmpty;
		private Boolean m_isAllowMultiSelect;
		/// <summary>
		/// ETime is set at construction and restamped by the private setters on real changes; on
		/// XML load the stored attribute overwrites the construction-time value.
		/// </summary>
		[XmlAttribute]
		public DateTime ETime = System.DateTime.Now;

        public PELTERIAFieldInfo()
        {
        }

		/// <summary>
		/// The database name is taken from defaultValue only when that value is non-empty;
		/// otherwise it stays "". An empty userDefinedName falls back to hhName, and because Equals
		/// is called on it, userDefinedName must be non-null.
		/// </summary>
		public PELTERIAFieldInfo(string defaultValue, string hhName, string userDefinedName, bool syncDropDown, FieldSecurityAccess fieldAccess, Boolean isAllowEmpty, Boolean isAllowMultiSelect)
		{
            ETime = System.DateTime.Now;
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
				m_userDefinedName = m_hhName;
		}

		/// <summary>
		/// Copies every setting, including ETime, so the copy keeps the source's change time. The
		/// drop-down is rebuilt from new DropDownItem objects: each name passes through
		/// GlobalUtils.NormalizeStringForXML and each Type is kept. When the source list is null,
		/// the copy gets a fresh DropDown with no items, count or name set.
		/// </summary>
		public PELTERIAFieldInfo(PELTERIAFieldInfo cloneFI)
		{
			this.ETime = cloneFI.ETime;
			this.m_hhName = cloneFI.HHName;
			this.m_userDefinedName = cloneFI.UserDefinedName;
			this.m_entryRules = cloneFI.Entry_Rules;
			this.m_length = cloneFI.Length;
			this.m_format = cloneFI.Format;
			this.m_syncDropDown = cloneFI.SyncDropDown;
			this.m_fieldAccess = cloneFI.FieldAccess;
			this.m_isAllowEmpty = cloneFI.AllowEmpty;
			this.m_isAllowMultiSelect = cloneFI.AllowMultiSelect;
			this.m_dbName = cloneFI.DBName;
			//copy dropdown
			if (cloneFI.DropDown != null)
			{
				m_dropDown = new DropDown();
				ArrayList dropdownItems = new ArrayList();
				DropDownItem[] ddlistitems = cloneFI.DropDown.ListItems;
				if (ddlistitems != null)
				{
					for (int i = 0; i < ddlistitems.Length; i++)
					{
						DropDownItem ddNewItem= new DropDownItem(GlobalUtils.NormalizeStringForXML(ddlistitems[i].ItemName),ddlistitems[i].Type);
						dropdownItems.Add(ddNewItem);
					}
					m_dropDown.ItemCount = dropdownItems.Count;
					m_dropDown.ListItems = (DropDownItem[])dropdownItems.ToArray(typeof(DropDownItem));
					m_dropDown.Name = cloneFI.DropDown.Name;

				}
			}
			this.m_dataType = cloneFI.PELTERIADataType;
		}

		#region IDisposable Members

		/// <summary>
		/// Only suppresses finalization; no resources are released here.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// updates the fields from the BB sent & persisted fields
		/// </summary>
		/// <param name="dbName"></param>
		/// <param name="userDefinedName"></param>
		/// <param name="syncDropDown"></param>
		/// <param name="fs"></param>
		/// <param name="userID"></param>
		public void updateFieldInfo(string dbName, string userDefinedName, bool syncDropDown, PELTERIAFieldStruct fs, string userID)
		{
			// Applies settings from the server structure fs. When drop-down sync is on, an entry
			// rule of "None" becomes "Only from drop-down"; for example, sync on with fs rule
			// "None" stores "Only from drop-down", while sync off always stores "None". The
			// database name is kept only if the user's resolved access is not None, and it is
			// cleared when fs is null. Exceptions are swallowed, so a failure partway through
			// leaves the setters already run applied.
			try
			{
				this.UserDefinedName = userDefinedName;
				setSyncDropDown(syncDropDown);
				if (fs != null)
				{
					if (m_syncDropDown)
					{
						if (fs.Entry_Rules.Equals("None"))
						{
							setEntryRules("Only from drop-down");
						}
						else
							setEntryRules(fs.Entry_Rules);
					}
					else
						setEntryRules("None");
					setFormat(fs.Format);
					setLength(fs.Length);

					if (syncDropDown)
					{
						setDropdown(fs.DropDown);
					}
					else
						setDropdown(null);
					setDataType(fs.PELTERIADataType);
					// This must run before the access check below, because that check reads the
					// m_fieldAccess value it sets.
					setFieldAccess(fs.FieldAccess, userID);
					
					//if access not equal to none
					if (m_fieldAccess != FieldSecurityAccess.None)
						setDBName(dbName);
					else
						setDBName("");

					setAllowEmpty(fs.AllowEmpty);

					setAllowMultiSelect(fs.AllowMultiSelect);
				}
				else
				{
					setDBName("");
				}
				
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// this method is called on receiving update from  BB
		/// </summary>
		/// <param name="fi"></param>
		/// <param name="syncFilter"></param>
		public void updateFieldInfo(PELTERIAFieldInfo fi, ISyncFilter syncFilter)
		{
			// Copies the incoming field's settings as they are, without the "None" rewrite done by
			// the server overload. Unlike that overload it has no try/catch, so any exception
			// reaches the caller. A database name equal to the do-not-map resource string is
			// stored as "" by setDBName.
			setDBName(fi.DBName);
			this.UserDefinedName = fi.UserDefinedName;
			setSyncDropDown(fi.SyncDropDown);
			setEntryRules(fi.Entry_Rules);
			setFormat(fi.Format);
			setLength(fi.Length);

			if (fi.SyncDropDown)
			{
				setDropdown(fi.DropDown);
			}
			else
				setDropdown(null);
			setDataType(fi.PELTERIADataType);
			// Field access is copied only when the filter is an PELTERIAUser.
			if(syncFilter is PELTERIAUser)
				setFieldAccess(fi.FieldAccess);
			setAllowEmpty(fi.AllowEmpty);
			setAllowMultiSelect(fi.AllowMultiSelect);
		}
		
		/// <summary>
		/// sets the database name
		/// </summary>
		/// <param name="newDbName"></param>
		private void setDBName(string newDbName)
		{
            string tempDB;
            
            // The do-not-map resource string is stored as an empty database name. ETime changes
            // only when the stored name actually changes.
            if(newDbName.Equals(ResourceUtils.getDoNotMapString()))
                tempDB = "";
            else
                tempDB = newDbName;
			if (!m_dbName.Equals(tempDB))
			{
				m_dbName = tempDB;
				this.ETime = System.DateTime.Now;
			}
		}
		
		
		/// <summary>
		/// sets the format
		/// </summary>
		/// <param name="newFormat"></param>
		private void setFormat(string newFormat)
		{
			// Repeating an update with identical values leaves ETime untouched, and the setters
			// below follow the same pattern.
			if (!m_format.Equals(newFormat))
			{
				m_format = newFormat;
				this.ETime = System.DateTime.Now;
			}
		}

		private void setSyncDropDown(bool syncDropDown)
		{
			if (m_syncDropDown != syncDropDown)
			{
				m_syncDropDown = syncDropDown;
				this.ETime = System.DateTime.Now;
			}
		}

		private void setLength(int newLength)
		{
			if (m_length != newLength)
			{
				m_length = newLength;
				this.ETime = System.DateTime.Now;
			}
		}

		/// <summary>
		/// sets the entry rules
		/// </summary>
		/// <param name="newEntryRules"></param>
		private void setEntryRules(string newEntryRules)
		{
			if (!m_entryRules.Equals(newEntryRules))
			{
				m_entryRules = newEntryRules;
				this.ETime = System.DateTime.Now;
			}
		}

		private void setDataType(PELTERIADataType newDataType)
		{
			if (!m_dataType.Equals(newDataType))
			{
				m_dataType = newDataType;
				this.ETime = System.DateTime.Now;
			}
		}

		private void setAllowEmpty(Boolean allowEmpty)
		{
			if (m_isAllowEmpty != allowEmpty)
			{
				m_isAllowEmpty = allowEmpty;
				this.ETime = System.DateTime.Now;
			}
		}

		private void setAllowMultiSelect(Boolean allowMultiSelect)
		{
			if (m_isAllowMultiSelect != allowMultiSelect)
			{
				m_isAllowMultiSelect = allowMultiSelect;
				this.ETime = System.DateTime.Now;
			}
		}

		/// <summary>
		/// sets the dropdown
		/// </summary>
		/// <param name="newDropDown"></param>
		public void setDropdown(DropDown newDropDown)
		{
			//for none, dropdown=null
			if (newDropDown == null)
			{
				// A null drop-down clears the list, and an incoming list is adopted by reference
				// when none exists yet; neither case touches ETime. Otherwise the existing items
				// are copied once, incoming items typed "D" are removed and those typed "N" are
				// appended if absent, and other types are ignored. Matching uses DropDownItem
				// equality. For example, with existing A and B and incoming B:"D" and C:"N", a B
				// that counts as equal is dropped, giving A then C. The merged items and the
				// incoming name are written into the existing DropDown object.
				this.m_dropDown = null;
			}
			else
			{
				if (m_dropDown == null)
				{
					m_dropDown = newDropDown;
				}
				else
				{
					ArrayList dropdownItems = new ArrayList();

					//copy the dropdown items from this dropdown object
					for (int count = 0; count < this.DropDown.ListItems.Length; count++)
					{
						if (!dropdownItems.Contains(DropDown.ListItems[count]))
						{
							dropdownItems.Add(DropDown.ListItems[count]);
						}
					}
				
					//incoming dropdown item is deleted, so remove from existing. incoming is new so add items
					for (int count = 0; count < newDropDown.ListItems.Length; count++)
					{
						if (newDropDown.ListItems[count].Type.Equals("D"))
						{
							if (dropdownItems.Contains(newDropDown.ListItems[count]))
							{
								dropdownItems.Remove(newDropDown.ListItems[count]);
							}
						}
						if (newDropDown.ListItems[count].Type.Equals("N"))
						{
							if(!dropdownItems.Contains(newDropDown.ListItems[count]))
							{
								dropdownItems.Add(newDropDown.ListItems[count]);
							}
						}
					
					}
					// put the dd's in the list
					this.DropDown.ListItems = (DropDownItem[])dropdownItems.ToArray(typeof(DropDownItem));
					this.DropDown.Name = newDropDown.Name;
				}
			}
		}
	
		///<summary>
		///set the fieldacces for the server by getting the current user's access. 
		///</summary> 
		private void setFieldAccess(Dictionary<string, FieldSecurityAccess> newFieldAccess, string userID)
		{
			//for server, fieldAccess is based-on the current user
			FieldSecurityAccess currentUserAccess = FieldSecurityAccess.FullAccess;
			
			// A user with no entry in the dictionary gets FullAccess. The result stamps ETime only
			// when it differs from the current access.
			if(newFieldAccess.ContainsKey(userID))
				newFieldAccess.TryGetValue(userID,out currentUserAccess);

			if (!m_fieldAccess.Equals(currentUserAccess))
			{
				m_fieldAccess = currentUserAccess;
				this.ETime = System.DateTime.Now;
			}

		}

		/// <summary>
		///for pocketbuilder access is passed as is.
		///</summary>
		public void setFieldAccess(FieldSecurityAccess newFieldAccess)
		{
			
			// Unlike the private overload, this one never updates ETime.
			if (!m_fieldAccess.Equals(newFieldAccess))
			{
				m_fieldAccess = newFieldAccess;
			}
			
		}

		/// <summary>
		/// called on server. returns the dropdownitems with changes marked as "N", deletions marked "D" and changes
		/// that are equal in number remain unchanged.
		/// </summary>
		/// <param name="searchDropDown"></param>
		/// <returns></returns>
		public DropDownItem[] GetUpdatedDropDownItems(DropDown searchDropDown)
		{
			// If both lists are null the result is empty. If only the argument is null, every
			// existing item comes back marked "D". If only this list is null, every argument item
			// comes back marked "N". Otherwise names are compared exactly: existing names missing
			// from the argument are marked "D" first, in existing order, followed by argument
			// names missing here, marked "N". Names present in both are omitted. For example,
			// existing {Red, Blue} against {Blue, Green} gives Red:D, Green:N.
			ArrayList updatedDropDownItems = new ArrayList();
			if (searchDropDown != null || m_dropDown != null)
			{
				//if searchdropdown is null, existing items are marked "D"
				if (searchDropDown == null && m_dropDown != null)
				{
					for (int dropDownItemCount = 0; dropDownItemCount < m_dropDown.ListItems.Length; dropDownItemCount++)
					{
						DropDownItem dd = new DropDownItem(m_dropDown.ListItems[dropDownItemCount].ItemName, "D");
						updatedDropDownItems.Add(dd);
					}
					return (DropDownItem[])updatedDropDownItems.ToArray(typeof(DropDownItem));
				}
				//if this.dropdown is null, searchDropDown items are marked 'N'
				else if (this.DropDown == null && searchDropDown != null)
				{
					for (int searchDropDownItemCount = 0; searchDropDownItemCount < searchDropDown.ListItems.Length; searchDropDownItemCount++)
					{
						DropDownItem dd = new DropDownItem(searchDropDown.ListItems[searchDropDownItemCount].ItemName, "N");
						updatedDropDownItems.Add(dd);
					}
					return (DropDownItem[])updatedDropDownItems.ToArray(typeof(DropDownItem));
				}
				//nominal case. go through each item to populate proper dropdownitems
				else
				{
					Hashtable searchHash = new Hashtable();
					for (int searchDropDownItemCount = 0; searchDropDownItemCount < searchDropDown.ListItems.Length; searchDropDownItemCount++)
					{
						if (!searchHash.ContainsKey(searchDropDown.ListItems[searchDropDownItemCount].ItemName))
						{
							searchHash.Add(searchDropDown.ListItems[searchDropDownItemCount].ItemName, searchDropDown.ListItems[searchDropDownItemCount].Type);
						}
					}
					Hashtable existingHash = new Hashtable();
					for (int dropDownItemCount = 0; dropDownItemCount < this.DropDown.ListItems.Length; dropDownItemCount++)
					{
						string key = DropDown.ListItems[dropDownItemCount].ItemName;
						if (!existingHash.ContainsKey(key))
						{
							existingHash.Add(key, DropDown.ListItems[dropDownItemCount]);
						}
						if (!searchHash.ContainsKey(key))
						{
							DropDownItem dd = new DropDownItem(key, "D");
							updatedDropDownItems.Add(dd);
						}
					}

            

					for (int searchDropDownItemCount = 0; searchDropDownItemCount < searchDropDown.ListItems.Length; searchDropDownItemCount++)
					{
						string key = searchDropDown.ListItems[searchDropDownItemCount].ItemName;
						if (!existingHash.ContainsKey(key))
						{
							DropDownItem dd = new DropDownItem(key, "N");
							updatedDropDownItems.Add(dd);
						}
					}
				}
			}
			return (DropDownItem[])updatedDropDownItems.ToArray(typeof(DropDownItem));
		}


        #region Properties
        /// <summary>
        /// Serialized as the BBName element. Setting this or the other properties directly bypasses
        /// the ETime stamping done by the private setters.
        /// </summary>
        [XmlElement("BBName")]
        public string HHName
        {
            get
            {	
                return m_hhName;
            }

            set
            {
                m_hhName = value;
            }
        }
        public string DBName
        {
            get
            {	
                return m_dbName;
            }

            set
            {
                m_dbName = value;
            }
        }
        [XmlElement("ACTName")]
        public  string UserDefinedName
        {
            get
            {
                return m_userDefinedName;
            }
            set
            {
                m_userDefinedName = value;
            }
        }

        public string Entry_Rules
        {
            get
            {
                return m_entryRules;
            }

            set
            {
                m_entryRules = value;
            }
        }

        public FieldSecurityAccess FieldAccess
        {
            get
            {
                return m_fieldAccess;
            }
            set
            {
                m_fieldAccess = value;
            }
        }

        public int Length
        {
            get
            {
                return m_length;
            }
            set
            {
                m_length = value;
            }
        }


        public string Format
        {
            get
            {
                return m_format;
            }
            set
            {
                m_format = value;
            }
        }

        public bool SyncDropDown
        {
            get
            {
                return m_syncDropDown;
            }
            set
            {
                m_syncDropDown = value;
            }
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
		/// Derived from DBName on each read and excluded from XML, so it never goes out of step
		/// with the stored name.
		/// </summary>
		[XmlIgnore]
        public bool IsMapped
        {
            get
            {
                return GlobalUtils.IsMapped(m_dbName);
            }
        }
		
		[XmlElement("DataType")]
		public PELTERIADataType PELTERIADataType
		{
			get
			{
				return m_dataType;
			}

			set
			{
				m_dataType = value;
			}
		}

		#region New Properties as per Drop Down Changes
		public Boolean AllowEmpty
		{
			get
			{
				return m_isAllowEmpty;
			}

			set
			{
				m_isAllowEmpty = value;
			}
		}

		public Boolean AllowMultiSelect
		{
			get
			{
				return m_isAllowMultiSelect;
			}

			set
			{
				m_isAllowMultiSelect = value;
			}
		}

		#endregion //New Properties
        #endregion

    }
}
