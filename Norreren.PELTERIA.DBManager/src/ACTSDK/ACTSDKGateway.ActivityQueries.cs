/*
 * Translates sync settings into Act! SDK activity queries and reads activities, opportunities and
 * contact lists for a sync run, with helpers that check recurrence day masks.
 * GetActActivitiesFilter and GetRecurringActActivitiesFilter build the regular and recurring
 * criteria that GetActivitiesForContact runs for one contact. That method merges both result sets
 * by activity id, keeps those where the contact is listed first, and narrows them by the user
 * lists in DTOFilter before CreateActivities converts them. Instance state shared with the rest of
 * the partial class (the framework handle, group-update flags, current user and database) decides
 * which time window the filters use. Several query methods log failures and return null instead of
 * throwing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Groups;
using Act.Framework.Contacts;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.Entities;
using Act.Shared.Collections;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.Logging;
using Norreren.PELTERIA.DBSyncLog;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
	public partial class ACTSDKGateway : DBGateway
	{
		/// <summary>
		/// Helper function, creates recur modifier
		/// </summary>
		/// <param name="iWOM"></param>
		/// <returns></returns>
		private Act.Framework.Activities.ActivityRecurModifier getModifier(int iWOM) 
		{
			int iModifier = 0;
			if (iWOM != 0)
			{
				// Rounded base-2 logarithm plus one: a value of 1 gives 1 (First), 2 gives 2
				// (Second), 4 gives 3 (Third), 8 gives 4 (Fourth) and 16 gives 5 (Last).
				iModifier = ((int)(Math.Floor(Math.Log(iWOM, 2) + 0.5) + 1)) ;
			}
			ActivityRecurModifier modifier = ActivityRecurModifier.Everyweek ;
			// Results above 5, such as 6 from a value of 32, match no case and keep the Everyweek
			// default set above.
			switch (iModifier)
			{
				case 0:
					modifier = ActivityRecurModifier.Everyweek ;
					break;
				case 1:
					modifier = ActivityRecurModifier.First ;
					break;
				case 2:
					modifier = ActivityRecurModifier.Second ;
					break;
				case 3:
					modifier = ActivityRecurModifier.Third ;
					break;
				case 4:
					modifier = ActivityRecurModifier.Fourth ;
					break;
				case 5:
					modifier = ActivityRecurModifier.Last ;
					break;
			}
			return modifier;
		}

		/// <summary>
		/// Monthly and yearly patterns may carry a day-group mask instead of one day; returns true
		/// only for exactly WeekDays, exactly Weekend, or exactly the union of those two with the
		/// five named weekdays, and false for any other mask or recurrence type.
		/// </summary>
		private bool isCustomRecurringModel(int dayOfWeek, string recurring)
		{
			if (recurring == "Monthly" || recurring == "Yearly")
			{
				if (dayOfWeek == (int)(ActivityRecurDayOfWeek.WeekDays) || dayOfWeek == (int)(ActivityRecurDayOfWeek.Weekend) || dayOfWeek == (int)(ActivityRecurDayOfWeek.WeekDays | ActivityRecurDayOfWeek.Weekend | ActivityRecurDayOfWeek.Tuesday | ActivityRecurDayOfWeek.Thursday | ActivityRecurDayOfWeek.Monday | ActivityRecurDayOfWeek.Wednesday | ActivityRecurDayOfWeek.Friday))
				{
					return true;
				}
			}
			return false;
		}

		private bool isValidDayOfWeek(int day, string recurring)
		{
			// c is the combined WeekDays and Weekend mask and serves as the upper bound of the
			// accepted range.
			int c = (int)(ActivityRecurDayOfWeek.WeekDays | ActivityRecurDayOfWeek.Weekend);
			int r = 0;
			// Daily and weekly patterns accept any mask from 1 to c, so several days may be
			// combined.
			if (recurring == "Daily" || recurring == "Weekly")
			{
				if (day < 1 || day > c)
				{
					return false;
				}
			}
			if (recurring == "Monthly" || recurring == "Yearly")
			{
				if (day < 1 || day > c)
				{
					return false;
				}
				// Group masks recognised by isCustomRecurringModel pass before the single-day
				// test.
				if (isCustomRecurringModel(day, recurring))
				{
					return true;
				}
				// Otherwise a monthly or yearly value must be exactly one bit: 4 gives r = 2 and
				// 2^2 equals 4, while 6 rounds to r = 3 and 8 differs from 6, so 6 is rejected.
				r = ((int)(Math.Floor(Math.Log(day, 2) + 0.5)));
				if ((int)Math.Pow(2, r) != day)
				{
					return false;
				}
			}
			// Recurrence strings other than the four named ones are not checked and pass.
			return true;
		}

		private bool isValidDayOfMonth(int day)
		{
			int dayTemp = 0;
			// Treats the day of month as a one-bit mask where day n is bit n-1; dayTemp recovers n
			// from the rounded logarithm, so 1 gives day 1 and 2^30 gives day 31, while 3 rounds
			// to dayTemp 3 and fails because 4 differs from 3.
			dayTemp = ((int)(Math.Floor(Math.Log(day, 2) + 0.5)) + 1);

			if ((int)Math.Pow(2, dayTemp - 1) != day) return false;
			if (dayTemp < 1 || dayTemp > 31) return false;

			return true;
		}

		#region Convert Functions
		/// <summary>
		/// Replaces the activity's contacts with the Act! contacts named by the ContactList
		/// property, an ArrayList of id strings; when that property is absent or empty the existing
		/// contacts stay as they are.
		/// </summary>
		private void SetActivityContactList(Activity actActivity, PELTERIAActivity pelteriaActivity)
		{
			object tempContacts = null;
			ArrayList activityArray = new ArrayList();
			ActivityContactCollection actContacts = new ActivityContactCollection();
			Contact contact;
			string tempValue = "";

			tempContacts = pelteriaActivity.Properties["ContactList"];
			if (tempContacts == null)
			{
				return;
			}

			activityArray = (ArrayList)tempContacts;
			if (activityArray.Count == 0)
			{
				return;
			}
			for (int i=0;i <activityArray.Count;i++)
			{
				tempValue = activityArray[i].ToString();
				// Only 36-character values, the length of a hyphenated Guid string, are looked up;
				// any other id is taken as a contact not yet in the Act! database and is only
				// logged.
				if (tempValue.Length == 36)
				{
					contact = GetActContact((string)activityArray[i]);
					// Ids of the right length that resolve to no contact are dropped without a log
					// entry.
					if (contact is Contact)
					{
						actContacts.Add(contact);
					}
				}
				else
				{
					log.Warn("Activity is scheduled with a new contact created on handheld which is still not in Act! database.");
				}
			}
			actActivity.ActivityContacts = actContacts;
		}

		/// <summary>
		/// Same as the Activity overload but for an ActivityTemplate, except that every entry is
		/// looked up without a length check and each one that resolves to no contact is logged.
		/// </summary>
		private void SetActivityContactList(ActivityTemplate actActivity, PELTERIAActivity pelteriaActivity)
		{
			object tempContacts = null;
			ArrayList activityArray = new ArrayList();
			ActivityContactCollection actContacts = new ActivityContactCollection();

			tempContacts = pelteriaActivity.Properties["ContactList"];
			if (tempContacts == null)
			{
				return;
			}

			activityArray = (ArrayList)tempContacts;
			if (activityArray.Count == 0)
			{
				return;
			}
			for(int i=0;i <activityArray.Count;i++)
			{
				Contact contact = GetActContact((string)activityArray[i]);
				if (contact is Contact)
				{
					actContacts.Add(contact);
				}
				else
				{
					log.Warn("Activity is scheduled with a new contact created on handheld which is still not in Act! database.");
				}
			}
			actActivity.ActivityContacts = actContacts;
		}

		/// <summary>
		/// Finds one activity by id through an In filter on ACTIVITYID over the SDK's full
		/// small-date range and returns the first match in occurrence order, or null; new Guid
		/// throws if the string is not a valid Guid.
		/// </summary>
		private Activity GetActActivity(string activityGuid)
		{
			ActivityList actActivities;
			ArrayList filterArray = new ArrayList();

			// Create the filter for selecting only the activity 
			// by its guid.
			ActivityFieldDescriptor[] actActivityIdFieldDescriptorArray = 
				{
					this.PELTERIAActFramework.Activities.GetFieldDescriptor("ACTIVITYID") as ActivityFieldDescriptor
				};

			Guid[] activityGuidArray = {new Guid(activityGuid)};
			ActivityInFilterCriteria inCriteria =
				new ActivityInFilterCriteria(actActivityIdFieldDescriptorArray[0], activityGuidArray);

			if (inCriteria != null)
				filterArray.Add(inCriteria);
            ActivityFieldDescriptor fd = PELTERIAActFramework.Activities.GetFieldDescriptor("OCCURTIME") as ActivityFieldDescriptor;
            ActivitySortCriteria sortCriteria = new ActivitySortCriteria(fd, ListSortDirection.Ascending);
            IActivityFilterCriteria[] actActivityFilters = (IActivityFilterCriteria[])filterArray.ToArray(typeof(IActivityFilterCriteria));
            actActivities = PELTERIAActFramework.Activities.GetActivityList(sortCriteria, actActivityFilters, PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME, PELTERIAActFramework.Activities.MAX_SMALL_DATE_TIME);

			if (actActivities is ActivityList)
			{
				if (actActivities.Count != 0)
				{
					return actActivities[0];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the contact's uncleared activity with the given id, or null when the contact or
		/// activity is unknown or the activity is cleared; the match compares Guid.ToString()
		/// output, which is lowercase and hyphenated, so activityGuid must be in that form.
		/// </summary>
		private Activity GetActActivityForContact(string activityGuid, string contactGuid)
		{
			Contact contact = GetActContact(contactGuid);
			if (contact == null) {
				return null;
			}

			ActivityList actActivities = PELTERIAActFramework.Activities.GetActivitiesForContact(
				contact, FirstInstanceRestriction.FirstInstanceOnly);
			for (int i = 0; i < actActivities.Count; i++)
			{
				Guid closedActivityId = actActivities[i].ActivityId;
				if (closedActivityId.ToString() == activityGuid && actActivities[i].IsCleared == false)
				{
					return actActivities[i];
				}
			}
			return null;
		}

		/// <summary>
		/// The contact only has to exist; the opportunity is then looked up by id alone and the
		/// first result returned, or null when none matches.
		/// </summary>
		private Opportunity GetActOpportunityForContact(string oppGuid, string contactGuid)
		{
			Contact contact = GetActContact(contactGuid);
			if (contact == null) {
				return null;
			}

			OpportunityList actOpportunities = PELTERIAActFramework.Opportunities.GetOpportunitiesByID(null, new Guid(oppGuid));
			if (actOpportunities != null) {
				if (actOpportunities.Count > 0) {
					return actOpportunities[0];
				}
			}

			return null;
		}

                /// <summary>
                /// Converts each id string to a Guid in the same order and fetches the matching
                /// activity instances in one call; a malformed string throws FormatException before
                /// the query runs.
                /// </summary>
                private ActivityList GetActActivities(ArrayList activityGuids)
		{
			log.Debug("GetActACtivities");
			Guid[] activity_guids = null;
			activity_guids = new Guid[activityGuids.Count];

			for (int i = 0; i < activityGuids.Count; i++) 
			{
				activity_guids[i] = new Guid((string)activityGuids[i]);
			}

			ActivityList actActivities = PELTERIAActFramework.Activities.GetActivityInstancesByActivityId(activity_guids);
			log.Debug("/GetActACtivities");
			return actActivities;
		}

		/// <summary>
		/// Collects one contact's activities for a sync run: regular ones with the given criteria,
		/// recurring ones with the clause inside a clamped time window, merged without duplicates,
		/// narrowed by user and converted by CreateActivities. Returns an empty array when activity
		/// sync is off but null after any exception, so callers see two different empty outcomes.
		/// </summary>
		private PELTERIAActivity[] GetActivitiesForContact(
			Contact contact, ActivitySortCriteria sortCriteria, IActivityFilterCriteria[] filterRegularActivity, ActivityFilterClause[] filterRecurrentActivity,
			DTOFilter filter, SyncLogger syncLogger, string currentUserGUID, string dbName, string pelteriaContactID,
			bool syncClearedActivities, AccountTypeName accTypeName, string pelteriaUserName, bool isSendAllData)
		{
			log.Debug("GetActivities for Contact: "+contact.FullName);
			int k = 0;
			Activity actActivity = null;
			ActivityList actRegularActivities = null;
			ActivityList actRecurrentActivities = null;
			ArrayList activityArray = new ArrayList();
			Hashtable activitiesHash = new Hashtable();
			PELTERIAActivity[] pelteriaActivityList = null;
			SyncError syncActivityError = null;

			try
			{
				if (!filter.SyncActivities)
				{
					return new PELTERIAActivity[0];
				}

				// Regular activities are queried without a time window; their time limits come
				// only from filterRegularActivity.
				actRegularActivities = this.PELTERIAActFramework.Activities.GetActivitiesForContact (
					sortCriteria, filterRegularActivity, contact, FirstInstanceRestriction.FirstInstanceOnly);
				DateTime tempTimeStart = new DateTime();
				// The recurring query uses the filter's start and end only when they are set and
				// inside the SDK's small-date range; an unset or earlier start becomes
				// MIN_SMALL_DATE_TIME and an unset or later end becomes MAX_SMALL_DATE_TIME.
				if ((filter.ActivityStartTime != DateTime.MinValue) && (filter.ActivityStartTime >= PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME))
				{
					tempTimeStart = filter.ActivityStartTime;
				}
				else
				{
					tempTimeStart = PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME;
				}
				DateTime tempTimeEnd = new DateTime();
				if ((filter.ActivityEndTime != DateTime.MaxValue) && (filter.ActivityEndTime <= PELTERIAActFramework.Activities.MAX_SMALL_DATE_TIME))
				{
					tempTimeEnd = filter.ActivityEndTime;
				}
				else
				{
					tempTimeEnd = PELTERIAActFramework.Activities.MAX_SMALL_DATE_TIME;
				}

				actRecurrentActivities = this.PELTERIAActFramework.Activities.GetActivitiesForContact (
					sortCriteria, filterRecurrentActivity, contact, tempTimeStart, tempTimeEnd, FirstInstanceRestriction.FirstInstanceOnly);

				// Create unique activities hashTable to disable having duplicated activities in the result (the one that has multiple contacts...)
				if (actRegularActivities != null)
				{
					// Sorting by occurrence time descending and then walking from the last index
					// visits the earliest instance first, so if an id repeats, the earliest
					// instance is the one kept.
					ActivityFieldDescriptor activityIdFieldDescriptor = new ActivityFieldDescriptor(ActivityField.OccurTime);
					actRegularActivities.ApplySort(activityIdFieldDescriptor, ListSortDirection.Descending);
					for (int i = actRegularActivities.Count - 1; i > -1; i -- )
					{
						actActivity = actRegularActivities[i];
						if (actActivity.ActivityContacts != null && actActivity.ActivityContacts.Count > 0)
						{
							// An activity is taken only when this contact is its first listed
							// contact, so an activity shared by several contacts is returned once,
							// for that first contact, rather than once per contact.
							if (actActivity.ActivityContacts[0].Key.Equals(contact.ID))
							{
								// Deleted activities are always skipped; cleared ones are kept
								// only when syncClearedActivities is true.
								if (syncClearedActivities)
								{
									if (!activitiesHash.ContainsKey(actActivity.ActivityId))
									{
										if (!actActivity.IsDeleted)
										{
											activitiesHash.Add(actActivity.ActivityId, actActivity); 
										}
									}
								}
								else 
								{
									if (!activitiesHash.ContainsKey(actActivity.ActivityId))
									{
										if (!actActivity.IsDeleted && !actActivity.IsCleared)
										{
											activitiesHash.Add(actActivity.ActivityId, actActivity); 
										}
									}
								}
							}
						}
					}
				}
				// Recurring results are merged after the regular ones, so an id already taken from
				// the regular list keeps that entry.
				if (actRecurrentActivities != null)
				{
					ActivityFieldDescriptor activityIdFieldDescriptor = new ActivityFieldDescriptor(ActivityField.OccurTime);
					actRecurrentActivities.ApplySort(activityIdFieldDescriptor, ListSortDirection.Descending);
					for (int i = actRecurrentActivities.Count - 1; i > -1; i -- )
					{
						actActivity = actRecurrentActivities[i];
						if (actActivity.ActivityContacts != null && actActivity.ActivityContacts.Count > 0)
						{
							if (actActivity.ActivityContacts[0].Key.Equals(contact.ID))
							{
								if (syncClearedActivities)
								{
									if (!activitiesHash.ContainsKey(actActivity.ActivityId))
									{
										if (!actActivity.IsDeleted)
										{
											activitiesHash.Add(actActivity.ActivityId, actActivity); 
										}
									}
								}
								else 
								{
									if (!activitiesHash.ContainsKey(actActivity.ActivityId))
									{
										if (!actActivity.IsDeleted && !actActivity.IsCleared)
										{
											activitiesHash.Add(actActivity.ActivityId, actActivity); 
										}
									}
								}
							}
						}
					}
				}
                
                // Hashtable enumeration order is not defined, so the sorted order above does not
                // carry into activityArray.
                foreach (Guid key in activitiesHash.Keys)
                {
                    activityArray.Add((Activity)activitiesHash[key]);
                    k++;
                }
				
				// FilterUserActivities may swap activityArray through ref; FilterActivitiesByUsers
				// then keeps only activities tied to a user in filter.UserInfoList and returns
				// null rather than an empty list when nothing was collected.
				FilterUserActivities(contact.ID.ToString(), ref activityArray, filter);
				// Assign users are the whole users in sync setting relavent to this pelteria user db
				// the community users are not filtered here
				// so when there is new activity assignment or scope change, everything for users are updated
				// then the activities that are assigned to the users but not targeted by current scope will not be sent to its pelteria db.
				activityArray = this.FilterActivitiesByUsers(filter, activityArray);
				pelteriaActivityList = CreateActivities(activityArray, filter.LastSyncTime,
					filter.CurrentSyncTime, syncLogger, currentUserGUID, dbName, pelteriaContactID,
					accTypeName, pelteriaUserName, isSendAllData);
			} 
			catch (Exception ex)
			{
				// Any failure in querying, filtering or conversion ends here with a warning and a
				// null result for this contact.
				log.Warn("Retrieving activities failed: " + ex.Message);

				syncActivityError					= SyncErrorFactory.CreateSyncError();
				syncActivityError.SyncStatus	= SyncingStatus.Error;
				syncActivityError.Severity		= SyncErrorSeverity.Warning;
				syncActivityError.Category		= SyncErrorCategory.ActSDKError;
				syncActivityError.ErrorMessage	= ex.Message;
				syncActivityError.ClassName		= "ACTSDKGateway";
				syncActivityError.MethodName	= "GetActivitiesForContact";

				syncActivityError.DatabaseName	= this.CurrentDatabaseName;
				syncActivityError.DBUserName		= this.CurrentUserName;
				return null;
			}
			log.Debug("/GetActivities for Contact:"+contact.FullName);
			return pelteriaActivityList;
		}

		/// <summary>
		/// Acts only when userID equals CurrentUserID and the list has entries; it then points the
		/// caller's variable at a new list holding the same non-null activities in the same order.
		/// </summary>
		private void FilterUserActivities(string userID, ref ArrayList activityArray, DTOFilter filter)
		{
			Activity single_activity = null;
			ArrayList userFilteredArray = new ArrayList();

			if (userID != CurrentUserID)
			{
				return;
			}

			if (activityArray == null || activityArray.Count == 0)
			{
				return;
			}

			for (int i = 0; i < activityArray.Count; i++)
			{
				single_activity = (Activity)activityArray[i];
				if (single_activity != null)
				{
					ActivityContactCollection ac = single_activity.ActivityContacts;
					userFilteredArray.Add(single_activity);
				}
			}
			activityArray = userFilteredArray;
		}
		
		/// <summary>
		/// Returns null for a null or empty input, otherwise a new list of the non-null activities
		/// that pass isActivityUserScheduled, in input order.
		/// </summary>
		private ArrayList FilterActivitiesByUsers(DTOFilter filter, ArrayList activityArray)
		{
			Activity single_activity = null;
			ArrayList userFilteredArray = new ArrayList();

			if (activityArray == null || activityArray.Count == 0)
			{
				return null;
			}

			for (int i = 0; i < activityArray.Count; i++)
			{
				single_activity = (Activity)activityArray[i];
				if (single_activity != null)
				{
					if (isActivityUserScheduled(single_activity, filter))
					{
						userFilteredArray.Add(single_activity);
					}
				}
			}
			return userFilteredArray;
		}

		/// <summary>
		/// Tests an activity against the id strings used as keys in filter.UserInfoList, in order:
		/// the organizer for CorporateUser or UserAndRecipient, then every attendee of type User,
		/// and for UserAndRecipient finally the contact named by ScheduledBy. The first hit returns
		/// true.
		/// </summary>
		private bool isActivityUserScheduled(Activity activity, DTOFilter filter)
		{
			ActivityContact currActivityContact;
			ActivityContactCollection scheduledAct = null;
			Hashtable hashtable = null;
			
			hashtable = filter.UserInfoList;
			if (filter.SyncActivitiesFor == SyncActivitiesFor.CorporateUser || filter.SyncActivitiesFor == SyncActivitiesFor.UserAndRecipient)
			{
				if (hashtable.ContainsKey(activity.OrganizeUserId.ToString()))
				{
					return true;
				}
			}
			scheduledAct = activity.ActivityContacts;
			for (int i = 0; i < scheduledAct.Count; i++)
			{
				currActivityContact = scheduledAct[i];
				if (currActivityContact.ContactType == ContactType.User)
				{
					if (hashtable.ContainsKey(currActivityContact.Key.ToString()))
					{
						return true;
					}
				}
			}
			
			if (filter.SyncActivitiesFor == SyncActivitiesFor.UserAndRecipient)
			{
				string tempID = "";
				// ScheduledBy holds a name, so it is resolved through GetActContactByName to a
				// contact whose id is then looked up.
				Contact tempContact = GetActContactByName(activity.ScheduledBy);
				if (tempContact != null)
				{
					tempID = tempContact.ID.ToString();
				}
				
				if (hashtable.ContainsKey(tempID))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns all first instances for the contact with no filtering, or null when the contact
		/// id is unknown.
		/// </summary>
		private ActivityList GetActActivitiesForContact(string contactGuid)
		{
			Contact contact = GetActContact(contactGuid);
			if (contact == null)
			{
				return null;
			}
			ActivityList actActivities = this.PELTERIAActFramework.Activities.GetActivitiesForContact (
					contact, FirstInstanceRestriction.FirstInstanceOnly);
			return actActivities;
		}

		/// <summary>
		/// Ascending order by OCCURTIME, the same order the query methods in this file build for
		/// themselves.
		/// </summary>
		private ActivitySortCriteria GetActivitySortCriteria()
		{
			ActivityFieldDescriptor activityIdFieldDescriptor = 
				this.PELTERIAActFramework.Activities.GetFieldDescriptor("OCCURTIME") as ActivityFieldDescriptor;

			ActivitySortCriteria sortCriteria = new ActivitySortCriteria(
										activityIdFieldDescriptor, ListSortDirection.Ascending);

			return sortCriteria;
		}
		/// <summary>
		/// Builds the criteria list for regular activities that GetActivitiesForContact runs:
		/// date-range criteria on start and end time, a text filter on edit and start time,
		/// activity types and privacy. Returns null after any exception.
		/// </summary>
		private IActivityFilterCriteria[] GetActActivitiesFilter(DTOFilter filter)
		{
			ArrayList filterArray = new ArrayList() ;
			SyncError syncActivityError = null;
			
			try
			{
				ActivityDateFilterCriteria activityStartDateFilterCriteria = this.CreateActivityFilterCriteria( 
					"STARTTIME", filter.ActivityStartTime, filter.ActivityEndTime, filter.LastSyncTime);
				ActivityDateFilterCriteria activityEndDateFilterCriteria = this.CreateActivityFilterCriteria(
					"ENDTIME", filter.ActivityStartTime, filter.ActivityEndTime, filter.LastSyncTime);

				// This is needed to be on the safe side: some activities where coming from the Act! DB with NULL for 
				// LastModifiedTime (EDITDATE).
				DateTime fromTimestamp = filter.LastSyncTime.ToUniversalTime();
				// An unset last sync time is replaced by MIN_SMALL_DATE_TIME, which opens the
				// incremental window to all earlier records.
				if (!GlobalUtils.IsDateSet(fromTimestamp))
					fromTimestamp = this.PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME;
				// Both times are converted to UTC and formatted to whole minutes, so seconds are
				// dropped: a current sync time of 10:30:45 becomes 10:30, and records edited from
				// 10:30 on fall outside this run's upper bound.
				string tempLastSyncTime = fromTimestamp.ToString("yyyyMMdd HH:mm");
				fromTimestamp = filter.CurrentSyncTime.ToUniversalTime();
				string tempCurrentSyncTime = fromTimestamp.ToString("yyyyMMdd HH:mm");
				string tempStaticTextFilter = "";
				string tempEditDateFilter = "";
				string tempStartTimeFilter = "";
				// A full send, a changed group, contacts newly added to the group or a synced
				// remote database removes the lower bound, so every activity edited or starting
				// before the current sync time qualifies.
				if (filter.SendAllData || m_isGroupUpdated || m_ExistingContactsAddedToGroupArrayList.Count > 0 || m_isRemoteDBSynced)
				{
					tempEditDateFilter = "A.EDITDATE < '"+tempCurrentSyncTime+"'";
					tempStartTimeFilter = "A.STARTTIME < '"+tempCurrentSyncTime+"'";
					tempStaticTextFilter = tempEditDateFilter+" OR "+tempStartTimeFilter;
				}
				else
				{
					// Incremental mode keeps activities edited or starting in the half-open window
					// from last to current sync time; if the next run starts from this run's
					// current time, the >= and < bounds make the windows meet without overlap.
					tempEditDateFilter = "A.EDITDATE >= '"+tempLastSyncTime+"' AND A.EDITDATE < '"+tempCurrentSyncTime+"'";
					tempStartTimeFilter = "A.STARTTIME >= '"+tempLastSyncTime+"' AND A.STARTTIME < '"+tempCurrentSyncTime+"'";
					tempStaticTextFilter = tempEditDateFilter+" OR "+tempStartTimeFilter;
				}
            
				ActivityStaticTextFilterCriteria staticTextFilterCriteria = new ActivityStaticTextFilterCriteria(tempStaticTextFilter);
				// When the sync scope has changed the text filter is left out, so edit and start
				// times no longer limit the result and only the date, type and privacy criteria
				// apply.
				if (!filter.IsSyncingScopeChanged)
				{
					filterArray.Add(staticTextFilterCriteria);
				}

				// CreateActivityFilterCriteria may return null; only non-null date criteria are
				// added.
				if (activityStartDateFilterCriteria != null)
				{
					filterArray.Add(activityStartDateFilterCriteria);
				}
				if (activityEndDateFilterCriteria != null)
				{
					filterArray.Add(activityEndDateFilterCriteria);
				}
			
				ActivityInFilterCriteria activityTypeFilterCriteria = this.CreateFilterByActivityTypeCriteria(
					filter.ActivityTypes);

				if (activityTypeFilterCriteria != null)
				{
					filterArray.Add(activityTypeFilterCriteria);
				}

				ActivityInFilterCriteria privateFilterCriteria = this.CreatePrivateFilterCriteria(filter.Visibility);
				if (privateFilterCriteria != null)
				{
					filterArray.Add(privateFilterCriteria);
				}
				IActivityFilterCriteria[] actActivityFilters = (IActivityFilterCriteria[])filterArray.ToArray(typeof(IActivityFilterCriteria));
				return actActivityFilters;
			}
			catch ( System.Exception ex )
			{
				log.Warn(string.Format("GetActActivitiesFilter filter): , Retrieving activities failed: {0}", ex.Message));

				syncActivityError					= SyncErrorFactory.CreateSyncError();
				syncActivityError.SyncStatus	= SyncingStatus.Error;
				syncActivityError.Severity		= SyncErrorSeverity.Warning;
				syncActivityError.Category		= SyncErrorCategory.ActSDKError;
				syncActivityError.ErrorMessage	= ex.Message;
				syncActivityError.ClassName		= "ACTSDKGateway";
				syncActivityError.MethodName	= "GetActivitiesForContact";

				syncActivityError.DatabaseName	= this.CurrentDatabaseName;
				syncActivityError.DBUserName		= this.CurrentUserName;
				return null;
			}
		}

		/// <summary>
		/// Returns null for no types, meaning no type restriction, otherwise an In filter on
		/// TypeId; Convert.ToInt16 throws for an id outside the Int16 range.
		/// </summary>
		private ActivityInFilterCriteria CreateFilterByActivityTypeCriteria(PELTERIAActivityType[] activityTypes)
		{
			if (activityTypes == null || activityTypes.Length == 0)
			{
				return null;
			}

			ActivityFieldDescriptor activityTypeFieldDescriptor = 
				new ActivityFieldDescriptor(ActivityField.TypeId) ;

			int[] activityTypesArr = new int[activityTypes.Length];
			for ( int i = 0; i < activityTypes.Length; i++ )
			{
				activityTypesArr[i] = Convert.ToInt16(activityTypes[i].ActivityTypeId);
			}
			
			ActivityInFilterCriteria filterCriteria = 
				new ActivityInFilterCriteria(activityTypeFieldDescriptor, activityTypesArr);

			return filterCriteria;
		}

		/// <summary>
		/// Public visibility limits results to activities whose Private field is 0; any other
		/// visibility adds no privacy criterion.
		/// </summary>
		private ActivityInFilterCriteria CreatePrivateFilterCriteria(Visibility visibility)
		{
			if( visibility == Visibility.Public )
			{
				ActivityFieldDescriptor privateFieldDescriptor = new ActivityFieldDescriptor(ActivityField.Private);
				ActivityInFilterCriteria filterCriteria = 
					new ActivityInFilterCriteria(privateFieldDescriptor, new byte[]{0}) ;
				return filterCriteria;
			}
			return null;
		}

		/// <summary>
		/// Returns, as an ArrayList, the activities within the date window for the given contacts,
		/// with private ones removed when visibility is Public, or null after a failure.
		/// </summary>
		private ArrayList GetActActivitiesScheduledWithContacts(
			string[] contactGuids, DateTime activityStartTime, DateTime activityEndTime, Visibility visibility, DateTime lastSyncTime)
		{
			log.Debug("GetActActivitiesScheduledWithContacts");
			ActivityDateFilterCriteria activityStartDateFilterCriteria = null;
			ActivityDateFilterCriteria activityEndDateFilterCriteria = null;
			ActivityDateFilterCriteria[] activityDateFilterCriteria = null;
			ArrayList filterArray = new ArrayList() ;
			ContactList actContactsList = null;
            Group actContactsGroup = null;
            ActivityList actActivities;
			ArrayList actActs = null;
			DateTime minTime = new DateTime();
			DateTime maxTime = new DateTime();
			string actGroupName ="PELTERIA-UsedBySyncEngineGroup";
			SyncError syncActivityError = null;

			try
			{
				activityStartDateFilterCriteria = this.CreateActivityFilterCriteria(
					"STARTTIME", activityStartTime, activityEndTime, lastSyncTime);
				activityEndDateFilterCriteria = this.CreateActivityFilterCriteria(
					"ENDTIME", activityStartTime, activityEndTime, lastSyncTime);

				minTime = PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME;
				maxTime = PELTERIAActFramework.Activities.MAX_SMALL_DATE_TIME;

				if (activityStartDateFilterCriteria != null)
				{
					filterArray.Add(activityStartDateFilterCriteria);
				}
				if (activityEndDateFilterCriteria != null)
				{
					filterArray.Add(activityEndDateFilterCriteria);
				}

				activityDateFilterCriteria = new ActivityDateFilterCriteria[filterArray.Count];
				filterArray.CopyTo(activityDateFilterCriteria, 0);
				ActivityFieldDescriptor activityIdFieldDescriptor = 
					this.PELTERIAActFramework.Activities.GetFieldDescriptor("OCCURTIME") as ActivityFieldDescriptor;
				ActivitySortCriteria sortCriteria = new ActivitySortCriteria(
					activityIdFieldDescriptor, ListSortDirection.Ascending);

				// With exactly one id the query runs for the logged-in user's own record from
				// GetMyRecord; the id itself is not looked up.
				if (contactGuids.Length == 1)
				{
					Contact currentUser = PELTERIAActFramework.Contacts.GetMyRecord() ;
					actActivities = PELTERIAActFramework.Activities.GetActivitiesForContact (
						sortCriteria, activityDateFilterCriteria, currentUser, FirstInstanceRestriction.FirstInstanceOnly);
					log.Debug("\tContact guids: "+contactGuids.Length.ToString()+", activityList length: "+actActivities.Count.ToString());
				}
				else
				{
					// Otherwise the contacts go through a named static group stored in the Act!
					// database and reused across calls; its members are cleared and saved first so
					// contacts from an earlier call are not queried again. An empty id array also
					// takes this path.
					actContactsGroup = GetActGroupByName(actGroupName);
					if (actContactsGroup == null)
					{
						// A new group is only named here; it is saved by the Update after the
						// contacts are appended.
						actContactsGroup = PELTERIAActFramework.Groups.CreateGroup();
						actContactsGroup.Name = actGroupName;
						log.Debug("\tContactGroup is null - PELTERIA-UsedBySyncEngineGroup");
					}
					else
					{
						actContactsGroup.ClearStaticContacts();
						actContactsGroup.Update(); 
					}
				
					actContactsList = GetActContacts(contactGuids);
					log.Debug("\tContactList length: "+actContactsList.Count.ToString());

					actContactsGroup.AppendStaticContacts(actContactsList);
					actContactsGroup.Update();

					// The group query spans the full small-date range; the date window comes from
					// the criteria.
					actActivities = PELTERIAActFramework.Activities.GetActivitiesForAllGroupContacts(
						sortCriteria, activityDateFilterCriteria, actContactsGroup, minTime, maxTime, FirstInstanceRestriction.FirstInstanceOnly, false);
					log.Debug("\tactivityList length: "+actActivities.Count.ToString());
				}
			}
			catch ( System.Exception ex )
			{
				log.Warn("Retrieving activities failed: " + ex.Message);

				syncActivityError					= SyncErrorFactory.CreateSyncError();
				syncActivityError.SyncStatus	= SyncingStatus.Error;
				syncActivityError.Severity		= SyncErrorSeverity.Warning;
				syncActivityError.Category		= SyncErrorCategory.ActSDKError;
				syncActivityError.ErrorMessage	= ex.Message;
				syncActivityError.ClassName		= "ACTSDKGateway";
				syncActivityError.MethodName	= "GetActActivitiesScheduledWithContacts";

				syncActivityError.DatabaseName	= this.CurrentDatabaseName;
				syncActivityError.DBUserName		= this.CurrentUserName;
				return null;
			}

			actActs = new ArrayList();
			for (int i = 0; i < actActivities.Count; i++)
			{
				if (actActivities[i] != null)
				{
					// Private activities are kept only when visibility is not Public.
					if (!actActivities[i].IsPrivate || visibility != Visibility.Public)
					{
						actActs.Add(actActivities[i]);
					}
				}
			}
			log.Debug("/GetActActivitiesScheduledWithContacts - activity array length: "+actActs.Count.ToString());
			return actActs;
		}

		/// <summary>
		/// Builds a single AND clause for recurring activities: edited or starting before the
		/// current sync time, RECURPERIOD above zero, plus the privacy and type criteria. Returns
		/// null after any exception.
		/// </summary>
		private ActivityFilterClause[] GetRecurringActActivitiesFilter(DTOFilter filter)
		{
			int intVal = 0;
			SyncError syncActivityError = null;
			
			try
			{
				ArrayList filterArray = new ArrayList();
				// This is needed to be on the safe side: some activities where coming from the Act! DB with NULL for 
				// LastModifiedTime (EDITDATE).
				DateTime lastToSyncTime = filter.CurrentSyncTime.ToUniversalTime();
				// Unlike the regular filter there is no last-sync lower bound, so every matching
				// recurring series up to the current sync time is returned on each run.
				string tempCurrentSyncTime = lastToSyncTime.ToString("yyyyMMdd HH:mm"); 
				string tempEditDateFilter = "A.EDITDATE < '"+tempCurrentSyncTime+"'";
				string tempStartTimeFilter = "A.STARTTIME < '"+tempCurrentSyncTime+"'";
				string tempStaticTextFilter = tempEditDateFilter+" OR "+tempStartTimeFilter;

				ActivityStaticTextFilterCriteria staticTextFilterCriteria = new ActivityStaticTextFilterCriteria(
					tempStaticTextFilter);
				filterArray.Add(staticTextFilterCriteria);
				ActivityFieldDescriptor scheduleAtField = this.PELTERIAActFramework.Activities.GetFieldDescriptor("RECURPERIOD") as
					ActivityFieldDescriptor;
				// intVal is 0, so only activities whose RECURPERIOD is above zero pass.
				ActivityComparisonFilterCriteria compCriteria = new ActivityComparisonFilterCriteria(scheduleAtField, ComparisonFilterCriteria.Operation.GreaterThan, intVal);
				filterArray.Add(compCriteria);

				ActivityInFilterCriteria filterCriteria = this.CreatePrivateFilterCriteria(filter.Visibility);	
				if (filterCriteria != null)
				{
					filterArray.Add(filterCriteria);
				}

				ActivityInFilterCriteria activityTypeFilterCriteria = this.CreateFilterByActivityTypeCriteria(
					filter.ActivityTypes);
				if (activityTypeFilterCriteria != null)
				{
					filterArray.Add(activityTypeFilterCriteria);
				}

				IActivityFilterCriteria[] actActivityFilters = (IActivityFilterCriteria[])filterArray.ToArray(typeof(IActivityFilterCriteria));

				ActivityFilterClause clause = new ActivityFilterClause(actActivityFilters, FilterClause.LogicalConnector.And);
				ActivityFilterClause[] completeFilter = new ActivityFilterClause[]{clause}; 
				return completeFilter;
			}
			catch ( System.Exception ex )
			{
				log.Warn("Retrieving recurring activities failed: " + ex.Message);

				syncActivityError					= SyncErrorFactory.CreateSyncError();
				syncActivityError.SyncStatus	= SyncingStatus.Error;
				syncActivityError.Severity		= SyncErrorSeverity.Warning;
				syncActivityError.Category		= SyncErrorCategory.ActSDKError;
				syncActivityError.ErrorMessage	= ex.Message;
				syncActivityError.ClassName		= "ACTSDKGateway";
				syncActivityError.MethodName	= "GetRecurringActActivitiesForContact";

				syncActivityError.DatabaseName	= this.CurrentDatabaseName;
				syncActivityError.DBUserName		= this.CurrentUserName;
				return null;
			}
		}
		#endregion  
	}
}
