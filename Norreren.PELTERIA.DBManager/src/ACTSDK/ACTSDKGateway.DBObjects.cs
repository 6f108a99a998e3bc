/*
 * Maps data between Act! records and the handheld PELTERIA objects. It writes an opportunity's
 * handheld contact list into Act!, builds one email record per contact, and reads, inserts,
 * updates and deletes Act! secondary contacts. Secondary contacts are read through
 * GetSecondaryContactsForContact and CreatePELTERIASecondaryContact. Handheld changes reach Act!
 * through UpdateSecondaryContact. That method falls back to InsertSecondaryContact when no match
 * exists; otherwise it goes through setSecondaryContactProperties, which calls setSecondaryContact
 * once per field. Act! field names are table-qualified through GetTableName. In every direction
 * the handheld "Public" flag is stored as the inverse of the Act! ISPRIVATE field. The email CRUD
 * overrides return null or do nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;

using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.MutableEntities;
using Act.Framework.Entities;
using Act.Framework.Contacts;
using Act.Framework.Opportunities;
using Act.Framework.Activities;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.DomainModel;
using Norreren.Logging;
using Norreren.PELTERIA.Tapi2Lib;
using Norreren.PELTERIA.DBSyncLog;

using Norreren.PELTERIA.DBManager.ACTSDK;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
	public partial class ACTSDKGateway : DBGateway
	{
		#region Opportunity and OpportunityContact Mapping properties and Methods
		
		/// <summary>
		/// Sets OpportunityContact properties
		/// </summary>
		/// <param name="actOpportunity">Act! Opportunity Value object</param>
		/// <param name="pelteriaOpportunity">PELTERIAOpportunityContact object</param>
		private void SetOpportunityContactList(Opportunity actOpportunity, PELTERIAOpportunity pelteriaOpportunity)
		{
			object resultObject = null;
			ArrayList conList = new ArrayList();
            ArrayList conGuidList = new ArrayList();
            ArrayList arrNewContacts = new ArrayList();
            string contactGuid = "";

			// The handheld list holds contact IDs as strings; a missing or empty list leaves the
			// Act! opportunity's contacts untouched.
			resultObject = pelteriaOpportunity.Properties["ContactList"];
			if(resultObject == null) return;

			// The cast refers to the same ArrayList held in the opportunity's Properties, so
			// entries removed below are also gone from that property afterwards.
			conList = (ArrayList)resultObject;

			if(conList.Count == 0) return;			
            for (int i = 0; i < conList.Count; i++)
            {
                //find the contact with the guid
                contactGuid = conList[i].ToString();
                // Act! contact IDs are Guids, and Guid.ToString() produces 36 characters, so any
                // other length marks a contact created on the handheld that Act! does not have
                // yet. Decrementing i after Remove keeps the loop from skipping the entry that
                // moves into the freed slot. A 36-character string that is not a valid Guid makes
                // the Guid constructor throw, and this method does not catch it.
                if (contactGuid.Length != 36)
                {
                    conList.Remove(contactGuid);
                    i--;
                    arrNewContacts.Add(contactGuid);
                    log.Warn("Opportunity is scheduled with a new contact created on handheld which is still not in Act! database.");
                }
                else
                {
                    Guid convertToGuid = new Guid(contactGuid);
                    conGuidList.Add(convertToGuid);
                }
            }

            // conArray holds only the handheld contacts that Act! can resolve, in handheld order;
            // temporary handheld IDs are dropped.
            Guid[] conArray = (Guid[])conGuidList.ToArray(typeof(Guid));
            // The opportunity's current Act! contacts are read so they can be compared with the
            // handheld list.
            ContactList conList2 = actOpportunity.GetContacts(null);

            if (conList2 != null)
            {
                ArrayList newContactArray = new ArrayList();
                ArrayList existingContactsGuidArray = new ArrayList();
                // The current IDs are copied into an ArrayList so that Contains can match them
                // against the boxed Guids in conGuidList.
                for (int k = 0; k < conList2.Count; k++)
                {
                    existingContactsGuidArray.Add(conList2[k].ID);
                }

                // Current contacts missing from the handheld list are collected only when the
                // handheld list is not longer than the current one; the two identical branches
                // cover the shorter and equal cases. Example: handheld [A, B, "tmp-1"] gives
                // conArray [A, B]; Act! holds [A, B, C], so 2 < 3 and newContactArray becomes [C].
                if (conGuidList.Count < conList2.Count)
                {
                    for (int i = 0; i < existingContactsGuidArray.Count; i++)
                    {
                        if (!conGuidList.Contains(existingContactsGuidArray[i]))
                        {
                            newContactArray.Add(existingContactsGuidArray[i]);
                        }
                    }
                }
                if (conGuidList.Count == conList2.Count)
                {
                    for (int i = 0; i < existingContactsGuidArray.Count; i++)
                    {
                        if (!conGuidList.Contains(existingContactsGuidArray[i]))
                        {
                            newContactArray.Add(existingContactsGuidArray[i]);
                        }
                    }
                }
                // The collected IDs become the second UpdateContacts argument, and null is passed
                // when there are none.
                if (newContactArray.Count > 0)
                {
                    actOpportunity.UpdateContacts(conArray, (Guid[])newContactArray.ToArray(typeof(Guid)));

                }
                else
                {
                    actOpportunity.UpdateContacts(conArray, null);
                }
            }
            else
            {
                // With no current contact list there is nothing to compare, so the resolved
                // handheld IDs are passed with a null second argument.
                actOpportunity.UpdateContacts(conArray, null);
            }
		}
	

		#endregion

		#region Email and EmailMapping & Filter related methods

		/// <summary>
		/// Returns null
		/// </summary>
		/// <param name="oEmail">object of some type</param>
		/// <returns>null</returns>
		public override PELTERIAEmail GetPELTERIAEmail(object oEmail)
		{
			return null;
		}

		/// <summary>
		/// Returns null
		/// </summary>
		/// <param name="pelteriaEmail">Hand-held email object</param>
		/// <returns>null</returns>
		public override PELTERIAEmail InsertEmail(PELTERIAEmail pelteriaEmail)
		{
			return null;
		}

		/// <summary>
		/// Does nothing
		/// </summary>
		/// <param name="pelteriaEmail">Hand-held email object</param>
		public override void UpdateEmail(PELTERIAEmail pelteriaEmail)
		{
		}

		/// <summary>
		/// Does nothing
		/// </summary>
		/// <param name="pelteriaEmail">Hand-held email object</param>
		public override void DeleteEmail(PELTERIAEmail pelteriaEmail)
		{
		}

		/// <summary>
		/// Function for finding all emails and returning them in an array for PELTERIAContact
		/// </summary>
		/// <param name="contact">Act! Contact Value Object</param>
		/// <param name="filter">DTOFilter object</param>
		/// <returns>array of PELTERIAEmail Values Objects</returns>
		private PELTERIAEmail[] GetEmailsForContact(Act.Framework.Contacts.Contact contact, DTOFilter filter)
		{
			// The method returns null only when an exception is caught; otherwise it returns a
			// one-element array, even when the contact has no e-mail value.
			PELTERIAEmail[] pelteriaEmails = null;
			Hashtable htPELTERIAEmail;
			string filterValue;
			string stringValue = "";
			SyncError error = null;
			string tableName = "";
			
			htPELTERIAEmail = new Hashtable();

			try
			{
				foreach ( string key in filter.MappedFieldsList.Keys )
				{
					filterValue = (string)filter.MappedFieldsList[key];
					// Only the mapped business and personal e-mail fields produce an address. The
					// Hashtable takes each key once, so if both are mapped and both hold a value,
					// only the first address found is kept.
					if(filterValue.Equals("BUSINESS_EMAIL") || filterValue.Equals("PERSONAL_EMAIL")) 
					{
						stringValue = GetPropertyForContact( contact, filterValue, PELTERIADataType.STRING, false ); 
						// Without the ContainsKey guard, a second mapped address would call Add
						// again for "MTime" and the other keys. Hashtable.Add throws on a
						// duplicate key, so the catch below would make the whole method return
						// null.
						if(!stringValue.Equals("") && !htPELTERIAEmail.ContainsKey("EmailAddress"))
						{
							tableName = GetTableName("EDITDATE");
							htPELTERIAEmail.Add( "MTime", contact.Fields[tableName + ".EDITDATE", true].ToString() );
							htPELTERIAEmail.Add( "EmailAddress", stringValue.ToString() );
							htPELTERIAEmail.Add( "PRM_Status", "1" );
							htPELTERIAEmail.Add( "Carrier", "Other" );
						}
					}
				}
				// ID and CTime are added for every contact, so a contact with no mapped address
				// still yields an email record without "EmailAddress".
				htPELTERIAEmail.Add( "ID", contact.ID.ToString() );
				tableName = GetTableName("CREATEDATE");
				htPELTERIAEmail.Add( "CTime", contact.Fields[tableName + ".CREATEDATE", true].ToString() );
				
				// The null test reads the fixed TBL_CONTACT table name, while the value stored
				// below is read through GetTableName.
				if (contact.Fields["TBL_CONTACT.EDITDATE", true] != null )
				{
					tableName = GetTableName("EDITDATE");
					htPELTERIAEmail.Add( "ETime", contact.Fields[tableName + ".EDITDATE", true].ToString() );
				}
				else
				{
					// A missing edit date is sent as DateTime.MinValue, so the record still
					// carries an ETime key.
					htPELTERIAEmail.Add( "ETime", DateTime.MinValue.ToString() );
					log.Warn("\tInvalid contact ETime field value.");
					error = SyncErrorFactory.CreateSyncError();
					error.SyncStatus = SyncingStatus.ERROR;
					error.Severity = SyncErrorSeverity.ERROR;
					error.Category = SyncErrorCategory.INVALIDSYNCTIMEFIELDVALUE;
					error.ErrorMessage = "Invalid contact ETime field value";
					error.ClassName = "ACTSDKGateway";
					error.MethodName = "GetEmailsForContact";
					error.DatabaseName = CurrentDatabaseName;
					error.DBUserName = CurrentUserName;
				}

				PELTERIAEmail email = new PELTERIAEmail(htPELTERIAEmail);

				pelteriaEmails = new PELTERIAEmail[] {email};
			}
			catch(Exception ex)
			{
				// Any failure is only logged, and the method returns null instead of an array;
				// this includes a field lookup or an Add that throws.
				log.Warn("\tRetrieving emails for contact failed: " + ex.Message);
			}
			return pelteriaEmails;
		}
		#endregion

		#region Secondary Contact and SecondaryContactMapping & Filter related methods
		/// <summary>
		/// This function is used for getting secondary contact in order to send it to the hand-held
		/// </summary>
		/// <param name="contact">Act! Contact Value Object</param>
		/// <param name="filter">DTOFilter Object</param>
		/// <param name="syncLogger">Sync logger object</param>
		/// <param name="currentUserGUID">Current user GUID</param>
		/// <param name="dbName">Database name</param>
		/// <param name="pelteriaContactGUID">Hand-held contact GUID</param>
		/// <param name="pelteriaUserName">Hand-held userid</param>
		/// <param name="isSendAllData">indicating if we are sending all the data</param>
		/// <returns>array of PELTERIASecondaryContacts</returns>
		private PELTERIASecondaryContact[] GetSecondaryContactsForContact(Act.Framework.Contacts.Contact contact, 
			DTOFilter filter, SyncLogger syncLogger, string currentUserGUID, string dbName,
			string pelteriaContactGUID, string pelteriaUserName, bool isSendAllData )
		{
			// Secondary contacts are read sorted by full name ascending, so the returned array
			// keeps that order after filtering.
			string tableName = GetTableName("FULLNAME");
			ContactFieldDescriptor desc = PELTERIAActFramework.Contacts.GetFieldDescriptor( tableName + ".FULLNAME", true ) as ContactFieldDescriptor;
			SortCriteria [] sortArray = new SortCriteria[1];
			sortArray[0] = new SortCriteria( desc, ListSortDirection.Ascending );
			// The secondary contacts are queried before the SyncSecondaryContacts flag is checked,
			// so the query runs even when the filter turns syncing off.
			ContactList secContacts = PELTERIAActFramework.Contacts.GetSecondaryContacts( sortArray, contact );
			
			ArrayList pelteriaSecondaryContacts = new ArrayList();
			
			bool blnContactGUIDExist = false;
            if (desc.ToString() == "Sample Person")
                log.Debug("here");
			//see if filter for all secondary contact is true or false, if false just send a blank array, else get the contacts
			if (filter.SyncSecondaryContacts == false)
				return new PELTERIASecondaryContact[] {};
			else
			{	
				// Null list entries are skipped, and so are contacts that
				// LoadPELTERIASecondaryContact cannot turn into a handheld object.
				for( int j = 0; j < secContacts.Count; j++ )
				{
					Act.Framework.Contacts.Contact secContact = secContacts[j];
					if( secContact != null )
					{
						PELTERIASecondaryContact pelteriaSecondaryContact = LoadPELTERIASecondaryContact( secContact );					
						if(pelteriaSecondaryContact != null)
						{
							// When all data is sent, every secondary contact is marked "N" without
							// consulting the sync log.
							if(isSendAllData == true)
							{
								pelteriaSecondaryContact.UpdateType = "N"; 
							}
							else
							{							
								// A count above zero means the sync log already records this
								// secondary contact under this parent, user and database.
								// SetUpdateType then uses that flag together with the last and
								// current sync times.
								if(syncLogger.IsSecondaryContactGUIDExist(pelteriaSecondaryContact.ID,
									pelteriaContactGUID,currentUserGUID,dbName,pelteriaUserName) > 0)
									blnContactGUIDExist = true;
								else
									blnContactGUIDExist = false;
								SetUpdateType( pelteriaSecondaryContact, filter.LastSyncTime,
									filter.CurrentSyncTime, blnContactGUIDExist );
							}
							// The update type is set before the visibility test, so private
							// contacts dropped here still had their type computed.
							if( filter.Visibility == Visibility.Public )
							{
								//Only want contacts which have an access type of public, ie not private
								//Cannot use contacts ispublic field as some public accesstype contacts also have ispublic as false
								//Check the access type
								if( secContact.AccessType != AccessType.Private )
								{
									pelteriaSecondaryContacts.Add( pelteriaSecondaryContact );
								}
							}
							else
							{
								pelteriaSecondaryContacts.Add( pelteriaSecondaryContact );
							}
							log.Debug("Secondary contact fullname: " + secContact.FullName);
						}
					}
				}
				// Returns an empty array when no contact passes the checks; the result is never
				// null in this branch.
				return (PELTERIASecondaryContact[])pelteriaSecondaryContacts.ToArray( typeof(PELTERIASecondaryContact) );
			}
		}

		/// <summary>
		/// Creates an PELTERIASecondaryContact object from an Act! Contact object
		/// </summary>
		/// <param name="actContact">Contact - Act! Contact value object</param>
		/// <returns>PELTERIASecondaryContact - Hand-held Secondary Contact object</returns>
		private PELTERIASecondaryContact CreatePELTERIASecondaryContact( Act.Framework.Contacts.Contact actContact )
		{
			// Builds the handheld object from a Hashtable in which optional keys appear only when
			// the Act! value is non-empty. The PELTERIASecondaryContact constructor therefore sees
			// an absent key, never an empty string.
			string resultString = "";
			string dateString = "";
			object result = null;
			Hashtable htPELTERIASecondaryContact = new Hashtable();
			PELTERIASecondaryContact pelteriaSecondaryContact;
			SyncError error = null;
			string act_field_name = "";

			try
			{
				// A null contact returns null before anything is read.
				if( actContact == null ) return null;

				result = actContact.ID;
				htPELTERIASecondaryContact.Add( "ID", result.ToString() );
				result = actContact.Created;
				htPELTERIASecondaryContact.Add("CTime", result.ToString() );
				result = actContact.LastModified;
				// Without a last-modified value, ETime is sent as DateTime.MinValue and the
				// problem is only logged at debug level.
				if( result != null )
				{
					dateString = result.ToString();
					htPELTERIASecondaryContact.Add("ETime", dateString );
				}
				else
				{
					dateString = ResourceMgr.getResourceString("error.invalid.etime.contact");
					htPELTERIASecondaryContact.Add("ETime", DateTime.MinValue.ToString() );
					log.Debug("\tInvalid ETime field value for secondary contact: " + actContact.FullName);
				}
				bool bPrivateValue = true;
				#region Access
				act_field_name = "ISPRIVATE";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.BOOLEAN, false );
				bPrivateValue = true;
				// bPrivateValue actually holds the public flag: ISPRIVATE "True" gives Public
				// "False", and any other non-empty value, such as "False", gives Public "True".
				if(resultString == "True")
				{
					bPrivateValue = false;
				}
				else
				{
					bPrivateValue = true;
				}

				// An empty ISPRIVATE result adds no "Public" key, so the handheld object gets no
				// visibility value.
				if (resultString != "")
				{
					htPELTERIASecondaryContact.Add( "Public", bPrivateValue.ToString() );
				}
				#endregion
				#region  Name
				// Each field below follows the same rule: read it with the data type its content
				// needs, and add it only when the string is non-empty.
				act_field_name = "FIRSTNAME";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("FirstName", resultString);
				}
				act_field_name = "LASTNAME";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("LastName", resultString);
				}
				act_field_name = "JOBTITLE";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("Title", resultString);
				}
				#endregion
				#region Phones
				act_field_name = "BUSINESS_PHONE";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.PHONE, false );
				if (resultString != "")
				{
					htPELTERIASecondaryContact.Add("Phone", resultString);
				}
				act_field_name = "BUSINESS_SUFFIX";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if (resultString != "")
				{
					htPELTERIASecondaryContact.Add("Ext", resultString);
				}
				
				act_field_name = "MOBILE_PHONE";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.PHONE, false );
				if (resultString != "")
				{
					htPELTERIASecondaryContact.Add("MobilePhone", resultString);
				}
				#endregion
				#region Address
				act_field_name = "BUSINESS_LINE1";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				 if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("Addr1", resultString);
				}
				act_field_name = "BUSINESS_LINE2";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				 if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("Addr2", resultString);
				}
				act_field_name = "BUSINESS_LINE3";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				 if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("Addr3", resultString);
				}
				act_field_name = "BUSINESS_CITY";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("City", resultString);
				}
				act_field_name = "BUSINESS_STATE";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("State", resultString);
				}
				act_field_name = "BUSINESS_COUNTRYNAME";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("Country", resultString);
				}
				act_field_name = "BUSINESS_POSTALCODE";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("Zip", resultString);
				}
				#endregion
				#region Email
				act_field_name = "BUSINESS_EMAIL";
				// The Act! business e-mail becomes the handheld primary address, and it is read
				// with the EMAIL data type rather than STRING.
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.EMAIL, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("PrimaryEmailAddress", resultString);
				}
				#endregion
				#region Other
				act_field_name = "FAX_PHONE";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.PHONE, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("Fax", resultString);
				}
				act_field_name = "COMPANYNAME";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("Company", resultString);
				}
				act_field_name = "CATEGORY";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.STRING, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("IDStatus", resultString);
				}
				act_field_name = "CONTACTWEBADDRESS";
				resultString = GetPropertyForContact ( actContact, act_field_name, PELTERIADataType.URL, false );
				if(resultString != "")
				{
					htPELTERIASecondaryContact.Add("WebSite", resultString);
				}
			
				#endregion
			}
			catch( System.Exception ex )
			{
				// Any failure while reading fields is logged and the method returns null, so
				// callers never receive a half-filled object. actContact is non-null here because
				// the null check returns before any field is read.
				log.Error( string.Format("Creating HHCACtivity failed: {0}; Error is: {1}",
					actContact.FullName, ex.Message), ex );
				error = SyncErrorFactory.CreateSyncError();
				error.SyncStatus = SyncingStatus.ERROR;
				error.Severity = SyncErrorSeverity.ERROR;
				error.Category = SyncErrorCategory.INSERTSECONDARYCONTACT;
				error.ErrorMessage = ex.Message;
				error.ClassName = "ACTSDKGateway";
				error.MethodName = "CreatePELTERIASecondaryContact";
				error.DatabaseName = CurrentDatabaseName;
				error.DBUserName = CurrentUserName;
				return null;
			}
			
			pelteriaSecondaryContact = new PELTERIASecondaryContact( htPELTERIASecondaryContact );
			
			return pelteriaSecondaryContact;
		} 

		#region CRUD methods for Secondary Contacts
		
		/// <summary>
		/// Returns null
		/// </summary>
		/// <param name="oSecContacts">object of some type</param>
		/// <returns>null</returns>
		public override PELTERIASecondaryContact GetPELTERIASecondaryContact(object oSecContacts)
		{
			return null;
		}
		
		/// <summary>
		/// Insert a new Seconary Contact
		/// </summary>
		/// <param name="pelteriaSecondaryContact">Hand-held Secondary Contact object</param>
		/// <param name="pelteriaContact">Hand-held Contact object</param>
		public override void InsertSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
		{
			string resultString = "";
			string firstName = "";
			string lastName = "";
			string tableName = "";
			
			object result = null;			
			// The parent is found by the handheld contact ID. The new secondary contact is created
			// through AddNew on that parent's secondary list, so it is attached to the parent.
			Act.Framework.Contacts.Contact actContact = GetActContact(pelteriaContact.ID);
			ContactList secondContacts = PELTERIAActFramework.Contacts.GetSecondaryContacts(null,actContact);
			Act.Framework.Contacts.Contact actSecContact = (Act.Framework.Contacts.Contact)secondContacts.AddNew();
			
			
			#region Name
			result = getActFieldValue(pelteriaSecondaryContact,"FirstName");
			if(result != null)
			{
				firstName = result.ToString();
			}
			result = getActFieldValue(pelteriaSecondaryContact,"LastName");
			if(result != null)
			{
				lastName = result.ToString();
			}
			// Only FullName is written from the name parts, and a missing part becomes an empty
			// string. For example, first name "Ann" with no last name gives FullName "Ann " with a
			// trailing space.
			actSecContact.FullName = firstName + " " +lastName;

			// Each optional handheld field below is written only when getActFieldValue returns
			// non-null; Act! fields with no handheld value are left as AddNew created them.
			result = getActFieldValue(pelteriaSecondaryContact,"Title");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "JOBTITLE" );
				actSecContact.Fields[tableName + ".JOBTITLE", true] = resultString;
			}
			#endregion
			#region Phones
			result = getActFieldValue(pelteriaSecondaryContact,"Phone");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_PHONE" );
				actSecContact.Fields[tableName + ".BUSINESS_PHONE", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"Ext");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_SUFFIX" );
				actSecContact.Fields[tableName + ".BUSINESS_SUFFIX", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"MobilePhone");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "MOBILE_PHONE" );
				actSecContact.Fields[tableName + ".MOBILE_PHONE", true] = resultString;
			}
			#endregion
			#region Address
			result = getActFieldValue(pelteriaSecondaryContact,"Addr1");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_LINE1" );
				actSecContact.Fields[tableName + ".BUSINESS_LINE1", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"Addr2");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_LINE2" );
				actSecContact.Fields[tableName + ".BUSINESS_LINE2", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"Addr3");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_LINE3" );
				actSecContact.Fields[tableName + ".BUSINESS_LINE3", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"City");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_CITY" );
				actSecContact.Fields[tableName + ".BUSINESS_CITY", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"Country");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_COUNTRYNAME" );
				actSecContact.Fields[tableName + ".BUSINESS_COUNTRYNAME", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"State");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_STATE" );
				actSecContact.Fields[tableName + ".BUSINESS_STATE", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"Zip");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_POSTALCODE" );
				actSecContact.Fields[tableName + ".BUSINESS_POSTALCODE", true] = resultString;
			}
			#endregion
			#region Other
			result = getActFieldValue(pelteriaSecondaryContact,"Company");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "COMPANYNAME" );
				actSecContact.Fields[tableName + ".COMPANYNAME", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"Fax");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "FAX_PHONE" );
				actSecContact.Fields[tableName + ".FAX_PHONE", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"IDStatus");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "CATEGORY" );
				actSecContact.Fields[tableName + ".CATEGORY", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"WebSite");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "CONTACTWEBADDRESS" );
				actSecContact.Fields[tableName + ".CONTACTWEBADDRESS", true] = resultString;
			}
			result = getActFieldValue(pelteriaSecondaryContact,"PrimaryEmailAddress");
			if(result != null)
			{
				resultString = result.ToString();
				tableName = GetTableName( "BUSINESS_EMAIL" );
				actSecContact.Fields[tableName + ".BUSINESS_EMAIL", true] = resultString;
			}
			// getActFieldValue has already turned "Public" into a bool, so Convert.ToBoolean gets
			// a bool here. The value is inverted when written to ISPRIVATE, as it is when
			// reading.
			result = getActFieldValue(pelteriaSecondaryContact,"Public");
			if(result != null)
			{
				bool resultBool = Convert.ToBoolean(result);
				tableName = GetTableName( "ISPRIVATE" );
				actSecContact.Fields[tableName + ".ISPRIVATE", true] = !resultBool;
			}
			#endregion
			// Update saves all the fields written above in one step. It must run before the ID is
			// read below, so that the handheld object receives the ID of the saved record.
			actSecContact.Update();

			// For records with a BBID other than -1, the handheld object is switched to "U" and
			// given the new Act! ID, so later sync steps refer to the Act! record.
			if(pelteriaSecondaryContact.BBID != -1)
			{
				pelteriaSecondaryContact.UpdateType = "U";
				pelteriaSecondaryContact.ID = actSecContact.ID.ToString();
			}
		}
		/// <summary>
		/// This method tries to get the HandHeldCOntact fied when the XSDname differs from the PELTERIAName 
		/// in the XSD Schema file
		/// </summary>
		/// <param name="pelteriaSecondaryContact">Secondary Contact object</param>
		/// <param name="fieldValue">Field name</param>
		/// <returns>object containing a field value. If the field is not mapped or misnamed then return null</returns>
		private object getActFieldValue(PELTERIASecondaryContact pelteriaSecondaryContact,string fieldValue)
		{
			
			// Returns the raw handheld property, except that "Public" becomes a bool.
			object result = pelteriaSecondaryContact.Properties[fieldValue];
			string resultString = "";

			if(result == null) return null; 
			resultString = result.ToString();
			// The comparison ignores case: "true" or "TRUE" gives true, while any other text, such
			// as "yes" or "1", gives false.
			if(fieldValue == "Public")
			{
				if(resultString.ToUpper() == "TRUE")
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Update an existing secondary contact
		/// </summary>
		/// <param name="pelteriaSecondaryContact">Hand-held secondary contaxt object</param>
		/// <param name="pelteriaContact">Hand-held contact object</param>
		public override void UpdateSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
		{
			// The secondary contact is located through its parent; a null secondary list ends the
			// update without inserting anything.
			Act.Framework.Contacts.Contact actContact = GetActContact(pelteriaContact.ID);
			ContactList secondaryContactList = PELTERIAActFramework.Contacts.GetSecondaryContacts( null, actContact );
			if( secondaryContactList == null )
				return;
			Act.Framework.Contacts.Contact secContact = null; //null always used to check if a secondary exist
			Act.Framework.Contacts.Contact updateContact = null;			
			string tableName = "";
			object result = null;
			DateTime dateValue;

			// The loop does not stop at a match, so if several entries had the same ID the last
			// one would be used. The IDs are compared as ordinal, case-sensitive strings against
			// Guid.ToString() output.
			for( int i=0; i<secondaryContactList.Count; i++)
			{
				secContact = secondaryContactList[i];
				if(secContact.ID.ToString().Equals(pelteriaSecondaryContact.ID))
				{
					updateContact = secContact;
				}
			}	
			//if we don't find a contact (new)			
			if(updateContact == null)
			{	
				InsertSecondaryContact(pelteriaSecondaryContact,pelteriaContact);
				return;
			}
		
			tableName = GetTableName( "EDITDATE" );
			// The timestamp compared is the secondary contact's own edit date. Handheld changes
			// are applied only when they are at least as recent. A
			// null date always applies them.
			result = updateContact.Fields[tableName + ".EDITDATE", true];

			if( result != null )
			{
				// The cast assumes EDITDATE holds a DateTime; any other type throws
				// InvalidCastException, which this method does not catch.
				dateValue = (DateTime)result;
				// Example: an Act! edit time of 10:00 with a handheld ETime of 10:05, or exactly
				// 10:00, applies the changes. A handheld ETime of 9:55 skips them without any log
				// entry.
				if( pelteriaSecondaryContact.ETime.CompareTo( dateValue ) >= 0 )
				{
					setSecondaryContactProperties(updateContact,pelteriaSecondaryContact);	
				}
			}
			else
			{
				setSecondaryContactProperties(updateContact,pelteriaSecondaryContact);	
			}
		}

		/// <summary>
		/// Deletes a secondary contact
		/// </summary>
		/// <param name="pelteriaSecondaryContact">Hand-held secondary contact object</param>
		/// <param name="pelteriaContact">Hand-held contact object</param>
		public override void DeleteSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
		{
			// The matching secondary contact is removed from its parent's secondary contact list;
			// the ID is compared case-sensitively as a string.
			Act.Framework.Contacts.Contact actContact = GetActContact(pelteriaContact.ID);

			ContactList  contactList = PELTERIAActFramework.Contacts.GetSecondaryContacts( null, actContact );
			
			Act.Framework.Contacts.Contact currentContact;
			Act.Framework.Contacts.Contact tempContact;
			for( int i = 0; i < contactList.Count; i++ )
			{
				currentContact = contactList[i];
				if(currentContact.ID.ToString().Equals(pelteriaSecondaryContact.ID))
				{
					tempContact = currentContact;
					// After Remove the following entry shifts into slot i and the loop then moves
					// past it. This is harmless as long as the IDs in the list are unique.
					contactList.Remove( tempContact );
				}
			}
		}
		/// <summary>
		/// This methsod sets secondary contact properties
		/// </summary>
		/// <param name="actContact">Act! contact value object</param>
		/// <param name="pelteriaSecondaryContact">Hand-held secondary contact value object</param>
		private void setSecondaryContactProperties(Act.Framework.Contacts.Contact actContact, PELTERIASecondaryContact pelteriaSecondaryContact)
		{
			// Copies each handheld field onto an existing Act! secondary contact, one field at a
			// time through setSecondaryContact, and then saves once.
			log.Info("Set contact properties for contact:" + actContact.FullName);
			string resultString = "";

			ContactNameParts cNameParts = new ContactNameParts();

			SyncError error = null;
			string pelteriaFieldName = "";

			try
			{
				// The update type and Act! ID are set before any field is written, so they change
				// even if a later field write throws.
				if( pelteriaSecondaryContact.BBID != -1 )
				{
					pelteriaSecondaryContact.UpdateType = "U";
					pelteriaSecondaryContact.ID = actContact.ID.ToString();
				}
				resultString = "FIRSTNAME";
				setSecondaryContact(pelteriaSecondaryContact, "FirstName", resultString, actContact, cNameParts, false);
				resultString = "LASTNAME";
				setSecondaryContact(pelteriaSecondaryContact, "LastName", resultString, actContact, cNameParts, false);
				resultString = "JOBTITLE";
				setSecondaryContact(pelteriaSecondaryContact, "Title", resultString, actContact, cNameParts, false);
				resultString = "BUSINESS_PHONE";
				// Phone, MobilePhone and Fax pass true so that their values go through
				// SetPhoneNumber instead of the plain string setter.
				setSecondaryContact(pelteriaSecondaryContact, "Phone", resultString, actContact, cNameParts, true);
				resultString = "BUSINESS_SUFFIX";
				setSecondaryContact(pelteriaSecondaryContact, "Ext", resultString, actContact, cNameParts, false);
				resultString = "MOBILE_PHONE";
				setSecondaryContact(pelteriaSecondaryContact, "MobilePhone", resultString, actContact, cNameParts, true);
				resultString = "BUSINESS_LINE1";
				setSecondaryContact(pelteriaSecondaryContact, "Addr1", resultString, actContact, cNameParts, false);
				resultString = "BUSINESS_LINE2";
				setSecondaryContact(pelteriaSecondaryContact, "Addr2", resultString, actContact, cNameParts, false);
				resultString = "BUSINESS_LINE3";
				setSecondaryContact(pelteriaSecondaryContact, "Addr3", resultString, actContact, cNameParts, false);
				resultString = "BUSINESS_CITY";
				setSecondaryContact(pelteriaSecondaryContact, "City", resultString, actContact, cNameParts, false);
				resultString = "BUSINESS_COUNTRYNAME";
				setSecondaryContact(pelteriaSecondaryContact, "Country", resultString, actContact, cNameParts, false);
				resultString = "BUSINESS_STATE";
				setSecondaryContact(pelteriaSecondaryContact, "State", resultString, actContact, cNameParts, false);
				resultString = "BUSINESS_POSTALCODE";
				setSecondaryContact(pelteriaSecondaryContact, "Zip", resultString, actContact, cNameParts, false);
				resultString = "COMPANYNAME";
				setSecondaryContact(pelteriaSecondaryContact, "Company", resultString, actContact, cNameParts, false);
				resultString = "FAX_PHONE";
				setSecondaryContact(pelteriaSecondaryContact, "Fax", resultString, actContact, cNameParts, true);
				resultString = "CATEGORY";
				setSecondaryContact(pelteriaSecondaryContact, "IDStatus", resultString, actContact, cNameParts, false);
				resultString = "CONTACTWEBADDRESS";
				setSecondaryContact(pelteriaSecondaryContact, "WebSite", resultString, actContact, cNameParts, false);
				resultString = "BUSINESS_EMAIL";
				setSecondaryContact(pelteriaSecondaryContact, "PrimaryEmailAddress", resultString, actContact, cNameParts, false);
				resultString = "ISPRIVATE";
				setSecondaryContact(pelteriaSecondaryContact, "Public", resultString, actContact, cNameParts, false);
				// Name parts collected by the calls above are applied only here. This must come
				// after every setSecondaryContact call and before Update, or the name changes
				// would not be saved.
				cNameParts.updateNameParts(actContact);

				// An exception anywhere above skips this Update, so none of the field changes for
				// this contact are saved.
				actContact.Update();
			}
			catch( System.Exception ex )
			{
				// pelteriaFieldName is never assigned, so the message always shows an empty field name.
				string errMsg = string.Format("Setting secondary contact properties for field: {0} failed. Error is: {1}",pelteriaFieldName,ex.Message);
				log.Warn(errMsg);
				error = SyncErrorFactory.CreateSyncError();
				error.SyncStatus = SyncingStatus.ERROR;
				error.Severity = SyncErrorSeverity.ERROR;
				error.Category = SyncErrorCategory.INSERTCONTACTFAILED;
				error.ErrorMessage = ex.Message;
				error.ClassName = "ACTSDKGateway";
				error.MethodName = "setSecondaryContactProperties";
				error.DatabaseName = CurrentDatabaseName;
				error.DBUserName = CurrentUserName;
			}
		}	// END setSecondaryContactProperties()

		/// <summary>
		/// Sets secondary contact property
		/// </summary>
		/// <param name="pelteriaSecondaryContact">Hand-held secondary contact object</param>
		/// <param name="fieldValue">Hand-held field name</param>
		/// <param name="dbName">Act! field name</param>
		/// <param name="actContact">Act! contact value object</param>
		/// <param name="cNameParts">Contact name parts object</param>
		/// <param name="isPhoneField">Indicates if the property that is set is related with a phone number</param>
		private void setSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, string fieldValue, string dbName, 
			Act.Framework.Contacts.Contact actContact,  ContactNameParts cNameParts, bool isPhoneField )
		{
			// A missing handheld property leaves the Act! field unchanged; an empty string does
			// not count as missing and is compared and written like any other value.
			object result = pelteriaSecondaryContact.Properties[fieldValue];
			string resultString = "";

			if(result == null) return;  
			resultString = result.ToString();

			// "Public" is turned into the ISPRIVATE value: handheld "True" (any case) becomes
			// false, and anything else becomes true. The string form, such as "False", is what
			// gets compared below.
			if(fieldValue == "Public")
			{
				if(resultString.ToUpper() == "TRUE")
				{
					result = false;
				}
				else
				{
					result = true;
				}
				resultString = result.ToString();
			}

			string actContactPropertyValue = "";

			// IsContactNamePartUpdated gets the first chance at the value and may record it in
			// cNameParts. Only when it returns false is the field compared and written directly.
			if(IsContactNamePartUpdated(dbName, resultString, ref cNameParts) == false)
			{
				actContactPropertyValue = GetPropertyForContact( actContact, dbName, PELTERIADataType.STRING, false ); 
				// The current Act! value is read as a string and the field is written only when it
				// differs. For example, an unchanged phone number causes no write.
				if(! actContactPropertyValue.Equals(resultString))
				{
					if(isPhoneField == true)
						SetPhoneNumber( actContact, dbName, resultString ); 
					else
						setContactProperty( actContact, dbName, result, PELTERIADataType.STRING ); 
				}
			}

		}
		#endregion
		#endregion



	}
}
