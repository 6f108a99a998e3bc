using System;
using System.Collections;
using System.Windows.Forms;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Base class for entities whose values are held in a property hashtable.
	/// </summary>
	public abstract class PELTERIAEntity:  DomainObject
	{
		/// <summary>
		/// One shared RichTextBox serves every entity to convert RTF to plain text, so
		/// ProcessRTFField must not run on two threads at once.
		/// </summary>
		public static RichTextBox rtbText = new RichTextBox();

		/// <summary>
		/// Do not use this value in any of the Entity Data Class unless you are sure that you want to update the database.
		/// </summary>
		public const string UPDATETYPE_New = "N";

		public const string UPDATETYPE_Modified = "M";

		public const string UPDATETYPE_UnModified = "U";

		public const string UPDATETYPE_Deleted = "D";

		public const string UPDATETYPE_Ignore = "I";

		/// <summary>
		/// This member is required to store the incoming database represented as a HashTable value object.
		/// This value is derived from the DBRecordI or any other database retrieved data.
		/// </summary>
		private System.Collections.Hashtable m_htProperties;

		/// <summary>
		/// This member is used to store the UpdateType of this dataObject. This value will be sent by Pocket Builder as parameter from Windows Mobile API.
		/// </summary>
		private string m_updateType = "";

		/// <summary> 
		/// Default constructor.
		/// A hashtable is instnatiated.
		/// </summary>
		protected PELTERIAEntity()
		{
			// Starts empty, so getters return their defaults (-1, null, false or the placeholder
			// date) until values are put.
			m_htProperties = new Hashtable();
		}

		/// <summary>
		/// This constructor will be used for initializing by the incoming propert values and UpdateType
		/// The constructor will check the Hashtable for containing the "UpdateType" key. The data,if available, is 
		/// used to initialize the UpdateType. Hence call extractUpdateTypeFromHash() method
		/// </summary>
		/// <param name="ht">Hshtable instance incoming from the PocketBuilder</param>
		protected PELTERIAEntity(Hashtable ht)
		{
			// The caller's hashtable is kept, not copied, so later changes on either side show on
			// both.
			m_htProperties = ht;

			// Must run after the table is assigned; it also removes the "UpdateType" key from the
			// caller's hashtable.
			extractUpdateTypeFromHash();
		}

		/// <summary>
		/// Returns the property hashtable
		/// </summary>
		public Hashtable Properties
		{
			get
			{
				return this.m_htProperties;
			}
		}

		public string UpdateType
		{
			get { return m_updateType; }
			set { m_updateType = value; }
		}


		public override string ID
		{
			get 
			{ 
				// A missing ID is returned as an empty string, never null.
				if (getString("ID") == null)
					return "";
				else
					return getString("ID"); 
			}
			set 
            { 
                put("ID", (object)value);
            }
		}


		public int BBID
		{
			get 
			{				
				// A missing BBID reads as -1; getInt also returns -1 for a missing key.
				if (getValue("BBID") == null) 
					return -1;
				else
					return getInt("BBID"); 
			}
			set 
            {
                put("BBID", value);
			}
		}

		public DateTime CTime
		{
			get 
			{
				// A missing CTime reads as DBConstants.PLACEHOLDER_DATETIME rather than throwing.
				if (getValue("CTime") == null)
					return DBConstants.PLACEHOLDER_DATETIME;
				else
					return Convert.ToDateTime(getValue("CTime")); 
			}
			set 
            {
                put("CTime", value);
			}
		}

		public DateTime ETime
		{
			get 
			{
				if (getValue("ETime") == null)
					return DBConstants.PLACEHOLDER_DATETIME;
				else
					return Convert.ToDateTime(getValue("ETime")); 
			}
			set 
            {
                put("ETime", value);
			}
		}
		/// <summary>
		/// The method checks the hash for containing the "UpdateType" key. 
		/// If contained, the method sets the value into the class member.
		/// The key represent the enum constant names of the DomainModel.UpdateTypes and
		/// values are the enum values that it represents. If available in the hash,the update type 
		/// extracted from the hash, and stored into the member variable, before the Hashtable key is deleted.
		/// </summary>
		private void extractUpdateTypeFromHash()
		{
            // UpdateType is kept apart from the property values, so getSize and any enumeration of
            // Properties do not see it.
            if (getString("UpdateType") != null)
            {
                m_updateType = getString("UpdateType");
                m_htProperties.Remove("UpdateType");
            }
		}


  
        /// <summary>
        /// This method gets the key and returns the value of the object.
        /// </summary>
        /// <param name="key">The key to retrieve the value of the object from the Hashtable.</param>
        /// <returns>The value of the object represented as Row Column in the database</returns>
        protected object getValue(string key)
        {
            // Missing keys yield null instead of an exception.
            if (m_htProperties.ContainsKey(key))
                return m_htProperties[key];
            return null;
        }


        /// <summary>
        /// Sets the key's value to the Hashtable and the put function is overloaded 
        /// to accomodate the specified datatypes
        /// </summary>
        /// <param name="key">The key used to set the value. In most cases this will be the column name of the database.</param>
        /// <param name="oValue">The value of the key.</param>
        public void put(string key, object oValue)
        {
            // A null key or null value is silently ignored, so put cannot clear a property; values
            // are stored as strings.
            if ((key != null) && (oValue != null))
            {
                if (m_htProperties.ContainsKey(key))
                    m_htProperties.Remove(key);

                m_htProperties.Add(key, oValue.ToString());
            }
        }

        public void put(string key, DateTime date)
        {
			if (key != null) 
			{
				if (m_htProperties.ContainsKey(key))
					m_htProperties.Remove(key);

				// Stored with DateTime.ToString, so reading it back through Convert.ToDateTime
				// depends on the current culture.
				m_htProperties.Add(key, date.ToString());
			}
        }

        public void put(string key, int iValue)
        {
			if (key != null) 
			{
				if (m_htProperties.ContainsKey(key))
					m_htProperties.Remove(key);

				m_htProperties.Add(key, Convert.ToString(iValue));
			}
        }


        /// <summary>
        /// Removes any key, not only BBID; a missing key is a no-op.
        /// </summary>
        public void resetBBID(string key)
        {
            if (m_htProperties.ContainsKey(key))
                m_htProperties.Remove(key);
        }


		public string getString(string key)
		{
			if (m_htProperties.ContainsKey(key))
				return (string)m_htProperties[key];
			else
				return null;
		}

		public int getInt(string key)
		{
			if (m_htProperties.ContainsKey(key))
				return Convert.ToInt32(m_htProperties[key]);
			else
				return -1;
		}
		
		public bool getBool(string key)
		{
			if (m_htProperties.ContainsKey(key))
				return Convert.ToBoolean(m_htProperties[key]);
			return false;
		}

		/// <summary>
		/// Sums the character lengths of the values only, not the keys, as a rough size estimate;
		/// for example "ID"="42" and "Type"="Note" give 2 + 4 = 6.
		/// </summary>
		public virtual int getSize()
		{
			
			int iLen = 0;
			System.Collections.IDictionaryEnumerator myEnumerator = this.Properties.GetEnumerator();

			while (myEnumerator.MoveNext())
			{
				iLen += (myEnumerator.Value.ToString().Length);
			}
			return iLen;
		}

		/// <summary>
		/// This method will check wether the input is RTF or normal. So, that this method can be used for any string rich text field.
		/// 
		/// </summary>
		/// <param name="rtfString">Input string</param>
		/// <returns></returns>
		private bool IsRtfFormatted (string rtfString)
		{
			if ((rtfString == null) || (rtfString.Equals("")))
				return false;

			// Only the RTF header prefix is checked, and it is case-sensitive.
			bool bRetVal = rtfString.StartsWith(@"{\rtf");

			return bRetVal;

		}

		/// <summary>
		/// This method will check whether the email text field exceeds the pocketpc field length, if so, this function will truncate the field.
		/// </summary>
		/// <param name="fieldName"></param>
		protected void ProcessRTFField(string fieldName)
		{
			// A missing field is left missing rather than added as empty.
			if (!m_htProperties.ContainsKey(fieldName))
			{
				return;
			}

			try
			{
				string msg_Trunc = ResourceMgr.getResourceString("msg.note.truncated");
				// Both branches use 2000, so "Details" and other fields have the same limit.
				int constFieldLength = 2000;

				if ( fieldName.Equals("Details"))
				{
					constFieldLength = 2000;
				}

				if (IsRtfFormatted((string)m_htProperties[fieldName]))
				{
					rtbText.Rtf = (string)m_htProperties[fieldName];
					// If the shared box returns empty RTF after assignment, a fresh RichTextBox
					// replaces it and the conversion is tried again.
					if (rtbText.Rtf == "")
					{
						rtbText = new RichTextBox();
						rtbText.Rtf = (string)m_htProperties[fieldName];
					}

					// The old value is removed before adding so that Hashtable.Add does not throw
					// on a duplicate key.
					m_htProperties.Remove(fieldName);

					
					if (rtbText.Text.Length == 0)
					{
						//empty note
						m_htProperties.Add(fieldName, "");
					}
					else
					{
						//non-empty note, set whether to mark as RO in PELTERIA is set in configdata
						if (rtbText.Text.Length <= constFieldLength)
						{
							if (ConfigDataValues.SyncRtfAsReadOnly)
							{
								m_htProperties.Add(fieldName, rtbText.Text+"(RO)");
							}
							else
							{
								m_htProperties.Add(fieldName, rtbText.Text);
							}
						}
						else
							m_htProperties.Add(fieldName, rtbText.Text.Substring(0,constFieldLength-15) + msg_Trunc +"(RO)");
					}
					// Cleared so that the next entity does not see this text in the shared box.
					rtbText.Clear();
				}
				else
				{
					string fieldValue = (string)m_htProperties[fieldName];

					m_htProperties.Remove(fieldName);

					if (fieldValue.Length == 0)
					{
						//empty note
						m_htProperties.Add(fieldName, "");
					}
					else
					{
						//non-empty note
						if (fieldValue.Length <= constFieldLength)
						{
							m_htProperties.Add(fieldName, fieldValue);
						}
						else
							m_htProperties.Add(fieldName, fieldValue.Substring(0,constFieldLength - msg_Trunc.Length) + msg_Trunc);
					}

				}
			}
			catch (Exception)
			{
			} 
		}

	}
}
