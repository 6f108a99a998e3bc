#region Using directives
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using Act.Framework;
using Act.Framework.Histories;
using Act.Framework.Notes;
using Act.Framework.Contacts;
using Act.Framework.Opportunities;
using Act.Framework.Activities;
using Act.Framework.Groups;
using Act.Framework.Companies;
using Act.Framework.Synchronization;
using Act.Framework.CustomEntities;

using Act.Shared.Collections;

using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Tapi2Lib;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared.Exceptions;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.Logging;

#endregion



namespace Norreren.PELTERIA.DBManager.ACTSDK {
	/// <summary>
	/// ACT! SDK implementation of the DBGateway abstract class designed to take 
	/// care of fetching and saving data from and to an ACT! DB
	/// </summary>
	public partial class ACTSDKGateway : DBGateway {

		#region DBGateway Interface Exposed Methods
		
		/// <summary>
		/// This methods searches for deleted contacts in the Database.
		/// </summary>
		/// <param name="contactGuids">The Guid array of the contacts to control.</param>
		/// <returns>
		/// An array of deleted PELTERIAContact entries with only Guid, and UpdateType in it.
		/// <ins>null</ins> if there are no deleted contacts, or if any error has occurred.
		/// </returns>
		public override PELTERIAContact[] GetDeletedContacts(string[] contactGuids) 
		{
			// Every requested Guid starts as a deletion candidate and is struck off once the
			// database returns a contact with that ID, so whatever remains was not found and is
			// reported as deleted.
			ContactList contacts = null;
			ArrayList deletedContacts = new ArrayList();
			PELTERIAContact[] pelteriaContacts = null;
			SyncError syncError = null; 
			
			for (int i = 0; i < contactGuids.Length; i++) 
			{
				deletedContacts.Add(contactGuids[i]);
			}
			try 
			{
				contacts = GetActContacts(contactGuids);
				
				// When the database returns as many contacts as were requested, nothing is treated
				// as missing and null is returned instead of an empty array; callers must treat
				// null as "no deletions".
				if (contacts.Count == contactGuids.Length) 
				{
					return null;
				}
				for (int j = 0; j < contacts.Count; ++j) 
				{
					if (contacts[j] != null) 
					{
						// Matching is by string, so the candidates must use the same Guid text
						// format that Guid.ToString() produces, or an existing contact stays in
						// the deleted list.
						if (deletedContacts.Contains(contacts[j].ID.ToString())) 
						{
							deletedContacts.Remove(contacts[j].ID.ToString());
						}
					}
				}
				pelteriaContacts = new PELTERIAContact[deletedContacts.Count];
				for (int i = 0; i < deletedContacts.Count; i++) 
				{
					pelteriaContacts[i] = new PELTERIAContact();
					pelteriaContacts[i].ID = (string) deletedContacts[i];
					pelteriaContacts[i].UpdateType = "D";
				}
			} 
			catch (Exception ex)
            {
                log.Warn("Retrieving deleted contacts failed: " + ex.Message);
                
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR_SYNCING;
                syncError.Severity = SyncErrorSeverity.ERROR;
                syncError.Category = SyncErrorCategory.DB_Get_Contacts_Failed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetDeletedContacts";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
			}
			return pelteriaContacts;
		}
		
		/// <summary>
		/// This methods searches for deleted activities in the Database for the given contact.
		/// </summary>
		/// <param name="contactGuid">The Guid of the the contact.</param>
		/// <param name="activityGuids">The Guid array of the acitivities to control.</param>
		/// <returns>
		/// An array of deleted PELTERIAActivity entries with only Guid, and UpdateType in it.
		/// <ins>null</ins> if any error has occurred.
		/// </returns>
		public override PELTERIAActivity[] GetDeletedAndClearedActivities(string contactGuid, string userGuid, string[] activityGuids, ref PELTERIAActivity[] clearedActivities, AccountTypeName accTypeName) 
		{
			log.Debug("GetDeletedAndClearedActivities");
			ActivityList activities = null;
			ArrayList deletedActivities = new ArrayList();
			ArrayList  existActivitiesArrayList = new ArrayList();
			ArrayList allActivities = new ArrayList();
			Hashtable existActivitiesHashtable = new Hashtable();
			Activity activity = null;
			
			PELTERIAActivity pelteriaActivity = null;
			PELTERIAActivity[] pelteriaActivities = null;
			int count = 0;
			SyncError syncError = null;
			
			// A null activityGuids list is allowed here and simply means there are no candidates
			// to check.
			if (activityGuids != null) 
			{
				for (int i = 0; i < activityGuids.Length; i++) 
				{
					deletedActivities.Add(activityGuids[i]);
				}
			}
			
			try 
			{
				log.Debug("\tGetActivities for contact");
				activities = GetActActivitiesForContact(contactGuid);
				// sort all activity list descending to last modified date
				if(activities != null) 
				{
					ActivityFieldDescriptor fieldDesc = new ActivityFieldDescriptor (ActivityField.Editdate);   
					activities.ApplySort(fieldDesc, System.ComponentModel.ListSortDirection.Descending); 
					
					// The list is sorted newest edit first, so walking it from the end visits the
					// oldest edit first; for a repeated ActivityId the hashtable keeps the first
					// instance it meets, which is the one with the earliest edit date.
					for (int i = activities.Count -1 ; i >= 0; i--) 
					{
						activity = activities[i];
						if(activity != null) 
						{ 
                            if (!existActivitiesHashtable.ContainsKey(activity.ActivityId)) 
                            {
                                existActivitiesHashtable.Add(activity.ActivityId, activity);
                            } 
						}
					}
				}
				// Hashtable key order is not defined, so allActivities, and therefore the order of
				// the cleared activities returned, does not follow the edit date sort.
				foreach (Guid key in existActivitiesHashtable.Keys) 
				{
					allActivities.Add(existActivitiesHashtable[key]);
					count++;
				} 
				
				for (int i = 0; i < allActivities.Count; ++i) 
				{
					activity = (Activity) (allActivities[i]);
					if (activity != null) 
					{
                        if (deletedActivities.Contains(activity.ActivityId.ToString()))
                        {
							// An activity that still exists but is flagged deleted stays on the
							// candidate list and can be reported as "D".
							if (!activity.IsDeleted) 
							{
								deletedActivities.Remove(activity.ActivityId.ToString());
							}
							// Cleared activities are collected separately and returned through
							// clearedActivities with UpdateType "M", so the device updates them
							// rather than removing them.
							if ((activity.IsCleared)) 
							{
								pelteriaActivity = CreatePELTERIAActivity(activity, accTypeName);
								if (pelteriaActivity != null) 
								{
									existActivitiesArrayList.Add(pelteriaActivity);
								}
							}
							// An activity linked to more than one contact is never reported as
							// deleted for this contact, even if it is flagged deleted, because
							// other contacts still hold it.
							if (activity.ActivityContacts.Count > 1) 
							{
								deletedActivities.Remove(activity.ActivityId.ToString());
							}
						}
					}
				}
				log.Debug("\t/GetActivities for contact");
				
				// The result has one slot per remaining candidate, but a slot is filled only when
				// the activity cannot be fetched at all; an activity that still exists elsewhere
				// leaves its slot null, so callers must skip null entries.
				pelteriaActivities = new PELTERIAActivity[deletedActivities.Count];
				Activity deletedActivity = null;
				for (int i = 0; i < deletedActivities.Count; i++) 
				{
					// Empty candidate strings are not looked up, because an empty string cannot be
					// parsed as a Guid.
					if (((string) deletedActivities[i]) != "") 
					{
						deletedActivity = GetActActivity((string) deletedActivities[i]);
					}
					if (deletedActivity == null) 
					{
						pelteriaActivities[i] = new PELTERIAActivity();
						pelteriaActivities[i].ID = (string) deletedActivities[i];
						pelteriaActivities[i].UpdateType = "D";
					}
				}
				// clearedActivities is replaced only when this point is reached; after an
				// exception the caller's array is left as it was and the method returns null.
				clearedActivities = new PELTERIAActivity[existActivitiesArrayList.Count];
				for (int i = 0; i < existActivitiesArrayList.Count; i++) 
				{
					clearedActivities[i] = (PELTERIAActivity)existActivitiesArrayList[i];
					clearedActivities[i].UpdateType = "M";
				}
			} 
			catch (Exception ex)
            {
                log.Warn("Retrieving deleted and cleared activities failed: " + ex.Message);
    
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR_SYNCING;
                syncError.Severity = SyncErrorSeverity.ERROR;
                syncError.Category = SyncErrorCategory.DB_Get_Deleted_Activities_Failed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetDeletedAndClearedActivities";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
			}
			log.Debug("/GetDeletedAndClearedActivities");
			return pelteriaActivities;
		}
		
		/// <summary>
		/// This methods searches for deleted and modified note histories in the DB
		/// </summary>
		/// <param name="contactGuid">The Guid of the the contact.</param>
		/// <param name="noteHistoriesGuids">The Guid array of the entries to control.</param>
		/// <returns>
		/// An array of deleted and modified PELTERIANoteHistory entries with only Guid, and UpdateType in it.
		/// <ins>null</ins> if there are no deleted or modified noteHihstories, or if any error has occurred.
		/// </returns>
		public override PELTERIANoteHistory[] GetDeletedNoteHistories(string contactGuid, string[] noteHistoriesGuids, DTOFilter filter) 
		{
			log.Debug("Get deleted NoteHistories");
			HistoryList existingNoteHistories = null;
			NoteList existingnotes = null;
			ArrayList deletedNoteHistories = new ArrayList();
			PELTERIANoteHistory[] pelteriaNoteHistories = null;
			SyncError syncError = null;
			// Histories and notes share one candidate list, so a Guid is kept as deleted only if
			// it matches neither an existing history nor an existing note of this contact.
			for (int i = 0; i < noteHistoriesGuids.Length; i++) 
			{
				deletedNoteHistories.Add(noteHistoriesGuids[i]);
			}
			try 
			{
				// Both lookups use the same filter, so an entry outside the filter's range counts
				// as missing and is reported as deleted.
				existingNoteHistories = GetActHistoriesForContact(contactGuid, filter);
				existingnotes =		GetActNotesForContact(contactGuid, filter);
				
				string IDHistoryString = "";
				string IDNoteString = "";

				History existingNoteHistory = null;
				
				Note existingNote = null;
				
				if (existingNoteHistories != null) 
				{
					for (int i = 0; i < existingNoteHistories.Count; ++i) 
					{
						existingNoteHistory = existingNoteHistories[i];
						if (existingNoteHistory != null) 
						{
							IDHistoryString = existingNoteHistory.ID.ToString();
							if (deletedNoteHistories.Contains(IDHistoryString)) 
							{
								deletedNoteHistories.Remove(IDHistoryString);
							}
							// A history attached to several contacts is never reported as deleted
							// for this one, since removing it from the device would drop it for
							// the other contacts too.
							if (existingNoteHistory.ContactList.Count > 1) 
							{
								deletedNoteHistories.Remove(IDHistoryString);
							}
						}
					}
				}
				if (existingnotes != null) 
				{
					for (int i = 0; i < existingnotes.Count; ++i) 
					{
						existingNote = existingnotes[i];
						if (existingNote != null) 
						{
							IDNoteString = existingNote.ID.ToString();
							if (deletedNoteHistories.Contains(IDNoteString)) 
							{
								deletedNoteHistories.Remove(IDNoteString);
							}
							// Same rule for notes: shared notes are never reported as deleted
							// here.
							if (existingNote.ContactList.Count > 1) 
							{
								deletedNoteHistories.Remove(IDNoteString);
							}
						}
					}
				}
				// No remaining candidates gives null rather than an empty array.
				if (deletedNoteHistories.Count == 0) 
				{
					return null;
				}
				pelteriaNoteHistories = new PELTERIANoteHistory[deletedNoteHistories.Count];
				for (int i = 0; i < deletedNoteHistories.Count; i++) 
				{
					pelteriaNoteHistories[i] = new PELTERIANoteHistory();
					pelteriaNoteHistories[i].ID = (string) deletedNoteHistories[i];
					pelteriaNoteHistories[i].UpdateType = "D";
				}
			} 
			catch (Exception ex)
            {
                log.Warn("Retrieving deleted noteHistories failed: " + ex.Message);
    
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR_SYNCING;
                syncError.Severity = SyncErrorSeverity.ERROR;
                syncError.Category = SyncErrorCategory.DB_Get_Deleted_NoteHistories_Failed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetDeletedNoteHistories";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
			}
			
			log.Debug("/Get deleted NoteHistories");
			return pelteriaNoteHistories;
		}
		
		/// <summary>
		/// This methods searches for deleted opportunities in the Database for the given contact.
		/// </summary>
		/// <param name="contactGuid">The Guid of the the contact.</param>
		/// <param name="oppGuids">The Guid array of the entries to control.</param>
		/// <returns>
		/// An array of deleted PELTERIAOpportunity entries with only Guid.
		/// <ins>null</ins> if there are no deleted opportunities, or if any error has occurred.
		/// </returns>
		public override PELTERIAOpportunity[] GetDeletedOpportunities(string contactGuid, string[] oppGuids) 
		{
			log.Debug("Get deleted Opportunities");
			OpportunityList existingOpps = null;
			ArrayList deletedOpps = new ArrayList();
			PELTERIAOpportunity[] pelteriaOpps = null;
			SyncError syncError = null;
			// A null oppGuids array throws before the try block, so that error is not turned into
			// a null result.
			for (int i = 0; i < oppGuids.Length; i++) 
			{
				deletedOpps.Add(oppGuids[i]);
			}
			try 
			{
				existingOpps = GetActOpportunitiesForContact(contactGuid);
				
				string IDString = "";
				
				Opportunity existingOpp = null;
				
				if (existingOpps != null) 
				{
					for (int i = 0; i < existingOpps.Count; ++i) 
					{
						existingOpp = existingOpps[i];
						if (existingOpp != null) 
						{
							IDString = existingOpp.ID.ToString();
							if (deletedOpps.Contains(IDString)) 
							{
								deletedOpps.Remove(IDString);
							}
							// An opportunity linked to more than one contact name is not reported
							// as deleted for this contact.
							if (existingOpp.ContactNames.Length > 1) 
							{
								deletedOpps.Remove(IDString);
							}
						}
					}
				}
				if (deletedOpps.Count == 0) 
				{
					return null;
				}
				pelteriaOpps = new PELTERIAOpportunity[deletedOpps.Count];
				for (int i = 0; i < deletedOpps.Count; ++i) 
				{
					// Empty candidate strings leave their array slot null, so the returned array
					// can contain null entries.
					if (((string) deletedOpps[i]) != "") 
					{
						pelteriaOpps[i] = new PELTERIAOpportunity();
						pelteriaOpps[i].ID = (string) deletedOpps[i];
						pelteriaOpps[i].UpdateType = "D";
					}
				}
			} 
			catch (Exception ex)
            {
                log.Warn("Retrieving deleted opportunities failed: " + ex.Message);
    
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR_SYNCING;
                syncError.Severity = SyncErrorSeverity.ERROR;
                syncError.Category = SyncErrorCategory.DB_Get_Deleted_Opportunities_Failed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetDeletedOpportunities";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
			}
			log.Debug("/Get deleted Opportunities");
			return pelteriaOpps;
		}
		
		/// <summary>
		/// This methods searches for deleted opportunity products in the Database for the given opportunity.
		/// </summary>
		/// <param name="oppGuid">The Guid of the the opportunity.</param>
		/// <param name="oppProductsGuids">The Guid array of the entries to control.</param>
		/// <returns>
		/// An array of deleted PELTERIAOpportunityProduct entries with only Guid.
		/// <ins>null</ins> if there are no deleted opportunity products, or if any error has occurred.
		/// </returns>
		public override PELTERIAOpportunityProduct[] GetDeletedOpportunityProducts(string oppGuid, string[] oppProductsGuids) 
		{
			log.Debug("Get deleted Opportunity products");
			CustomEntityList<OpportunityProduct> existingOppProds = null;
			ArrayList deletedOppProds = new ArrayList();
			PELTERIAOpportunityProduct[] pelteriaOppProds = null;
			SyncError syncError = null;
			for (int i = 0; i < oppProductsGuids.Length; i++) 
			{
				deletedOppProds.Add(oppProductsGuids[i]);
			}
			try 
			{
				// Only the products of this one opportunity are checked; there is no
				// shared-ownership rule as there is for opportunities.
				existingOppProds = GetActOpportunityProductsForOpportunity(oppGuid);
				
				string IDString = "";
				
				OpportunityProduct existingOppProd = null;
				
				if (existingOppProds != null) 
				{
					for (int i = 0; i < existingOppProds.Count; ++i) 
					{
						existingOppProd = existingOppProds[i];
						if (existingOppProd != null) 
						{
							IDString = existingOppProd.ID.ToString();
							if (deletedOppProds.Contains(IDString)) 
							{
								deletedOppProds.Remove(IDString);
							}
						}
					}
				}
				if (deletedOppProds.Count == 0) 
				{
					return null;
				}
				pelteriaOppProds = new PELTERIAOpportunityProduct[deletedOppProds.Count];
				for (int i = 0; i < deletedOppProds.Count; ++i) 
				{
					// Empty candidate strings leave null slots in the returned array, as for
					// opportunities.
					if (((string) deletedOppProds[i]) != "") 
					{
						pelteriaOppProds[i] = new PELTERIAOpportunityProduct();
						pelteriaOppProds[i].ID = (string) deletedOppProds[i];
						pelteriaOppProds[i].UpdateType = "D";
					}
				}
			} 
			catch (Exception ex)
            {
                log.Warn("Retrieving deleted opportunity products failed: " + ex.Message);
    
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR_SYNCING;
                syncError.Severity = SyncErrorSeverity.ERROR;
                // This reuses the opportunity error category, so product failures are logged under
                // the same category as opportunity failures.
                syncError.Category = SyncErrorCategory.DB_Get_Deleted_Opportunities_Failed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetDeletedOpportunityproducts";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
			}
			log.Debug("/Get deleted Opportunity products");
			return pelteriaOppProds;
		}

		/// <summary>
		/// This methods searches for contacts in the Database with the given Guids 
		/// in the DTOFilter object, 
		/// then transforms them into an array of PELTERIAObjects.
		/// </summary>
		/// <param name="filter">
		/// A DTOFilter wrapper class containing informations such as Guids of 
		/// contact groups, calendar intervals etc.
		/// </param>
		/// <param name="isSyncSecondaryContactsEnabled">if this is true, contacts in PELTERIA will include secondary contacts of contacts matching the PELTERIA sync criteria.</param>
		/// <param name="syncLogger">Used to log the sync results info to the history log in PELTERIA Outlook UI</param>
		/// <returns>
		/// An array of contacts filtered if exiting. 
		/// <ins>null</ins> if no contacts could be fetched, or if any error has occurred.
		/// </returns>
		public override PELTERIAContact[] GetContacts(DTOFilter filter, bool isSyncSecondaryContactsEnabled, SyncLogger syncLogger, 
			bool syncClearedActivities, bool isSendAllDataMode, PELTERIAUser pelteriaUser, string currentDBName) 
		{
			ArrayList contacts = null;
			ArrayList filteredContacts = new ArrayList();
			PELTERIAContact [] pelteriaContacts = null;
			SyncError syncError = null;
			ContactList actRemoteContacts = null;
			
			//Clear this list before the new sync starts
			this.m_ExistingContactsAddedToGroupArrayList = new ArrayList();   
			
			try 
			{
				log.Debug("Get Contacts");
				this.ActivitiesScheduledForUsers = null;
				this.ActivitiesScheduledByUsers = null;

				ArrayList allRemoteContacts = new ArrayList();
				
				
				#region Remote syncing
				// Failures in remote-sync detection are caught here and only logged, so the
				// regular contact sync still runs, just without the remote contacts.
				try 
				{
					
					if (this.PELTERIAActFramework.SynchronizationManager.IsSyncEnabled)
					{
						log.Info("Remote syncing is enabled");
						ArrayList userOpps = new ArrayList();
						bool isCurrentDBSubscriberDB = this.PELTERIAActFramework.SynchronizationManager.IsSubscriberDB;
						if (isCurrentDBSubscriberDB)
						{
							log.Debug("This is subscriber database");
						}
						else 
						{
							log.Debug("This is main database");
						}
					

						IGroupSource groupsInCurrentDB = null;
						ICompanySource companiesInCurrentDB = null;
						IContactSource allContactsInCurrentDB = null;

						log.Debug("PELTERIAUser last time sync: " + pelteriaUser.LastTimeSync);

						DataSet lastSyncDataSet = new DataSet();
                        Guid activeDBGUID = this.PELTERIAActFramework.SynchronizationManager.LocalDBGuid;
                        SyncDB activeDB = this.PELTERIAActFramework.SynchronizationManager.GetSyncDB(activeDBGUID);
                        ArrayList syncDates = new ArrayList();
						if(activeDB != null)
						{
							DateTime lastSyncTime = new DateTime();
							// A minimum date means this database has never completed a sync, so
							// the remote databases' own sync dates are used instead.
							if (activeDB.LastSuccessSyncDate != DateTime.MinValue)
							{
								//use the earlier of the database's and the user's last sync time
								if (pelteriaUser.LastTimeSync >= activeDB.LastSuccessSyncDate)
								{
									lastSyncTime = activeDB.LastSuccessSyncDate.ToLocalTime();
								}
								else
								{
									lastSyncTime = pelteriaUser.LastTimeSync;
								}

								// The lookup covers the range from lastSyncTime up to the current
								// UTC time, and it looks for contacts changed by synchronization.
								this.PELTERIAActFramework.Lookups.LastSyncLookup(lastSyncDataSet, 
									out groupsInCurrentDB, out companiesInCurrentDB, out allContactsInCurrentDB, "DATE_RANGE", "CONTACT", activeDB.SyncDBID, 
									lastSyncTime, DateTime.Now.ToUniversalTime(), false, true, true, true, this.PELTERIAActFramework.Contacts.GetMyRecord().ID);
								
								if (allContactsInCurrentDB != null)
								{
									ContactFieldDescriptor actContactSortingDesc 
										= (this.PELTERIAActFramework.Contacts.GetFieldDescriptor("TBL_CONTACT.EDITDATE", true) as ContactFieldDescriptor);
									SortCriteria[] lrSortCriteria = {
																		new SortCriteria(actContactSortingDesc,ListSortDirection.Descending)
									};
													
									actRemoteContacts = allContactsInCurrentDB.GetContacts(lrSortCriteria);
									if (actRemoteContacts != null)
									{
										for (int x = 0; x < actRemoteContacts.Count; ++x)
										{
											// Contacts already collected are not added twice.
											if (!allRemoteContacts.Contains(actRemoteContacts[x]))
											{
												allRemoteContacts.Add(actRemoteContacts[x]);
											}
										}
									}

									this.m_isRemoteDBSynced = true;
								}
							}
							else
							{
								//find out when each synced database was last synced
								Act.Framework.Synchronization.SyncDB[] syncedDBsArray = this.PELTERIAActFramework.SynchronizationManager.GetAllRemoteSyncDBs();
								SyncDB syncedDB = null;
								
								if (syncedDBsArray != null && syncedDBsArray.Length > 0)
								{
									for(int j=0;j<syncedDBsArray.Length;++j)
									{ 
										syncedDB = syncedDBsArray[j];
										
										if (syncedDB.LastSuccessSyncDate > DateTime.MinValue)
										{
											syncDates.Add(syncedDB.LastSuccessSyncDate);
										}
									}
								}
								
								//sort contact sync times, find earliest sync time
								syncDates.Sort();
								
								if (syncDates[0] != null)
								{
									lastSyncTime = (DateTime)syncDates[0];
								}
								
								
								if (syncedDBsArray != null && syncedDBsArray.Length > 0)
								{
									for(int j=0;j<syncedDBsArray.Length;++j)
									{ 
										syncedDB = syncedDBsArray[j];
										
										groupsInCurrentDB = null;
										companiesInCurrentDB = null;
										allContactsInCurrentDB = null;
										
										lastSyncDataSet = new DataSet();
										// Each remote database is searched with the same start
										// time; the output sources are reset first so a failed
										// lookup does not reuse the previous database's results.
										this.PELTERIAActFramework.Lookups.LastSyncLookup(lastSyncDataSet, 
											out groupsInCurrentDB, out companiesInCurrentDB, out allContactsInCurrentDB, "DATE_RANGE", "CONTACT", syncedDB.SyncDBID, 
											lastSyncTime, DateTime.Now.ToUniversalTime(), false, true, true, true, this.PELTERIAActFramework.Contacts.GetMyRecord().ID);
										
										if (allContactsInCurrentDB != null)
										{
											ContactFieldDescriptor actContactSortingDesc 
												= (this.PELTERIAActFramework.Contacts.GetFieldDescriptor("TBL_CONTACT.EDITDATE", true) as ContactFieldDescriptor);
											SortCriteria[] lrSortCriteria = {
																				new SortCriteria(actContactSortingDesc,ListSortDirection.Descending)
											};

											actRemoteContacts = allContactsInCurrentDB.GetContacts(lrSortCriteria);
											if (actRemoteContacts != null)
											{
												for (int x = 0; x < actRemoteContacts.Count; ++x)
												{
													if (!allRemoteContacts.Contains(actRemoteContacts[x]))
													{
														allRemoteContacts.Add(actRemoteContacts[x]);
													}
												}
											}

											this.m_isRemoteDBSynced = true;
										}
									}
									
								}
							
							}
						
						}
						else 
						{
							log.Debug("SyncDB is null...");
						}
					
					
						log.Debug("LastSyncLookup done");
					

						log.Debug("Remote contacts retrieved.");

					
						log.Info("/Remote syncing is enabled");
					}
				}
				catch (Exception remoteContactEx)
				{
					string msg = remoteContactEx.Message;
					if (remoteContactEx.InnerException != null)
					{
						msg += " Inner exception is: " + remoteContactEx.InnerException.Message;
					}
					log.Warn("Error while trying to detect last remote sync time. PELTERIA will continue to sync regularly. Error is: " + msg);
				}
				#endregion
			
				this.CurrentUserID = this.GetCurrentUserID();

				if (filter.IncludeAllContacts) 
				{
					contacts = GetActContacts(filter.Visibility);
				}
				else 
				{
					//get only the contacts belonging to the selected groups
					contacts = GetActContacts(filter.Groups, filter, syncLogger, CurrentUserID, CurrentDatabaseName, isSendAllDataMode, pelteriaUser.PELTERIAUserName);
				}
				
				if (contacts == null) 
				{
					return null;
				}
				// The limit check applies to the whole candidate set before change filtering, so a
				// sync that would send only a few changes is still refused when the scope is too
				// large.
				if (isMaxContactsLimitExceeded(contacts.Count, filter)) 
				{
					throw new MaxContactsLimitExceededException("Max contacts limit exceeded",
						CurrentUserName,
						CurrentDatabaseName,
						contacts.Count,
						filter.MaxContactsToSyncNo);
				}
				
				// A full resend or a changed sync scope sends every contact in scope; only a
				// normal incremental sync filters by change times.
				if (filter.SendAllData || filter.IsSyncingScopeChanged) 
				{
					filteredContacts = contacts;
				}
				//groups updated -> use all group contacts
				else if (this.m_isGroupUpdated) 
				{
					log.Debug("Groups are updated.");
					filteredContacts = contacts;
				}
					//group not updated -> filter to find changed ones
				else 
				{
					log.Debug("Groups are not updated - filter contacts.");
					
					OpportunityList oppsList = null;
					
					for (int i = 0; i < contacts.Count; ++i) 
					{
						Contact contact = (Contact) contacts[i];

						if (contact.FullName == "Jane Sample")
						{
							log.Debug("Contact: " + contact.FullName);
						}

						//first compare the times the contact was updated with the plugin sync time so that we 
						//get all the contacts that have changed on both the desktop and the device
						if (contact.Created >= filter.LastSyncTime || contact.LastModified >= filter.LastSyncTime)
						{
							//don't include any new contacts added since the current sync, 
							//because they're going to get synced later in the timeframe
							if (contact.Created < filter.CurrentSyncTime || contact.LastModified < filter.CurrentSyncTime)
							{
								filteredContacts.Add(contact);
								continue;
							}
						}
						
						//check to see if opp is associated with contact and has changed
						oppsList = contact.GetOpportunities(GetOpportunitySortCriteria(), 
							GetOpportunityFilterByProcessAndEditDate(filter, false));
					
						if (oppsList != null && oppsList.Count > 0) 
						{
							if (!filteredContacts.Contains(contact)) 
							{
								filteredContacts.Add(contact);
							}
						}                       
					
					
						string tableName = GetTableName("EDITDATE");
						ContactFieldDescriptor actEditDateFieldDescriptor 
							= (this.PELTERIAActFramework.Contacts.GetFieldDescriptor(tableName + ".EDITDATE", true) as ContactFieldDescriptor);
						SortCriteria[] sortCriteria = {
														  new SortCriteria(actEditDateFieldDescriptor,ListSortDirection.Descending)
													  };
						
						//get secondary contacts related to this primary contact
						ContactList secondaryContacts = this.PELTERIAActFramework.Contacts.GetSecondaryContacts(sortCriteria,contact);
						//check if the last timestamp to have been modified on any of the secondary contact is
						//greater than the last sync time, and if it is, then add the primary contact to the list
						if (secondaryContacts != null && secondaryContacts.Count > 0)
						{
							Contact secondaryContact = (Contact) secondaryContacts[0];
							
							//use this to find the timestamp on this field for a secondary contact
							object myLocalContactFieldValue = 
								secondaryContact.Fields[tableName + ".EDITDATE", true];
							
							// The cast assumes the edit date field holds a DateTime; any other
							// value throws and ends up in the general failure path.
							DateTime temp =  (DateTime) myLocalContactFieldValue;
							if (temp.CompareTo(filter.LastSyncTime) >= 0)
							{
								if (!filteredContacts.Contains(contact))
								{
									filteredContacts.Add(contact);
								}
							}

						}
					}



					// Existing contacts that were newly added to a synced group are sent even
					// though their own data is unchanged.
					if (this.m_ExistingContactsAddedToGroupArrayList.Count > 0)
					{
						for (int i = 0; i < this.m_ExistingContactsAddedToGroupArrayList.Count; i++)
						{
							if (this.m_ExistingContactsAddedToGroupArrayList[i] != null)
							{
								if (!filteredContacts.Contains(this.m_ExistingContactsAddedToGroupArrayList[i]))
								{
									filteredContacts.Add(this.m_ExistingContactsAddedToGroupArrayList[i]);
								}
							}
						}
					}

				}

				// Remote contacts are merged after the local filtering, so they are added even on
				// a full resend, but only if they are in scope: any contact when all contacts are
				// synced, otherwise only members of the synced groups.
				if (allRemoteContacts.Count > 0)
				{
					//get all groups objects that PELTERIA groups are associated with
					ArrayList relatedActGroups = new ArrayList();
					Group actGroup = null;
					
					for (int i = 0; i < filter.Groups.Length; i++)
					{
						PELTERIAGroup pelteriaGrp = filter.Groups[i];

						if (pelteriaGrp != null)
						{
							// actGroup is not reset per group, so a null or unknown group entry
							// can add the previous group again; duplicates only repeat members in
							// the membership list.
							actGroup = this.GetActGroup(pelteriaGrp.ID);
						}
						if (actGroup != null)
						{
							relatedActGroups.Add(actGroup);
						}
					}

					//now get all contacts in those groups
					ArrayList memberContactsOfAssocaitedActGroups = new ArrayList();
					if (relatedActGroups != null)
					{
						memberContactsOfAssocaitedActGroups = GetMemberContacts(relatedActGroups);
					}

					//check list of remote db contacts that changed since last sync
					for (int i = 0; i < allRemoteContacts.Count; i++)
					{
						Contact remoteContact = (Contact)(allRemoteContacts[i]);

						if (filter.IncludeAllContacts)
						{
							if (!filteredContacts.Contains(remoteContact))
							{
								filteredContacts.Add(remoteContact);
							}
						}
						else if ((memberContactsOfAssocaitedActGroups != null)
						&& (memberContactsOfAssocaitedActGroups.Count > 0)
						&& memberContactsOfAssocaitedActGroups.Contains(remoteContact))
						{
							if (!filteredContacts.Contains(remoteContact))
							{
								filteredContacts.Add(remoteContact);
							}
						}
					}
				}

				contacts = filteredContacts;
				
				log.Debug(string.Format("\tGetting {0} contacts", contacts.Count));

				log.Debug("User acc.type name: " + pelteriaUser.AccountTypeName.ToString());

				pelteriaContacts = CreatePELTERIAContactArray(contacts, filter, syncLogger, CurrentUserID, CurrentDatabaseName, syncClearedActivities, 
					pelteriaUser.AccountTypeName, pelteriaUser.PELTERIAUserName, isSendAllDataMode);
				
				//reset for next db
				this.m_isGroupUpdated = false;
				this.m_isRemoteDBSynced = false;

			}
            catch (MaxContactsLimitExceededException mcee)
            {
                log.Fatal("\tRetrieving contacts failed: " + mcee.Message, mcee);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.WARNING_NOT_SYNCING;
                syncError.Severity = SyncErrorSeverity.INFORMATION;
                syncError.Category = SyncErrorCategory.DB_Contacts_Limit_Exceeded;
                syncError.ErrorMessage = mcee.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetContacts";
                syncError.DBUserName = CurrentUserName;
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.data1 = mcee.data1;
                syncError.data2 = mcee.data2;
                // The limit error is attached to the exception and flagged as already recorded
                // before it is rethrown, so callers can report it without creating it twice;
                // unlike other failures, this one is not turned into a null result.
                mcee.SyncError = syncError;
                mcee.IsAddedToErrorList = true;
				
                throw mcee;
            }
            catch (Exception ex) 
            {
                log.Warn("\tRetrieving contacts failed: " + ex.Message);
                
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR_SYNCING;
                syncError.Severity = SyncErrorSeverity.ERROR;
                syncError.Category = SyncErrorCategory.DB_Get_Contacts_Failed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetContacts";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }

			log.Debug("/Get Contacts");
			return (PELTERIAContact[]) pelteriaContacts;
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// a private method for the GetContacts method
		/// </summary>
		/// <param name="filter">DTOFilter</param>
		/// <returns>bool</returns>
		private bool isMaxContactsLimitExceeded(int contactCount, DTOFilter filter)
		{
			// The limit is inclusive: with a limit of 500, exactly 500 contacts are allowed and
			// 501 exceed it.
			if (contactCount > filter.MaxContactsToSyncNo)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// This method fetches a contact from ACT! with the given guid string.
		/// </summary>
		/// <param name="contactGuid">The Guid string of the contact.</param>
		/// <returns>
		/// The found contact <b>Act.Framework.Contact</b> if existing, 
		/// null valued Act.Framework.Contact object if not.
		/// </returns>
		private Contact GetActContact(string contactGuid) 
		{
			ContactList contacts;
			// A string that is not a valid Guid throws FormatException here rather than returning
			// null.
			Guid[] Ids = { new Guid(contactGuid) };
			contacts  = this.PELTERIAActFramework.Contacts.GetContactsByID(null, Ids);
			
			// Null is returned when the ID does not exist; only the first match is used.
			if(contacts.Count != 0) 
			{
				return contacts[0];
			}
			else return null;
		}
		#endregion
	}
}
