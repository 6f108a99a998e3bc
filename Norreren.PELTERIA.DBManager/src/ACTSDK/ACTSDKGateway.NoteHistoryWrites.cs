/*
 * Reads one contact's notes and histories from the Act framework and turns them into
 * PELTERIANoteHistory records, each marked new or updated. It also writes incoming notes,
 * histories, opportunities and opportunity products back into the Act framework. On the read side,
 * GetNotesFilterByDisplayDate builds the criteria that GetNotesForContact uses. The resulting list
 * is trimmed and marked by CreateNotesListByDisplayDate, and histories go through the same marking
 * in CreateHistoryListByStartTime. On the write side, the public Insert, Update and Delete methods
 * branch on IsNote to a note helper or a history helper. Inserts create a bare record and then
 * call the matching set...Properties method, which fills fields, attaches contacts and calls
 * Update.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Users;
using Act.Framework.Notes;
using Act.Framework.Histories;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Shared.Collections;
using Act.Framework.Opportunities;
using Norreren.PELTERIA.Shared;
using Norreren.Logging;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.DomainModel;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
	public partial class ACTSDKGateway : DBGateway
	{
		/// <summary>
		/// Builds the criteria used to fetch notes. A visibility criterion from filter.Visibility
		/// is added when it yields a clause. A display-date window from LastSyncTime onward is
		/// added unless all data is being sent or the sync scope changed. When neither applies, for
		/// example a null clause with isSendAllData true, it returns null rather than an empty
		/// array. Exceptions are logged and rethrown.
		/// </summary>
		private IFilterCriteria[] GetNotesFilterByDisplayDate(DTOFilter filter, bool isSendAllData)
		{    
			ArrayList notesFilter = new ArrayList() ;
			SyncError syncErr = null;
			IFilterCriteria[] notesFilters = null;
			try
			{
				ACTFilterCriteria visibilityCriteria = new PrivateFilterCriteria(filter.Visibility);
				// Only a visibility criterion that produces a clause is added to the list.
				string test = visibilityCriteria.GetClause();
				if(test != null)
					notesFilter.Add(visibilityCriteria);

				NoteFieldDescriptor displayDateDescriptor = PELTERIAActFramework.Notes.GetFieldDescriptor("DISPLAYDATE") as NoteFieldDescriptor;

				//Create the dates filter
				DateTime endDate = new DateTime(2050, 6, 6);
				DateFilterCriteria datesFilter = new DateFilterCriteria(displayDateDescriptor, filter.LastSyncTime, endDate);
				// On a full send or a changed scope the date window is left out, so notes older
				// than the last sync are fetched as well.
				if (!isSendAllData && !filter.IsSyncingScopeChanged && datesFilter != null)
					notesFilter.Add(datesFilter);
				
				if(notesFilter.Count > 0)
				{
					// ToArray with a type argument produces a real IFilterCriteria[] instead of
					// object[], which the direct cast requires.
					notesFilters = (IFilterCriteria[])notesFilter.ToArray(typeof(IFilterCriteria));
				}
			}	
			catch (Exception ex)
			{
				log.Warn("Retrieving notes failed: " + ex.Message);
				syncErr = Norreren.PELTERIA.Shared.SyncErrorFactory.CreateSyncError();
				syncErr.SyncStatus = SyncingStatus.ERROR;
				syncErr.Severity = SyncErrorSeverity.ERROR;
				syncErr.Category = SyncErrorCategory.ERROR_ACT_NOTE;
				syncErr.ErrorMessage = ex.Message;
				syncErr.ClassName = "ACTSDKGateway";
				syncErr.MethodName = "GetNotesFilter";
				syncErr.DatabaseName = CurrentDatabaseName;
				syncErr.DBUserName = CurrentUserName;
				// The plain throw passes the original exception on with its stack trace intact.
				throw;										
			}
			return notesFilters;
		}

		/// <summary>
		/// Fetches one contact's notes in the given sort order; a null filter array from
		/// GetNotesFilterByDisplayDate is passed straight through. Any failure is logged and
		/// becomes a null return, which CreateNotesListByDisplayDate treats as having no notes.
		/// </summary>
		private NoteList GetNotesForContact(Contact contact, IFilterCriteria[] filters, NoteSortCriteria[] sortCriteria)
		{
			SyncError syncErr = null;
			try
			{
				return PELTERIAActFramework.Notes.GetNotes(sortCriteria, contact, filters);
			}
			catch(Exception ex)
			{
				log.Warn("Retrieving notes failed: " + ex.Message);
				syncErr = Norreren.PELTERIA.Shared.SyncErrorFactory.CreateSyncError();
				syncErr.SyncStatus = SyncingStatus.ERROR;
				syncErr.Severity = SyncErrorSeverity.ERROR;
				syncErr.Category = SyncErrorCategory.ERROR_ACT_NOTE;
				syncErr.ErrorMessage = ex.Message;
				syncErr.ClassName = "ACTSDKGateway";
				syncErr.MethodName = "GetNotesForContact";
				syncErr.DatabaseName = CurrentDatabaseName;
				syncErr.DBUserName = CurrentUserName;
				return null;
			}			
		}
		
		/// <summary>
		/// Converts up to filter.HistoryNumber histories, in list order, whose first linked contact
		/// matches pelteriaContactGUID. On a full send each one is marked "N". Otherwise the sync
		/// log says whether the ID was sent before, and SetUpdateType assigns the type from the
		/// sync times. A null list or a zero length returns null.
		/// </summary>
		private PELTERIANoteHistory[] CreateHistoryListByStartTime(HistoryList historyList, DTOFilter filter, 
			string pelteriaContactGUID, string currentUserGUID, string dbName, SyncLogger syncLogger, string pelteriaUserName, 
			bool isSendAllData)
		{ 
			PELTERIANoteHistory[] histories;
			SyncError syncErr = null;
			int histLen;
			int counter2 = 0;
			int counter1 = 0;
			
			if(historyList == null)
				return null;
			// Example: HistoryNumber 5 with 12 histories gives an array of 5 slots; HistoryNumber
			// 0 or an empty list gives 0 and a null return.
			histLen = Math.Min(filter.HistoryNumber, historyList.Count);
			if(histLen == 0)
				return null;
			
			histories = new PELTERIANoteHistory[histLen];
			bool isUpdated = false;
			try
			{
				// counter1 walks the source list and counter2 fills the result. Histories for
				// other contacts are skipped, so unfilled slots stay null. Example: histLen 3 with
				// only 2 matching histories in the whole list returns [h, h, null].
				while(counter1 < historyList.Count && counter2 < histLen)
				{
					Act.Framework.Histories.History history = historyList[counter1++];
					if (history.ContactList != null && history.ContactList.Count > 0)
					{
						Guid contGuid = history.ContactList[0].ID;
						// Guid.ToString() gives lowercase hyphenated text and Equals is
						// case-sensitive, so pelteriaContactGUID must be in that exact form to
						// match.
						if(contGuid.ToString().Equals(pelteriaContactGUID))
						{
							// The false argument loads the record as a history rather than a note.
							histories[counter2] = this.LoadPELTERIANoteHistory(history, false);
							if(isSendAllData == true)
							{
								histories[counter2++].UpdateType = "N";
							}
							else
							//Check whether this known contact's history is updated or is new one.
							{
								// A positive count from the sync log means this ID was sent
								// before, so the record is treated as an update rather than a new
								// item.
								if(syncLogger.IsNHistoryGUIDExist(histories[counter2].ID, pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0)
								{
									isUpdated = true;
								}
								else
								{
									isUpdated = false;
								}
								// The post-increment passes the current record first and only then
								// moves counter2 to the next slot.
								this.SetUpdateType(histories[counter2++], filter.LastSyncTime, filter.CurrentSyncTime, isUpdated);
							}							
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A failure stops the loop, but the partly filled array is still returned instead
				// of the exception propagating.
				log.Warn("Creating noteHistories failed: " + ex.Message);
				syncErr = Norreren.PELTERIA.Shared.SyncErrorFactory.CreateSyncError();
				syncErr.SyncStatus = SyncingStatus.ERROR;
				syncErr.Severity = SyncErrorSeverity.ERROR;
				syncErr.Category = SyncErrorCategory.ERROR_DTO;
				syncErr.ErrorMessage = ex.Message;
				syncErr.ClassName = "ACTSDKGateway";
				syncErr.MethodName = "CreateNoteHistoryList";
				syncErr.DatabaseName = CurrentDatabaseName;
				syncErr.DBUserName = CurrentUserName;
			}
			return histories;
		}
		
		/// <summary>
		/// Same procedure as CreateHistoryListByStartTime, applied to notes: the result is capped
		/// by filter.NotesNumber and each record is loaded as a note.
		/// </summary>
		private PELTERIANoteHistory[] CreateNotesListByDisplayDate(NoteList notesList, DTOFilter filter, 
			string pelteriaContactGUID, string currentUserGUID, string dbName, SyncLogger syncLogger, string pelteriaUserName, 
			bool isSendAllData)
		{ 
			PELTERIANoteHistory[] noteHistories;
			SyncError syncErr = null;
			int noteHistLen;
			int counter2 = 0;
			int counter1 = 0;
			
			if(notesList == null)
				return null;
			// Example: NotesNumber 10 with 4 notes gives 4 slots; if only 2 of those belong to the
			// contact, the last 2 slots stay null.
			noteHistLen = Math.Min(filter.NotesNumber, notesList.Count);
			if(noteHistLen == 0)
				return null;
			
			noteHistories = new PELTERIANoteHistory[noteHistLen];
			bool isUpdated = false;
			try
			{
				while(counter1 < notesList.Count && counter2 < noteHistLen)
				{
					Note note = notesList[counter1++];
					if (note.ContactList != null && note.ContactList.Count > 0)
					{
						Guid contGuid = note.ContactList[0].ID;
						if(contGuid.ToString().Equals(pelteriaContactGUID))
						{
							// The true argument loads the record as a note.
							noteHistories[counter2] = this.LoadPELTERIANoteHistory(note, true);
							if(isSendAllData == true)
							{
								noteHistories[counter2++].UpdateType = "N";
							}
							else
							//Check whether this known contact's history is updated or is new one.
							{
								if(syncLogger.IsNHistoryGUIDExist(noteHistories[counter2].ID, pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0)
								{
									isUpdated = true;
								}
								else
								{
									isUpdated = false;
								}
								this.SetUpdateType(noteHistories[counter2++], filter.LastSyncTime, filter.CurrentSyncTime, isUpdated);
							}							
						}
					}
				}
			}
			catch (Exception ex)
			{
				// As with histories, the records converted before the failure are still returned.
				log.Warn("Creating notes failed: " + ex.Message);
				syncErr = Norreren.PELTERIA.Shared.SyncErrorFactory.CreateSyncError();
				syncErr.SyncStatus = SyncingStatus.ERROR;
				syncErr.Severity = SyncErrorSeverity.ERROR;
				syncErr.Category = SyncErrorCategory.ERROR_DTO;
				syncErr.ErrorMessage = ex.Message;
				syncErr.ClassName = "ACTSDKGateway";
				syncErr.MethodName = "CreateNotesList";
				syncErr.DatabaseName = CurrentDatabaseName;
				syncErr.DBUserName = CurrentUserName;
			}
			return noteHistories;
		}
		public override void InsertNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			// The record is handed to the helpers without ref; they modify its ID and UpdateType
			// in place.
			if (pelteriaNoteHistory.IsNote)
				InsertNote(pelteriaNoteHistory, pelteriaContact);
			else
				InsertHistory(pelteriaNoteHistory, pelteriaContact);
		}
		/// <summary>
		/// Creates a note on the Act contact whose ID matches pelteriaContact.ID, then lets
		/// setNoteProperties fill it and save it. If no contact is found, nothing is created.
		/// </summary>
		private void InsertNote(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			Contact contObj = null;
			Note newNote = null;
			NoteType noteType;
			string reg = "";
			
			contObj = GetActContact(pelteriaContact.ID);
			if(contObj == null)
				return;

			noteType = new NoteType(Act.Framework.Notes.SystemNoteType.Note);
			reg = pelteriaNoteHistory.getString("Regarding");
			if(reg == null)
				reg = "";
			// A missing DisplayDate falls back to the current time, formatted and then parsed
			// again with the current culture.
			string nDate = pelteriaNoteHistory.getString("DisplayDate");
			if(nDate == null)
				nDate = DateTime.Now.ToString();
			// Regarding becomes the note text; calling ToString on a string returns that same
			// string.
			newNote = PELTERIAActFramework.Notes.CreateNote(noteType, 
				reg.ToString(), 
				DateTime.Parse(nDate), 
				false,
				contObj);
			this.setNoteProperties(newNote, pelteriaNoteHistory);
		}
		/// <summary>
		/// Creates a history on the matching Act contact and then lets setHistoryProperties fill it
		/// and save it. The type is looked up by name first, then through the mapped type ID and
		/// its localized resource name. If both lookups fail, a warning is logged and histType is
		/// still passed as null.
		/// </summary>
		private void InsertHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			Contact contObj = null;
			History newHistory = null;
			Act.Framework.Histories.HistoryType histType = null;
			string reg = "";
			string desc = "";

			contObj = GetActContact(pelteriaContact.ID);
			if(contObj == null)
				return;
            
			string hType = pelteriaNoteHistory.getString("Type");
			histType = PELTERIAActFramework.Histories.GetHistoryType(hType);
            if (histType == null)
            {
				// -1 means the type name has no mapping to an Act history type.
				int scannedTypeID = PELTERIANoteHistoryType.GetMappedActHistoryTypeID(hType);
				if(scannedTypeID != -1)
				{
					CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
					// The mapped name comes from resources for the current UI culture, so the
					// second lookup uses the localized type name.
					String mappedType = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getString(hType,currentUICulture);
					histType = PELTERIAActFramework.Histories.GetHistoryType(mappedType);
				}
				if(histType == null)
					log.Warn("HistoryType can not be found or unsupported history type");
            }

			reg = pelteriaNoteHistory.getString("Regarding");
			if(reg == null)
				reg = "";
			desc = pelteriaNoteHistory.getString("Details");
			if(desc == null)
				desc = "";
			string start = pelteriaNoteHistory.getString("StartTime");
			if(start == null)
				start = DateTime.Now.ToString();
			// Start and end are both set to the start time here; setHistoryProperties later sets
			// EndTime from DurationMins.
			newHistory = PELTERIAActFramework.Histories.CreateHistory(
				contObj,
				Guid.Empty,
				histType,
				false,
				DateTime.Parse(start),
				DateTime.Parse(start),
				reg, desc
				);
			this.setHistoryProperties(newHistory, pelteriaNoteHistory);
		}
		
		/// <summary>
		/// Copies Regarding, DisplayDate and the contact list into actNote and saves it with
		/// Update. On any error it logs, fills a SyncError and returns before the record receives
		/// the database ID.
		/// </summary>
		private void setNoteProperties(Note actNote, PELTERIANoteHistory pelteriaNoteHistory)
		{
			string reg = "";
			DateTime start;
			SyncError syncErr = null;

			try{			
				reg = pelteriaNoteHistory.getString("Regarding");
				if(reg != null)
				{
					// Text ending in either truncation marker is not written back, so a shortened
					// copy does not replace the full text already stored.
					string msgTruncate = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("msg.data.truncated");
					string msgTruncateRO = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("msg.data.truncated.ro");
					if (!reg.EndsWith(msgTruncateRO) && !reg.EndsWith(msgTruncate))
						actNote.NoteText = reg;
				}

				string strStart = pelteriaNoteHistory.getString("DisplayDate");
				if(strStart != null)
				{
					start = DateTime.Parse(strStart);
					actNote.DisplayDate = start;
				}
				// The contacts are set before Update so that they are saved in the same call.
				SetNoteContactList(actNote, pelteriaNoteHistory);

				actNote.Update();
			}
			catch(Exception ex)
			{
				log.Warn("Setting note properties failed: " + ex.Message);
				syncErr = Norreren.PELTERIA.Shared.SyncErrorFactory.CreateSyncError();
				syncErr.SyncStatus = SyncingStatus.ERROR;
				syncErr.Severity = SyncErrorSeverity.ERROR;
				syncErr.Category = SyncErrorCategory.ERROR_ACT_OPPORTUNITY;
				syncErr.ErrorMessage = ex.Message;
				syncErr.ClassName = "ACTSDKGateway";
				syncErr.MethodName = "setNoteProperties";
				syncErr.DatabaseName = CurrentDatabaseName;
				syncErr.DBUserName = CurrentUserName;
				return;
			}
			// This runs only if the update above succeeded. The record is marked as updated and given
			// the database ID so the handheld can match it up.
			if(pelteriaNoteHistory.BBID != -1)
			{
				pelteriaNoteHistory.UpdateType = "U";
				pelteriaNoteHistory.ID = actNote.ID.ToString();
			}
		}
		
		/// <summary>
		/// Replaces the note's contacts with those whose IDs in the "ContactList" property are
		/// 36-character strings. IDs of any other length are removed from that property list itself
		/// and skipped with a warning. A missing or empty list leaves the contacts untouched.
		/// </summary>
		private void SetNoteContactList(Note actNote, PELTERIANoteHistory pelteriaNoteHistory)
		{
			object o = null;
			ArrayList idList = new ArrayList();
			ArrayList guidList = new ArrayList();
			ArrayList deletedConIdList = new ArrayList();
			ContactList contactList;
			string item = "";
			
			o = pelteriaNoteHistory.Properties["ContactList"];
			if( o == null)
				return;
			idList = (ArrayList)o;
			if(idList.Count == 0)
				return;
			for(int counter = 0; counter < idList.Count; counter ++)
			{
				item = idList[counter].ToString();

				// 36 is the length of a hyphenated GUID string; any other length is treated as a
				// contact not yet in the database.
				if(item.Length != 36)
				{
					// Removing an item shifts the later items down, so counter is stepped back to
					// read whatever now sits at this index. Example: ["x", G1] removes "x",
					// counter goes to -1 and then 0, and G1 is read next.
					idList.Remove(item);
					deletedConIdList.Add(item);
					counter--;
					log.Warn("Note is scheduled with a new contact created on handheld which is still not in Act! database.");
				}
				else
				{
					Guid guidObj = new Guid(item);
					guidList.Add(guidObj);
				}
			}
			Guid[] guids = (Guid[])guidList.ToArray(typeof(Guid));
			// The note's contact list is replaced by whatever this lookup returns, even when every
			// ID was dropped and the array is empty.
			contactList = PELTERIAActFramework.Contacts.GetContactsByID(null, guids);
			actNote.ContactList = contactList;
		}

		/// <summary>
		/// Copies Regarding, Details, StartTime, EndTime and the type into the history, sets its
		/// contacts and saves it with Update. On an error it returns before the record receives the
		/// database ID.
		/// </summary>
		private void setHistoryProperties(Act.Framework.Histories.History actHistory, PELTERIANoteHistory pelteriaNoteHistory)
		{
			string reg = "";

			int duration = -1;
			string strDesc = "";
			string strStart = "";
			DateTime start, end;
			string strType = "";
			int mappedHistId = -1;
			Act.Framework.Histories.HistoryType[] histTypeList = null;
			SyncError syncErr = null;
			try{			
				reg = pelteriaNoteHistory.getString("Regarding");
				if(reg != null)
					actHistory.Regarding =  reg;
				strDesc = pelteriaNoteHistory.getString("Details");
				if(strDesc != null)
				{
					string msgTruncate = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("msg.data.truncated");
					string msgTruncateRO = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("msg.data.truncated.ro");
					if (!strDesc.EndsWith(msgTruncateRO) && !strDesc.EndsWith(msgTruncate))
						actHistory.Details = strDesc;
				}
				strStart = pelteriaNoteHistory.getString("StartTime");	
				if(strStart != null)
				{
					start = DateTime.Parse(strStart);
					actHistory.StartTime = start;
					// DurationMins is read only when a start time exists. Example: a 10:00 start
					// with 45 minutes gives an EndTime of 10:45; -1 leaves EndTime unchanged.
					duration = pelteriaNoteHistory.getInt("DurationMins");
					if(duration != -1)
					{
						end = start.AddMinutes(duration);
						actHistory.EndTime = end;
					}
				}
				strType = pelteriaNoteHistory.getString("Type");
				// The type is resolved by name first; if that fails, the mapped numeric ID is
				// matched against the full list of history types.
				actHistory.HistoryType = PELTERIAActFramework.Histories.GetHistoryType(strType);
				if(actHistory.HistoryType == null)
				{
					mappedHistId = PELTERIANoteHistoryType.GetMappedActHistoryTypeID(strType);
					if(mappedHistId != -1)
					{
						if(histTypeList == null)
							histTypeList = PELTERIAActFramework.Histories.GetHistoryTypes();
						for(int counter = 0; counter < histTypeList.Length; counter ++)
						{
							if(histTypeList[counter].HistoryTypeId == mappedHistId)
							{
								actHistory.HistoryType = histTypeList[counter];
								break;
							}
						}
					}

				}
				this.SetHistoryContactList(actHistory, pelteriaNoteHistory);
				actHistory.Update();
			}
			catch(Exception ex)
			{
				log.Warn("Setting note properties failed: " + ex.Message);
				syncErr = Norreren.PELTERIA.Shared.SyncErrorFactory.CreateSyncError();
				syncErr.SyncStatus = SyncingStatus.ERROR;
				syncErr.Severity = SyncErrorSeverity.ERROR;
				syncErr.Category = SyncErrorCategory.ERROR_ACT_OPPORTUNITY;
				syncErr.ErrorMessage = ex.Message;
				syncErr.ClassName = "ACTSDKGateway";
				syncErr.MethodName = "setHistoryProperties";
				syncErr.DatabaseName = CurrentDatabaseName;
				syncErr.DBUserName = CurrentUserName;
				return;
			}
			// This runs only after a successful Update, in the same way as in setNoteProperties.
			if(pelteriaNoteHistory.BBID != -1)
			{
				pelteriaNoteHistory.UpdateType = "U";
				pelteriaNoteHistory.ID = actHistory.ID.ToString();
			}
		}
		
		/// <summary>
		/// Does for histories what SetNoteContactList does for notes, including removing IDs that
		/// are not 36 characters from the property list.
		/// </summary>
		private void SetHistoryContactList(Act.Framework.Histories.History actHistory, PELTERIANoteHistory pelteriaNoteHistory)
		{
			object o = null;
			ArrayList idList = new ArrayList();
			ArrayList guidList = new ArrayList();
			ArrayList deletedConIdList = new ArrayList();
			ContactList contactList;
			string item = "";
			
			o = pelteriaNoteHistory.Properties["ContactList"];
			if( o == null)
				return;
			idList = (ArrayList)o;
			if(idList.Count == 0)
				return;
			for(int counter = 0; counter < idList.Count; counter ++)
			{
				item = idList[counter].ToString();

				if(item.Length != 36)
				{
					idList.Remove(item);
					deletedConIdList.Add(item);
					counter--;
					log.Warn("History is scheduled with a new contact created on handheld which is still not in Act! database.");
				}
				else
				{
					Guid guidObj = new Guid(item);
					guidList.Add(guidObj);
				}
			}
			Guid[] guids = (Guid[])guidList.ToArray(typeof(Guid));
			contactList = PELTERIAActFramework.Contacts.GetContactsByID(null, guids);
			actHistory.ContactList = contactList;
		}

		public override void UpdateNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			// Sends the record to the note or history update path according to IsNote.
			if (pelteriaNoteHistory.IsNote)
				UpdateNote(pelteriaNoteHistory, pelteriaContact);
			else
				UpdateHistory(pelteriaNoteHistory, pelteriaContact);
		}
		/// <summary>
		/// Looks up the note by ID for this contact. No note and no ID means the record is new and
		/// it is inserted. An ID with no matching note means the note was removed, so only a
		/// warning is logged.
		/// </summary>
		private void UpdateNote(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			Note actNote = (Note)GetActHistoryOrNoteForContact(pelteriaNoteHistory.ID, pelteriaContact, true);
			if(actNote == null)
			{
				if(pelteriaNoteHistory.ID == null || pelteriaNoteHistory.ID.Equals(""))
					this.InsertNote(pelteriaNoteHistory, pelteriaContact);
				else
					log.Warn("Note has been deleted from database.");
				return;
			}
			// The incoming edit wins when its ETime is equal to or later than the note's EditDate.
			// Example: ETime 10:05 against EditDate 10:00 applies the changes; 09:55 leaves the
			// note as it is.
			if(pelteriaNoteHistory.ETime.CompareTo(actNote.EditDate) >= 0)
				this.setNoteProperties(actNote, pelteriaNoteHistory);

		}
		/// <summary>
		/// Follows the same find, insert-or-warn and edit-time rules as UpdateNote, but for a
		/// history item.
		/// </summary>
		private void UpdateHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			Act.Framework.Histories.History history = (Act.Framework.Histories.History)GetActHistoryOrNoteForContact(pelteriaNoteHistory.ID, pelteriaContact, false);
			if(history == null)
			{
				if(pelteriaNoteHistory.ID == null || pelteriaNoteHistory.ID.Equals(""))
					this.InsertHistory(pelteriaNoteHistory, pelteriaContact);
				else
					log.Warn("History item has been deleted from database.");
				return;
			}
			
			if(pelteriaNoteHistory.ETime.CompareTo(history.EditDate) >= 0)
				this.setHistoryProperties(history, pelteriaNoteHistory);

		}

		/// <summary>
		/// Uses the same insert-or-warn logic for opportunities. An existing opportunity is always
		/// overwritten, because no edit-time comparison is made here.
		/// </summary>
		public override void UpdateOpportunity(ref PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact, SortedList mappedOppFieldsList)
		{		
			Opportunity actOpportunity = null;
			
			actOpportunity = GetActOpportunityForContact(pelteriaOpportunity.ID, pelteriaContact.ID);
			if(actOpportunity == null)
			{
				if(pelteriaOpportunity.ID == null || pelteriaOpportunity.ID.Equals(""))
					this.InsertOpportunity(ref pelteriaOpportunity, pelteriaContact, mappedOppFieldsList);
				else
					log.Warn("Opportunity has been deleted from database.");
				return;
			}
			setOpportunityProperties(actOpportunity, pelteriaOpportunity, mappedOppFieldsList);
		}

		public override void DeleteNoteHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			// Sends the record to the note or history delete path according to IsNote.
			if (pelteriaNoteHistory.IsNote)
				DeleteNote(pelteriaNoteHistory, pelteriaContact);
			else
				DeleteHistory(pelteriaNoteHistory, pelteriaContact);
		}
		/// <summary>
		/// A note that cannot be found for this contact is simply skipped.
		/// </summary>
		private void DeleteNote(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			Note actNote = (Note)GetActHistoryOrNoteForContact(pelteriaNoteHistory.ID, pelteriaContact, true);
			if(actNote != null)
				PELTERIAActFramework.Notes.DeleteNote(actNote);
		}
		private void DeleteHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
		{
			Act.Framework.Histories.History history = (Act.Framework.Histories.History)GetActHistoryOrNoteForContact(pelteriaNoteHistory.ID, pelteriaContact, false);
			if(history != null)
				PELTERIAActFramework.Histories.DeleteHistory(history);
		}
		/// <summary>
		/// An opportunity that cannot be found for the contact is skipped.
		/// </summary>
		public override void DeleteOpportunity(PELTERIAOpportunity pelteriaOpp, PELTERIAContact pelteriaContact)
		{		
			Opportunity opp = GetActOpportunityForContact(pelteriaOpp.ID, pelteriaContact.ID);
			if(opp != null)
				PELTERIAActFramework.Opportunities.DeleteMutableEntity(opp);
		}

		public override void DeleteOpportunityProduct(PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpp, PELTERIAContact pelteriaContact)
		{
			CustomSubEntityManager<OpportunityProduct> oppProductManager = this.m_actFramework.Products.OpportunityProductManager;
			// new Guid throws FormatException when the product ID is not valid GUID text. Only the
			// first product returned by the lookup is deleted.
			CustomEntityList<OpportunityProduct> actOppProducts = this.m_actFramework.Products.GetOpportunityProduct(new Guid(pelteriaOppProduct.ID));
			if(actOppProducts != null && actOppProducts.Count != 0)
			{
				oppProductManager.DeleteCustomEntity(actOppProducts[0]);
			}
		}
	}
}
