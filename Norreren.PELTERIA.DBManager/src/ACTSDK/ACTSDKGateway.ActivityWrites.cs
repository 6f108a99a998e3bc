/*
 * Moves activity data between an ACT database, reached through PELTERIAActFramework and the ACT
 * SDK, and PELTERIA's activity objects. GetActActivitiesScheduledForByUsers queries ACT for
 * non-completed activities of given users, starting from a date taken from the sync filter.
 * CreateActivities turns those ACT activities into PELTERIAActivity objects whose UpdateType comes
 * from the sync log. InsertActivity and UpdateActivity go the other way: they find or create the
 * ACT activity for a contact, and one of the two setActivityProperties overloads copies each
 * non-null PELTERIA property onto it and saves it with Update. Failures caught inside these
 * methods are logged through log and described in a SyncError carrying CurrentDatabaseName and
 * CurrentUserName, after which the method returns null or returns early.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.Logging;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Framework.CalendarDelegates;
using System.Windows.Forms;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
    /// <summary>
    /// Description: gateway class for interacting with ACT database using ACT SDK.
    /// </summary>
    /// <remarks>
    /// </remarks>
    public partial class ACTSDKGateway : DBGateway
    {
        #region Query Activities Scheduled for User(s)

        /// <summary>
        /// Returns the ACT activities organized by any of userGuids, or also created by them unless
        /// SyncActivitiesFor is Organizer, further filtered on STARTTIME from a start chosen from
        /// the filter. Each ActivityId appears once. Returns null if the query fails, so callers
        /// must handle null as well as an empty list.
        /// </summary>
        private ArrayList GetActActivitiesScheduledForByUsers(string[] userGuids, DTOFilter filter)
        {
            int i = 0;
            Activity tmpActivity = null;
            ActivityList tmpActivityList = null;
            DateTime SMALLDATETIMEMINVALUE, SMALLDATETIMEMAXVALUE, startDate, endDate;
            Hashtable tmpActivitiesIndex = new Hashtable();
            SyncError error = null;

            try
            {
                // Moves the ACT! minimum and maximum small date time one day inward.
                SMALLDATETIMEMINVALUE = PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME.AddDays(1); ;
                // The query window is the ACT small-date-time range shrunk by one day at each end;
                // endDate is set to this inner maximum once and never changes afterwards.
                SMALLDATETIMEMAXVALUE = PELTERIAActFramework.Activities.MAX_SMALL_DATE_TIME.AddDays(-1);
                startDate = SMALLDATETIMEMINVALUE;
                endDate = SMALLDATETIMEMAXVALUE;
                // if user did not choose sendAllData option
                if (!filter.SendAllData)
                {
                    // When only changes are wanted, a set LastSyncTime becomes the start, and an
                    // unset one falls back to the full ACT minimum, one day earlier than the inner
                    // minimum used in SendAllData mode. A FilterActivitiesStartDate that is set
                    // and not before the ACT minimum then replaces whichever start was chosen,
                    // even in SendAllData mode.
                    if (!GlobalUtils.IsDateSet(filter.LastSyncTime))
                        startDate = PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME;
                    else
                        startDate = filter.LastSyncTime;
                }
                else
                    startDate = SMALLDATETIMEMINVALUE;

                // if user uses filtering activities by activity start time
                if (filter.FilterActivitiesStartDate != System.DateTime.MinValue && filter.FilterActivitiesStartDate >= PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME)
                    startDate = filter.FilterActivitiesStartDate;

                // Query by organizers and leaders combinations.
                ActivitySortCriteria sortCriteria = new ActivitySortCriteria(PELTERIAActFramework.Activities.GetFieldDescriptor("OCCURTIME") as ActivityFieldDescriptor, ListSortDirection.Ascending);
                // ORGANIZEUSERID and CREATEUSERID are each matched against the whole userGuids
                // array, so a single query covers every listed user.
                ActivityInFilterCriteria organizeUserIdCriteria = new ActivityInFilterCriteria(PELTERIAActFramework.Activities.GetFieldDescriptor("ORGANIZEUSERID") as ActivityFieldDescriptor, userGuids);
                ActivityInFilterCriteria createUserIdCriteria = new ActivityInFilterCriteria(PELTERIAActFramework.Activities.GetFieldDescriptor("CREATEUSERID") as ActivityFieldDescriptor, userGuids);

                ActivityInFilterCriteria[] userFilterCriteria;
                // Organizer mode keeps only the organizer criterion; any other SyncActivitiesFor
                // value also matches activities the users created.
                if (filter.SyncActivitiesFor == SyncActivitiesFor.Organizer)
                    userFilterCriteria = new ActivityInFilterCriteria[] { organizeUserIdCriteria };
                else
                    userFilterCriteria = new ActivityInFilterCriteria[] { organizeUserIdCriteria, createUserIdCriteria };

                log.Debug(string.Format("\tGetActivitiesScheduledForByUsers - startDate:{0} endDate:{1}", startDate, endDate));
                // startDate and endDate bound only the STARTTIME field; the small-date-time window
                // passed to GetTaskListItems below is separate and does not move with startDate.
                ActivityDateFilterCriteria startTimeDateFilterCriteria = new ActivityDateFilterCriteria(PELTERIAActFramework.Activities.GetFieldDescriptor("STARTTIME") as ActivityFieldDescriptor, startDate, endDate);

                ActivityDateFilterCriteria[] dateFilterCriteria = new ActivityDateFilterCriteria[] { startTimeDateFilterCriteria };

                // Each clause joins its own criteria with OR, so in usersCriteria an activity
                // matches if either its organizer or its creator is one of the users; the dates
                // clause holds a single criterion, so its connector changes nothing.
                ActivityFilterClause usersCriteria = new ActivityFilterClause(userFilterCriteria, FilterClause.LogicalConnector.OR);
                ActivityFilterClause datesCriteria = new ActivityFilterClause(dateFilterCriteria, FilterClause.LogicalConnector.OR);
                ActivityFilterClause[] filterClauses = new ActivityFilterClause[] { usersCriteria, datesCriteria };

                // GetTaskListItems is asked for NonCompleted first instances sorted ascending by
                // OCCURTIME, within the inner small-date-time window.
                tmpActivityList = PELTERIAActFramework.Activities.GetTaskListItems(sortCriteria, filterClauses, SMALLDATETIMEMINVALUE, SMALLDATETIMEMAXVALUE, FirstInstanceRestriction.NonCompleted, true);
            }
            catch (Exception e)
            {
                // Nothing partial is returned on failure: the error is logged, described in a
                // SyncError and the method gives back null.
                log.Warn("Retrieving activities scheduledForBy failed: " + e.Message);

                error = SyncErrorFactory.CreateSyncError();
                error.SyncStatus = SyncingStatus.Failed;
                error.Severity = SyncErrorSeverity.Error;
                error.Category = SyncErrorCategory.GetActActivitiesScheduledForByFailed;
                error.ErrorMessage = e.Message;
                error.ClassName = "ACTSDKGateway";
                error.MethodName = "GetActActivitiesScheduledForBy";
                error.DatabaseName = CurrentDatabaseName;
                error.DBUserName = CurrentUserName;

                return null;
            }
            // The returned list can name the same ActivityId more than once; the Hashtable keeps
            // the first Activity seen for each id and skips null entries.
            for (i = 0; i < tmpActivityList.Count; i++)
            {
                tmpActivity = tmpActivityList[i];
                if (tmpActivity != null)
                    if (!tmpActivitiesIndex.ContainsKey(tmpActivity.ActivityId))
                    {
                        tmpActivitiesIndex.Add(tmpActivity.ActivityId, tmpActivity);
                    }
            }

            // Result order follows the Hashtable's enumeration of the ids, which is not guaranteed
            // to match the OCCURTIME sort of the query.
            ArrayList activities = new ArrayList();
            foreach (Guid guid in tmpActivitiesIndex.Keys)
            {
                activities.Add((Activity)tmpActivitiesIndex[guid]);
                i++;
            }

            return activities;
        }

        /// <summary>
        /// Builds a date-range criterion on dateFieldName from the filter dates, clamped into the
        /// ACT small-date-time range, or returns null when the bound that field depends on is
        /// unset. Example: STARTTIME with a start before MIN_SMALL_DATE_TIME and an end of
        /// DateTime.MaxValue takes the last STARTTIME branch and yields MIN_SMALL_DATE_TIME to
        /// MAX_SMALL_DATE_TIME.
        /// </summary>
        private ActivityDateFilterCriteria CreateActivityFilterCriteria(string dateFieldName, 
            DateTime filterActivityStartTime, DateTime filterActivityEndTime, DateTime filterLastSyncTime)
        {
            // These unclamped defaults are what reach the criterion for any field name other than
            // the four handled below.
            DateTime startDate = DateTime.MinValue;            
            DateTime endDate = DateTime.MaxValue;
            ActivityDateFilterCriteria activityDateFilterCriteria = null;

            DateTime filterStartDate = PELTERIAActFramework.Activities.MIN_SMALL_DATE_TIME;
            DateTime filterEndDate = PELTERIAActFramework.Activities.MAX_SMALL_DATE_TIME;
            

            // For STARTTIME an unset start (DateTime.MinValue) yields null even when an end is
            // set, because the both-set test fails and the MinValue test comes next; an unset end
            // with a set start becomes MAX_SMALL_DATE_TIME.
            if (dateFieldName == "STARTTIME")
            {
                if (filterActivityStartTime != DateTime.MinValue && filterActivityEndTime != DateTime.MaxValue)
                {
                    if (filterActivityStartTime >= filterStartDate)
                        startDate = filterActivityStartTime;
                    else
                        startDate = filterStartDate;
                    if (filterActivityEndTime <= filterEndDate)
                        endDate = filterActivityEndTime;
                    else
                        endDate = filterEndDate;
                }
                else if (filterActivityStartTime == DateTime.MinValue)
                {// If filterActivityStartTime == DateTime.MinValue, return null filter.
                    return null;
                }
                else
                {// filterActivityEndTime == DateTime.MaxValue && filterActivityStartTime != DateTime.MinValue
                    if (filterActivityStartTime >= filterStartDate)
                        startDate = filterActivityStartTime;
                    else
                        startDate = filterStartDate;
                    endDate = filterEndDate;
                }                
            }
            else if (dateFieldName == "ENDTIME")
            {
                // ENDTIME mirrors STARTTIME with the roles swapped: an unset end
                // (DateTime.MaxValue) yields null even when a start is set, and an unset start
                // with a set end is replaced by MIN_SMALL_DATE_TIME.
                if (filterActivityStartTime != DateTime.MinValue && filterActivityEndTime != DateTime.MaxValue)
                {
                    if (filterActivityStartTime >= filterStartDate)
                        startDate = filterActivityStartTime;
                    else
                        startDate = filterStartDate;
                    if (filterActivityEndTime <= filterEndDate)
                        endDate = filterActivityEndTime;
                    else
                        endDate = filterEndDate;
                }
                else if (filterActivityEndTime == DateTime.MaxValue)
                {// If filterActivityEndTime == DateTime.MaxValue, return null filter.
                    return null;
                }
                else
                {// filterActivityEndTime != DateTime.MaxValue && filterActivityStartTime == DateTime.MinValue
                    startDate = filterStartDate;
                    if (filterActivityEndTime <= filterEndDate)
                        endDate = filterActivityEndTime;
                    else
                        endDate = filterEndDate;
                }
            }
            else if (dateFieldName == "CREATEDATE" || dateFieldName == "EDITDATE")
            {
                // CREATEDATE and EDITDATE ignore the activity start and end and use
                // filterLastSyncTime as the start, clamped into the small-date-time range, with an
                // unset value meaning the whole range. Example: a last sync time after
                // MAX_SMALL_DATE_TIME gives a start and end both equal to MAX_SMALL_DATE_TIME.
                if (filterLastSyncTime == DateTime.MinValue)
                    startDate = filterStartDate;
                else if (filterLastSyncTime < filterStartDate)
                    startDate = filterStartDate;
                else if (filterLastSyncTime > filterEndDate)
                    startDate = filterEndDate;
                else
                    startDate = filterLastSyncTime;

                endDate = filterEndDate;
            }

            // The descriptor is cast with as, so a name that ACT does not describe as an
            // ActivityFieldDescriptor reaches the constructor as null.
            ActivityFieldDescriptor filterFieldDescriptor = PELTERIAActFramework.Activities.GetFieldDescriptor(dateFieldName) as ActivityFieldDescriptor;
            activityDateFilterCriteria = new ActivityDateFilterCriteria(filterFieldDescriptor, startDate, endDate);

            return activityDateFilterCriteria;
        }
        #endregion

        #region Create PELTERIAActivity(s)
        /// <summary>
        /// create PELTERIAActivity with converting and removing non-updated properties
        /// </summary>
        /// <param name="activityList"></param>
        /// <param name="lastSyncTime"></param>
        /// <param name="currentSyncTime"></param>
        /// <param name="syncLogger"></param>
        /// <param name="currentUserGUID"></param>
        /// <param name="dbName"></param>
        /// <param name="pelteriaContactID"></param>
        /// <param name="accTypeName"></param>
        /// <param name="pelteriaUserName"></param>
        /// <param name="isSendAllData"></param>
        /// <returns>
        /// array of PELTERIAActivities        
        /// </returns>
        public PELTERIAActivity[] CreateActivities(ArrayList activityList, DateTime lastSyncTime, DateTime currentSyncTime,
            SyncLogger syncLogger, string currentUserGUID, string dbName, string pelteriaContactID,
            AccountTypeName accTypeName, string pelteriaUserName, Boolean isSendAllData)
        {
            PELTERIAActivity pelteriaActivity = null;
            ArrayList alPELTERIAActivity = new ArrayList();
            PELTERIAActivity[] pelteriaActivities;
            SyncError error = null;

            try
            {
                // Null or empty input returns null rather than an empty array, as does any
                // exception below; callers must treat null as no activities.
                if (activityList == null || activityList.Count.Equals(0))
                    return null;

                bool isActivityExist = false;
                for (int i = 0; i < activityList.Count; i++)
                {
                    pelteriaActivity = LoadPELTERIAActivity((Activity)activityList[i], accTypeName);

                    // Activities that LoadPELTERIAActivity cannot convert come back null and are
                    // dropped, so the result can be shorter than the input.
                    if (pelteriaActivity != null)
                    {
                        // With isSendAllData every converted activity is sent as new ("N") and the
                        // sync log is not consulted.
                        if (isSendAllData)
                        {
                            pelteriaActivity.UpdateType = "N";
                        }
                        else
                        {
                            //check if this activity's guid(DAA) already exists in the synch log or not
    //                        If it is NO, then set its updateType to New.
    //                        Else(guid already exists)
    //                            This activity is shared by more than one contact(like Meeting type).
    //                            Set its updateType based on its createDate, modifyDate and synchLogDate.
                            if (syncLogger.IsActivityGUIDExist(pelteriaActivity.ID, pelteriaContactID, currentUserGUID, dbName, pelteriaUserName) > 0)
                                isActivityExist = true;
                            else
                                isActivityExist = false;

                            // SetUpdateType decides the type from lastSyncTime, currentSyncTime
                            // and whether the sync log already holds this activity id for this
                            // contact, user, database and PELTERIA user; any count above zero
                            // counts as existing.
                            SetUpdateType(pelteriaActivity, lastSyncTime, currentSyncTime, isActivityExist);
                        }
                        alPELTERIAActivity.Add(pelteriaActivity);
                    }
                }

                // The ArrayList is typed back to PELTERIAActivity[]. Any non-PELTERIAActivity element would
                // throw here and be reported through the catch below.
                pelteriaActivities = (PELTERIAActivity[])alPELTERIAActivity.ToArray(typeof(PELTERIAActivity));
            }
            catch (Exception e)
            {
                log.Warn("\tCreateActivities error: " + e.Message);

                error = SyncErrorFactory.CreateSyncError();
                error.SyncStatus = SyncingStatus.Failed;
                error.Severity = SyncErrorSeverity.Error;
                error.Category = SyncErrorCategory.CreateActivitiesFailed;
                error.ErrorMessage = e.Message;
                error.ClassName = "ACTSDKGateway";
                error.MethodName = "CreateActivities";
                error.DatabaseName = CurrentDatabaseName;
                error.DBUserName = CurrentUserName;

                return null;
            }

            return pelteriaActivities;
        }
        #endregion

        #region Insert Activities
        /// <summary>
        /// create an ACT activity by passing ACT SDK activity object and pelteria activity object for an specific contact
        /// </summary>
        /// <param name="pelteriaActivity"></param>
        /// <param name="pelteriaContact"></param>
        /// <param name="accTypeName"></param>
        public override void InsertActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName)
        {
            Contact actContact = null;
            ActivityTemplate actActivity = null;

            // If the contact is not in the database, nothing is created and pelteriaActivity is left
            // unchanged.
            actContact = GetActContact(pelteriaContact.ID);
            if (actContact == null)
                return;

            // A fresh ActivityTemplate is created and linked to the contact before its properties
            // are set; setActivityProperties is what saves it through Update.
            actActivity = PELTERIAActFramework.Activities.CreateActivity();
            actActivity.ActivityContacts.Add(actContact);

            // Errors inside setActivityProperties are caught there, so a failed insert returns
            // normally and leaves pelteriaActivity without the new ACT ID.
            setActivityProperties(actActivity, pelteriaActivity, pelteriaContact.ID, accTypeName);
        }

        /// <summary>
        /// Copies PELTERIA properties onto a new ACT activity template for contactGuid. Each field
        /// is written only when getString returns non-null, so absent properties keep the
        /// template's defaults.
        /// </summary>
        private void setActivityProperties(ActivityTemplate actActivity, PELTERIAActivity pelteriaActivity, string contactGuid, AccountTypeName accTypeName)
        {
            string strValue;
            DateTime startTime;
            DateTime endTime;
            bool isCleared = false;
            SyncError error = null;

            try
            {
                strValue = pelteriaActivity.getString("Type");
                if (strValue != null)
                {
                    // Type lookup errors are caught here so the remaining fields are still copied;
                    // the type is assigned only when its name differs from the current one.
                    try
                    {
                        ActivityType actType = PELTERIAActFramework.Activities.GetActivityType(strValue);
                        if (actType != null && actActivity.Type.Name != actType.Name)
                        {
                            actActivity.Type = actType;
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn("\tUpdating activity type field of the activity failed: " + e.Message);

                        error = SyncErrorFactory.CreateSyncError();
                        error.SyncStatus = SyncingStatus.Failed;
                        error.Severity = SyncErrorSeverity.Error;
                        error.Category = SyncErrorCategory.SetActivityPropertiesFailed;
                        error.ErrorMessage = e.Message;
                        error.ClassName = "ACTSDKGateway";
                        error.MethodName = "setActivityProperties";
                        error.DatabaseName = CurrentDatabaseName;
                        error.DBUserName = CurrentUserName;
                    }
                }

                strValue = pelteriaActivity.getString("Regarding");
                if (strValue != null)
                {
                    actActivity.Regarding = strValue;
                }

                strValue = pelteriaActivity.getString("Details");
                if (strValue != null)
                {
                    actActivity.Details = strValue;
                }

                strValue = pelteriaActivity.getString("Location");
                if (strValue != null)
                {
                    actActivity.Location = strValue;
                }

                strValue = pelteriaActivity.getString("StartTime");
                if (strValue != null)
                {
                    // DateTime.Parse throws on a malformed value, which goes to the outer catch
                    // and skips every later step, Update included. A DurationMins of -1 leaves
                    // EndTime untouched; otherwise the end is the start plus the duration, e.g.
                    // 09:00 with 90 gives 10:30.
                    startTime = DateTime.Parse(strValue);
                    actActivity.StartTime = startTime;
                    int duration = pelteriaActivity.getInt("DurationMins");
                    if (duration != -1)
                    {
                        endTime = startTime.AddMinutes(Convert.ToDouble(duration));
                        actActivity.EndTime = endTime;
                    }
                }

                // Priority is copied only for the account types listed here; for any other
                // AccountTypeName it is ignored. Priority lookup errors are caught locally like
                // the type.
                if ((accTypeName.Equals(AccountTypeName.Act2005)) ||
                    (accTypeName.Equals(AccountTypeName.Act2006)) ||
                    (accTypeName.Equals(AccountTypeName.ACT2007)) ||
                    (accTypeName.Equals(AccountTypeName.ACT2008)) ||
                    (accTypeName.Equals(AccountTypeName.ACT2009)) ||
                    ((accTypeName.Equals(AccountTypeName.ACT15))) ||
                    ((accTypeName.Equals(AccountTypeName.ACT16))))
                {
                    strValue = pelteriaActivity.getString("Priority");
                    if (strValue != null)
                    {
                        try
                        {
                            ActivityPriority actPriority = PELTERIAActFramework.Activities.GetActivityPriority(strValue);
                            if (actPriority != null && actActivity.Priority.Name != actPriority.Name)
                            {
                                actActivity.Priority = actPriority;
                            }
                        }
                        catch (Exception e)
                        {
                            log.Warn("\tUpdating priority field of the activity failed: " + e.Message);

                            error = SyncErrorFactory.CreateSyncError();
                            error.SyncStatus = SyncingStatus.Failed;
                            error.Severity = SyncErrorSeverity.Error;
                            error.Category = SyncErrorCategory.SetActivityPropertiesFailed;
                            error.ErrorMessage = e.Message;
                            error.ClassName = "ACTSDKGateway";
                            error.MethodName = "setActivityProperties";
                            error.DatabaseName = CurrentDatabaseName;
                            error.DBUserName = CurrentUserName;
                        }
                    }
                }

                strValue = pelteriaActivity.getString("Timeless");
                if (strValue != null)
                {
                    // Boolean properties compare case-insensitively with "TRUE"; any other
                    // non-null text, such as "yes" or "1", sets false.
                    if (strValue.ToUpper() == "TRUE")
                        actActivity.IsTimeless = true;
                    else
                        actActivity.IsTimeless = false;
                }

                strValue = pelteriaActivity.getString("AlarmOn");
                if (strValue != null)
                {
                    if (strValue.ToUpper() == "TRUE")
                        actActivity.IsAlarmed = true;
                    else
                        actActivity.IsAlarmed = false;
                }

                strValue = pelteriaActivity.getString("Cleared");
                if (strValue != null)
                {
                    // Cleared is only remembered here and applied after Update, because
                    // ClearActivity looks up the stored activity by the template's ActivityId and
                    // the contact.
                    if (strValue.ToUpper() == "TRUE")
                        isCleared = true;
                    else
                        isCleared = false;
                }

                strValue = pelteriaActivity.getString("Public");
                if (strValue != null)
                {
                    // there is a flip between ACT's property and PELTERIA's property
                    if (strValue.ToUpper() == "TRUE")
                        actActivity.IsPrivate = false;
                    else
                        actActivity.IsPrivate = true;
                }

                strValue = pelteriaActivity.getString("LeadTimeMins");
                if (strValue != null)
                {
                    // A non-numeric LeadTimeMins makes Convert.ToInt32 throw, which the outer
                    // catch reports, skipping the remaining fields and the save.
                    actActivity.LeadMinutes = Convert.ToInt32(strValue);
                }

                strValue = pelteriaActivity.getString("ScheduledFor");
                if (strValue != null)
                {
                    // ScheduledFor holds a grantor contact id as text. The grantor list is scanned
                    // for a ContactId whose string form equals it, the last match wins, and with
                    // no match the organizer is left as it is.
                    GrantorList grantorList = PELTERIAActFramework.CalendarDelegates.UsersDelegationGrantorList(null, null);
                    for (int i = 0; i < grantorList.Count; i++)
                    {
                        CalendarDelegateGrantor tmpGrantor = grantorList[i];
                        if (tmpGrantor.ContactId.ToString() == strValue)
                        {
                            actActivity.Organizer = tmpGrantor;
                        }
                    }
                }
                                        
                // Recurrence fields are set with true on this insert path, whereas the update
                // overload passes false; recurrence and contacts must be on the template before
                // Update saves it.
                SetRecurringModelFields(actActivity, pelteriaActivity, true, accTypeName);
                
                SetActivityContactList(actActivity, pelteriaActivity);

                actActivity.Update();

                // Exceptions and clearing run only after the template has been saved by Update,
                // using the contact's id.
                SetActivityExceptions(actActivity, pelteriaActivity, contactGuid);

                if (isCleared)
                    ClearActivity(actActivity, contactGuid);

                // When BBID is not -1 the PELTERIA record is marked as updated ("U") and given the
                // ACT ActivityId, so the caller's object now refers to the new ACT activity.
                if (pelteriaActivity.BBID != -1)
                {
                    pelteriaActivity.UpdateType = "U";
                    pelteriaActivity.ID = actActivity.ActivityId.ToString();
                }
            }
            catch(InvalidRecurringFieldException e)
            {
                // Recurrence errors get their own category, while any other failure is logged
                // under SettingActivityPropertiesFailed; either way the method returns normally,
                // possibly before Update ran.
                log.Warn("Error setting activity recurring properties: " + e.Message);

                error = SyncErrorFactory.CreateSyncError();
                error.SyncStatus = SyncingStatus.Failed;
                error.Severity = SyncErrorSeverity.Error;
                error.Category = SyncErrorCategory.SettingActivityRecurringPropertiesFailed;
                error.ErrorMessage = e.Message;
                error.ClassName = "ACTSDKGateway";
                error.MethodName = "setActivityProperties";
                error.DatabaseName = CurrentDatabaseName;
                error.DBUserName = CurrentUserName;
            }
            catch (Exception e)
            {
                log.Warn("Error setting activity properties:" + e.Message);

                error = SyncErrorFactory.CreateSyncError();
                error.SyncStatus = SyncingStatus.Failed;
                error.Severity = SyncErrorSeverity.Error;
                error.Category = SyncErrorCategory.SettingActivityPropertiesFailed;
                error.ErrorMessage = e.Message;
                error.ClassName = "ACTSDKGateway";
                error.MethodName = "setActivityProperties";
                error.DatabaseName = CurrentDatabaseName;
                error.DBUserName = CurrentUserName;
            }
        }
        #endregion

        #region Update Activities
        /// <summary>
        /// update an ACT activity by passing ACT SDK activity object and pelteria activity object for an specific contact
        /// </summary>
        /// <param name="pelteriaActivity"></param>
        /// <param name="pelteriaContact"></param>
        /// <param name="accTypeName"></param>
        public override void UpdateActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName)
        {
            Activity actActivity = null;

            // The contact-scoped lookup is tried first, and the lookup by ID alone only when it
            // finds nothing.
            actActivity = GetActActivityForContact(pelteriaActivity.ID, pelteriaContact.ID);
            if (actActivity == null) //In this case, activity is not shared by other contacts.
                actActivity = GetActActivity(pelteriaActivity.ID);

            // With no ACT activity, a null or empty ID means the record is new and is inserted for
            // the contact; a non-empty ID only logs a warning and nothing is written.
            if (actActivity == null)
            {
                //If activity was not found in Act!, createActivity
                if ((pelteriaActivity.ID == null) || pelteriaActivity.ID.Equals(""))
                    InsertActivity(ref pelteriaActivity, pelteriaContact, accTypeName);       
                else //If activity was found in HHCDB, but user tries to update it, which has no record in Act! DB.
                    log.Warn("Activity has been deleted from database.");

                return;
            }

            // PELTERIA's changes are applied only when its edit time is not older than ACT's
            // EditDate. Example: ETime 10:05 against EditDate 10:00 applies the changes, EditDate
            // 10:10 leaves ACT unchanged, and equal times also apply.
            if ((pelteriaActivity.ETime).CompareTo(actActivity.EditDate) >= 0)
                setActivityProperties(actActivity, pelteriaActivity, accTypeName);            
        }

        /// <summary>
        /// Copies PELTERIA properties onto an existing ACT activity. As in the insert overload,
        /// each field is written only when non-null, but this one guards Details, saves before
        /// handling Cleared and applies exceptions through SetExceptions.
        /// </summary>
        private void setActivityProperties(Activity actActivity, PELTERIAActivity pelteriaActivity, AccountTypeName accTypeName)
        {
            string strValue;
            DateTime startTime;
            DateTime endTime = DateTime.Now;
            SyncError error = null;

            try
            {
                strValue = pelteriaActivity.getString("Type");
                if (strValue != null)
                {
                    try
                    {
                        ActivityType actType = PELTERIAActFramework.Activities.GetActivityType(strValue);
                        if (actType != null && actActivity.Type.Name != actType.Name)
                        {
                            actActivity.Type = actType;
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn("\tUpdating activity type field of the activity failed: " + e.Message);

                        error = SyncErrorFactory.CreateSyncError();
                        error.SyncStatus = SyncingStatus.Failed;
                        error.Severity = SyncErrorSeverity.Error;
                        error.Category = SyncErrorCategory.SetActivityPropertiesFailed;
                        error.ErrorMessage = e.Message;
                        error.ClassName = "ACTSDKGateway";
                        error.MethodName = "setActivityProperties";
                        error.DatabaseName = CurrentDatabaseName;
                        error.DBUserName = CurrentUserName;
                    }
                }

                strValue = pelteriaActivity.getString("Regarding");
                if (strValue != null)
                {
                    actActivity.Regarding = strValue;
                }

                strValue = pelteriaActivity.getString("Details");
                if (strValue != null)
                {
                    // avoid the data been truncated by the Data Adapter.
                    string strDataTruncatedMsg = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("msg.data.truncated");
                    string strDataTruncatedMsgForRO = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("msg.data.truncated.ro");

                    // Details ending in either truncation message are treated as a shortened copy
                    // and skipped, so the full text already in ACT is kept.
                    if (!strValue.EndsWith(strDataTruncatedMsgForRO) && !strValue.EndsWith(strDataTruncatedMsg))
                    {
                        actActivity.Details = strValue;
                    }
                }

                strValue = pelteriaActivity.getString("Location");
                if (strValue != null)
                {
                    actActivity.Location = strValue;
                }

                strValue = pelteriaActivity.getString("StartTime");
                if (strValue != null)
                {
                    startTime = DateTime.Parse(strValue);
                    actActivity.StartTime = startTime;
                    int duration = pelteriaActivity.getInt("DurationMins");
                    if (duration != -1)
                    {
                        endTime = startTime.AddMinutes(Convert.ToDouble(duration));
                        actActivity.EndTime = endTime;
                    }
                }

                // Same account-type rule as on insert: Priority is copied only for the listed
                // types, and its lookup errors do not stop the other fields.
                if ((accTypeName.Equals(AccountTypeName.Act2005)) ||
                    (accTypeName.Equals(AccountTypeName.Act2006)) ||
                    (accTypeName.Equals(AccountTypeName.ACT2007)) ||
                    (accTypeName.Equals(AccountTypeName.ACT2008)) ||
                    (accTypeName.Equals(AccountTypeName.ACT2009)) ||
                    ((accTypeName.Equals(AccountTypeName.ACT15))) ||
                    ((accTypeName.Equals(AccountTypeName.ACT16))))
                {
                    strValue = pelteriaActivity.getString("Priority");
                    if (strValue != null)
                    {
                        try
                        {                            
                            ActivityPriority actPriority = PELTERIAActFramework.Activities.GetActivityPriority(strValue);
                            if (actPriority != null && actActivity.Priority.Name != actPriority.Name)
                            {
                                actActivity.Priority = actPriority;
                            }
                        }
                        catch (Exception e)
                        {
                            log.Warn("\tUpdating priority field of the activity failed: " + e.Message);

                            error = SyncErrorFactory.CreateSyncError();
                            error.SyncStatus = SyncingStatus.Failed;
                            error.Severity = SyncErrorSeverity.Error;
                            error.Category = SyncErrorCategory.SetActivityPropertiesFailed;
                            error.ErrorMessage = e.Message;
                            error.ClassName = "ACTSDKGateway";
                            error.MethodName = "setActivityProperties";
                            error.DatabaseName = CurrentDatabaseName;
                            error.DBUserName = CurrentUserName;
                        }
                    }
                }

                strValue = pelteriaActivity.getString("Timeless");
                if (strValue != null)
                {
                    if (strValue.ToUpper() == "TRUE")
                        actActivity.IsTimeless = true;
                    else
                        actActivity.IsTimeless = false;
                }

                strValue = pelteriaActivity.getString("AlarmOn");
                if (strValue != null)
                {
                    if (strValue.ToUpper() == "TRUE")
                        actActivity.IsAlarmed = true;
                    else
                        actActivity.IsAlarmed = false;
                }

                strValue = pelteriaActivity.getString("Public");
                if (strValue != null)
                {
                    // there is a flip between ACT's property and PELTERIA's property
                    if (strValue.ToUpper() == "TRUE")
                        actActivity.IsPrivate = false;
                    else
                        actActivity.IsPrivate = true;
                }

                strValue = pelteriaActivity.getString("LeadTimeMins");
                if (strValue != null)
                {
                    actActivity.LeadMinutes = Convert.ToInt32(strValue);
                }

                strValue = pelteriaActivity.getString("ScheduledFor");
                if (strValue != null)
                {
                    // Same grantor matching as on insert: the last grantor whose ContactId text
                    // equals ScheduledFor becomes the organizer, and no match leaves it unchanged.
                    GrantorList grantorList = PELTERIAActFramework.CalendarDelegates.UsersDelegationGrantorList(null, null);
                    for (int i = 0; i < grantorList.Count; i++)
                    {
                        CalendarDelegateGrantor tmpGrantor = grantorList[i];
                        if (tmpGrantor.ContactId.ToString() == strValue)
                        {
                            actActivity.Organizer = tmpGrantor;
                        }
                    }
                }

                // Contacts are set before recurrence here, the reverse of the insert overload, and
                // recurrence is set with false.
                SetActivityContactList(actActivity, pelteriaActivity);
                
                SetRecurringModelFields(actActivity, pelteriaActivity, false, accTypeName);
                
                actActivity.Update();

                strValue = pelteriaActivity.getString("Cleared");
                if (strValue != null)
                {
                    // Cleared is applied after the first Update and only ever clears: TRUE sets
                    // IsCleared when ACT still reports false, then saves again. FALSE or any other
                    // value never reopens a cleared activity.
                    if (strValue.ToUpper() == "TRUE")
                    {
                        if (actActivity.IsCleared.ToString().ToLower() != strValue.ToLower())
                        {
                            actActivity.IsCleared = !actActivity.IsCleared;
                            actActivity.Update();
                        }
                    }
                }

                // Exceptions are applied from the PELTERIA property bag after both saves.
                SetExceptions(actActivity, pelteriaActivity.Properties);

                // As on insert, a BBID other than -1 marks the record "U" and copies back the ACT
                // ActivityId.
                if (pelteriaActivity.BBID != -1)
                {
                    pelteriaActivity.UpdateType = "U";
                    pelteriaActivity.ID = actActivity.ActivityId.ToString();
                }
            }
            catch (InvalidRecurringFieldException e)
            {
                log.Warn("Error setting activity recurring properties: " + e.Message);

                error = SyncErrorFactory.CreateSyncError();
                error.SyncStatus = SyncingStatus.Failed;
                error.Severity = SyncErrorSeverity.Error;
                error.Category = SyncErrorCategory.SettingActivityRecurringPropertiesFailed;
                error.ErrorMessage = e.Message;
                error.ClassName = "ACTSDKGateway";
                error.MethodName = "setActivityProperties";
                error.DatabaseName = CurrentDatabaseName;
                error.DBUserName = CurrentUserName;
            }
            catch (Exception e)
            {
                log.Warn("Error setting activity properties:" + e.Message);

                error = SyncErrorFactory.CreateSyncError();
                error.SyncStatus = SyncingStatus.Failed;
                error.Severity = SyncErrorSeverity.Error;
                error.Category = SyncErrorCategory.SettingActivityPropertiesFailed;
                error.ErrorMessage = e.Message;
                error.ClassName = "ACTSDKGateway";
                error.MethodName = "setActivityProperties";
                error.DatabaseName = CurrentDatabaseName;
                error.DBUserName = CurrentUserName;
            }
        }
        #endregion
        
        /// <summary>
        /// Marks the stored copy of a just-saved template as cleared for contactGuid and saves it;
        /// if the contact-scoped lookup finds nothing, nothing is cleared.
        /// </summary>
        private void ClearActivity(ActivityTemplate actActivityTemplate, string contactGuid)
        {
            Activity actActivity = null;
            actActivity = GetActActivityForContact(actActivityTemplate.ActivityId.ToString(), contactGuid);
            if (actActivity != null)
            {
                actActivity.IsCleared = true;
                actActivity.Update();
            }
        }
    }
}
