/*
 * Converts values between the ACT SDK and the PELTERIA domain model for opportunity fields,
 * contact phone numbers and activities, with most of the code given to activity recurrence. On the
 * read side, CreatePELTERIAActivity gathers an ACT activity into a Hashtable of string keys and
 * then calls GetActivityContactList, GetRecurringModelFields and GetExceptions; GetExceptions must
 * follow GetRecurringModelFields because it reads the "Recurring" key that method adds.
 * LoadPELTERIAActivity puts a Registry cache keyed by activity id in front of that build. On the
 * write side, SetRecurringModelFields and SetExceptions read the same keys from a PELTERIAActivity
 * and apply them to an ACT recurrence spec or exception list. Day of month and week of month
 * travel as single-bit masks, for example day 15 as 16384 and Third as 4, so the read side encodes
 * with powers of two and the write side decodes with a base-2 logarithm.
 */
namespace Norreren.PELTERIA.DBManager.ACTSDK
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Xml.XPath;
    using System.Data;
	using System.Diagnostics;

	using Act.Framework;
	using Act.Shared.Collections;
	using Act.Framework.Entities;
	using Act.Framework.MutableEntities;
	using Act.Framework.Activities;
	using Act.Framework.Phones;
	using Act.Framework.Contacts;
	using Act.Framework.Opportunities;

	using Norreren.Logging;
	using Norreren.PELTERIA.Shared;
	using Norreren.PELTERIA.DBSyncLog;
	using Norreren.PELTERIA.DomainModel;


	public partial class ACTSDKGateway : DBGateway
	{

        #region Conversion methods between MWare and ACT
        /// <summary>
        /// Reads one opportunity field as text. A null opportunity or a null or empty field name
        /// gives an empty string. Otherwise the field is looked up by the table
        /// GetOpportunityTableName finds, and a null value also gives an empty string. Date and
        /// time types go through GlobalUtils.ConvertToMWareDateFormat unless isSampleData is set,
        /// in which case the raw ToString text is returned. Every other type is returned as plain
        /// ToString text.
        /// </summary>
        private string GetPropertyForOpportunity(Opportunity actOpportunity, string dbFieldName, PELTERIADataType dataType, bool isSampleData)
        {
            if (actOpportunity == null ||
                dbFieldName == null || (String.Empty.Equals(dbFieldName)))
            {
                return String.Empty;
            }

            object i;
            string tableName;

            // I. Get the correct table name
            tableName = GetOpportunityTableName(dbFieldName);
            // An empty table name means no descriptor has this column. It is logged as missing
            // access and handled like a null value, so the caller gets an empty string.
            if (tableName.Equals(String.Empty))
            {
                // user doesn't have access to this field
                log.Warn("User doesn't have access to opp field: " + dbFieldName);
                i = null;
            }
            else
            {
                // The field is addressed by its qualified name: table T and column C give "T.C".
                i = actOpportunity.Fields[tableName + "." + dbFieldName, true];
            }

            if (i == null)
            {
                return String.Empty;
            }

            if (IsDateTimeField(dataType))
            {
                // Need to convert
                if (isSampleData)
                {
                    // Sample data keeps the SDK's own text, so no date conversion is attempted on
                    // it.
                    return i.ToString();
                }
                else
                {
                    return GlobalUtils.ConvertToMWareDateFormat(i.ToString());
                }
            }

            return i.ToString();
        }

        /// <summary>
        /// Scans the opportunity field descriptors for the first one whose ColumnName equals
        /// dbFieldName exactly (case-sensitive ==) and returns its TableName. It returns an empty
        /// string when none matches, which GetPropertyForOpportunity treats as no access. The
        /// descriptor array is fetched from the framework again on each call.
        /// </summary>
        private String GetOpportunityTableName(String dbFieldName)
        {
            MutableEntityFieldDescriptor[] fieldDescArr;
            fieldDescArr = PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptors();
            int i;
            for (i = 0; i < fieldDescArr.GetLength(0); i++)
            {
                if (dbFieldName == fieldDescArr[i].ColumnName)
                {
                    return fieldDescArr[i].TableName;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns the first contact column starting with "CUST_IsCreatedByPELTERIA", but only when the
        /// requested name also has that prefix. Otherwise, or if the lookup fails, it returns an
        /// empty string.
        /// </summary>
        private String GetIsCreatedByPELTERIAName(String dbFieldName)
        {
            try
            {
                ContactFieldDescriptor[] fieldDescArr;
                fieldDescArr = PELTERIAActFramework.Contacts.GetContactFieldDescriptors();
                int i;
                for (i = 0; i < fieldDescArr.GetLength(0); i++)
                {
                    // The dbFieldName test does not depend on i, so a name without the prefix
                    // walks every descriptor and falls through to the empty return. A null name
                    // throws here and is caught below, unless the descriptor array is empty.
                    if (dbFieldName.StartsWith("CUST_IsCreatedByPELTERIA") &&
                        fieldDescArr[i].ColumnName.StartsWith("CUST_IsCreatedByPELTERIA"))
                    {
                        return fieldDescArr[i].ColumnName;
                    }

                }
            }
            catch (Exception e)
            {
                log.Warn("\tCustom field IsCreatedByPELTERIA does not exist or: " + e.Message);
                // The customization field doesn't exist in DB
                return String.Empty;
            }

            return String.Empty;
        }

        /// <summary>
        /// Matches the six fixed contact phone column names with case-sensitive equality, so any
        /// other name, including a lowercase spelling, returns false. A null dbFieldName throws
        /// NullReferenceException, because Equals is called on it.
        /// </summary>
        private bool isPhoneNumberField(string dbFieldName)
        {
            if (dbFieldName.Equals("MOBILE_PHONE") ||
                dbFieldName.Equals("BUSINESS_PHONE") ||
                dbFieldName.Equals("HOME_PHONE") ||
                dbFieldName.Equals("FAX_PHONE") ||
                dbFieldName.Equals("PAGER_PHONE") ||
                dbFieldName.Equals("ALTERNATE_PHONE"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for PHONE. Unlike isPhoneNumberField, this decides by the PELTERIA data type
        /// instead of the column name.
        /// </summary>
        private bool IsPhoneField(PELTERIADataType dataType)
        {
            if (dataType.Equals(PELTERIADataType.PHONE))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for NUMBER. DECIMAL and CURRENCY are answered by IsDecimalField instead.
        /// </summary>
        private bool IsNumberField(PELTERIADataType dataType)
        {
            if (dataType.Equals(PELTERIADataType.NUMBER))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true for DECIMAL and CURRENCY alike, so a currency field is classed as a decimal
        /// one.
        /// </summary>
        private bool IsDecimalField(PELTERIADataType dataType)
        {
            if (dataType.Equals(PELTERIADataType.DECIMAL) ||
                dataType.Equals(PELTERIADataType.CURRENCY))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// DATE, DATETIME, TIME and TIMESTAMP all count as date/time. GetPropertyForOpportunity
        /// uses this to decide whether a value goes through the MWare date conversion.
        /// </summary>
        private bool IsDateTimeField(PELTERIADataType dataType)
        {
            if (dataType.Equals(PELTERIADataType.DATE) ||
                dataType.Equals(PELTERIADataType.DATETIME) ||
                dataType.Equals(PELTERIADataType.TIME) ||
                dataType.Equals(PELTERIADataType.TIMESTAMP))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for BOOLEAN.
        /// </summary>
        private bool IsBooleanField(PELTERIADataType dataType)
        {
            if (dataType.Equals(PELTERIADataType.BOOLEAN))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for MEMO.
        /// </summary>
        private bool IsMemoField(PELTERIADataType dataType)
        {
            if (dataType.Equals(PELTERIADataType.MEMO))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the PhoneNumber object stored in a contact's phone column. The descriptor is
        /// looked up by "table.column", with the table coming from GetTableName. Returns null when
        /// the contact has no value there. A non-null value of another type fails the cast with
        /// InvalidCastException.
        /// </summary>
        private PhoneNumber GetPhoneNumber(Contact actContact, String phoneFieldName)
        {
            String tableName;
            tableName = GetTableName(phoneFieldName);

            PhoneNumberFieldDescriptor phoneDesc;
            phoneDesc = PELTERIAActFramework.PhoneManager.GetPhoneNumberFieldDescriptor(tableName+"."+phoneFieldName);
            
            Object o;
            o = phoneDesc.GetValue(actContact);
            if (o == null)
            {
                return null;
            }
            else
            {
                return (PhoneNumber)o;
            }
        }

        /// <summary>
        /// Writes phone text into a contact's phone column and reuses the existing PhoneNumber
        /// object when there is one. PhoneNumberHelper is built from the new text first. If
        /// GetPhoneNumber finds nothing, Create makes a new object; otherwise Update is applied to
        /// the existing one. In both cases the result is then written back through the descriptor.
        /// </summary>
        private void SetPhoneNumber(Contact actContact, String phoneFieldName, String newPhoneNumber)
        {
            log.Debug("\tSet PhoneNumber");

            String tableName;
            tableName = GetTableName(phoneFieldName);

            PhoneNumberFieldDescriptor phoneDesc;
            // Builds the same descriptor key as GetPhoneNumber, so the read and the write address
            // one column.
            phoneDesc = PELTERIAActFramework.PhoneManager.GetPhoneNumberFieldDescriptor(tableName+"."+phoneFieldName);

            PhoneNumberHelper act_DeviceContactPELTERIAPhone;
            act_DeviceContactPELTERIAPhone = new PhoneNumberHelper(newPhoneNumber, PELTERIAActFramework.PhoneManager);
            
            PhoneNumber phone;
            phone = GetPhoneNumber(actContact, phoneFieldName);
            if (phone == null)
            {
                phone = act_DeviceContactPELTERIAPhone.Create();
            }
            else
            {
                act_DeviceContactPELTERIAPhone.Update(phone);
            }

            phoneDesc.SetValue(actContact, phone);
        }
        #endregion Conversion methods between MWare and ACT

        /// <summary>
        /// Returns false for every activity id, so this gateway never reports an activity as
        /// deleted.
        /// </summary>
        public override bool IsActivityDeleted(String activityGuid)
        {
            return false;
        }
        #region Activity-related methods

        /// <summary>
        /// The cache is keyed by ActivityId, so later calls return the first object built. A null
        /// from CreatePELTERIAActivity is passed straight to addPELTERIAActivity.
        /// </summary>
        private PELTERIAActivity LoadPELTERIAActivity(Activity actActivity, AccountTypeName accTypeName)
        {
            PELTERIAActivity pelteriaActivity;
            // ActivityId is read before any null check, so actActivity must not be null here.
            // CreatePELTERIAActivity's own null test is therefore never reached from this path.
            pelteriaActivity = Registry.getPELTERIAActivity(actActivity.ActivityId.ToString());
            if (pelteriaActivity == null)
            {
                pelteriaActivity = CreatePELTERIAActivity(actActivity, accTypeName);
                Registry.addPELTERIAActivity(pelteriaActivity);
            }
            return pelteriaActivity;
        }

        /**
         * Creating an PELTERIAActivity from an ACT SDK Activity
         * */
        private PELTERIAActivity CreatePELTERIAActivity(Activity actActivity, AccountTypeName accTypeName)
        {
            Object i;
            bool flag = false;
            String etime = String.Empty;
            String duration = String.Empty;
            String scheduledForId = String.Empty;
            // Hashtable.Add throws on a repeated key, so each key may be added once. A duplicate,
            // including one added by the helpers below, ends in the catch and makes the method
            // return null.
            Hashtable activityValues = new Hashtable();
            PELTERIAActivity pelteriaActivity;

            SyncError error = null;

            try
            {

            if (actActivity == null)
            {
                return null;
            }

            // I. Process general attributes
            // I.1 ID
            i = actActivity.ActivityId;
            activityValues.Add("ID", i.ToString());
            // I.2 CTime
            i = actActivity.CreateDate;
            activityValues.Add("CTime", i.ToString());
            // I.3 ETime
            i = actActivity.EditDate;
            if (i != null)
            {
                etime = i.ToString();
                activityValues.Add("ETime", etime);
            }
            else
            {
                Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("error.invalid.etime.activity");
                // Without an edit date, ETime gets the current local time. The local etime stays
                // empty in this case, so "MTime" is later written as an empty string.
                activityValues.Add("ETime", DateTime.Now.ToString());
                log.Debug("\tInvalid ETime field value for activity: " + actActivity.Regarding);
            }
            // I.4 StartTime
            i = actActivity.StartTime;
            activityValues.Add("StartTime", i.ToString());
            // I.5 DurationMins
            DateTime start = actActivity.StartTime;
            DateTime end = actActivity.EndTime;
            // Duration is the whole span in minutes, formatted with the current culture: 09:00 to
            // 10:30 gives "90", and a 30-second span gives "0.5". An end before the start is
            // treated as invalid and stored as "0".
            if (end.CompareTo(start) >= 0)
            {
                duration = (end.Subtract(start)).TotalMinutes.ToString();
            }
            else // Invalid time
            {
                duration = "0";
            }
            activityValues.Add("DurationMins", duration);
            // I.6 Timeless
            i = actActivity.IsTimeless;
            // Boolean values are stored as their ToString text, "True" or "False".
            activityValues.Add("Timeless", i.ToString());
            // I.7 Type
            i = actActivity.TypeName;
            activityValues.Add("Type", i.ToString());
            // I.8 AlarmOn
            i = actActivity.IsAlarmed;
            activityValues.Add("AlarmOn", i.ToString());
            // I.9 Cleared
            flag = actActivity.IsCleared;
            activityValues.Add("Cleared", flag.ToString());
            // I.10 Details
            i = actActivity.Details;
            // Details is added only when present, and it is stored as the object itself rather
            // than as text. Readers must not assume a string, and a missing Details leaves no key
            // at all.
            if (i != null)
            {
                activityValues.Add("Details", i);
            }
            // I.11 MTime
            activityValues.Add("MTime", etime);
            // I.12 LeadTimeMins
            i = actActivity.LeadMinutes;
            activityValues.Add("LeadTimeMins", i.ToString());
            // I.13 Priority
            log.Debug("Priority - AccType name is: " + accTypeName);
            // Priority is collected only for these seven account types. For any other type the key
            // is absent rather than empty.
            if (accTypeName.Equals(AccountTypeName.NOTE) ||
                accTypeName.Equals(AccountTypeName.OPPORTUNITY) ||
                accTypeName.Equals(AccountTypeName.QUOTE) ||
                accTypeName.Equals(AccountTypeName.SALESLEAD) ||
                accTypeName.Equals(AccountTypeName.APPOINTMENT) ||
                accTypeName.Equals(AccountTypeName.TASK) ||
                accTypeName.Equals(AccountTypeName.UPLOAD))
            {
                i = actActivity.PriorityName;
                activityValues.Add("Priority", i.ToString());
            }

            // I.14 Public
            i = actActivity.IsPrivate;
            // The domain model stores visibility as Public, so the ACT IsPrivate flag is negated:
            // a private activity gives "False".
            activityValues.Add("Public", (!actActivity.IsPrivate).ToString());
            // I.15 Regarding
            i = actActivity.Regarding;
            // A missing Regarding or Location is stored as an empty string, so both keys are
            // present on every activity this method builds.
            if (i != null)
            {
                activityValues.Add("Regarding", i.ToString());
            }
            else
            {
                activityValues.Add("Regarding", "");
            }
            // I.16 Location
            i = actActivity.Location;
            if (i != null)
            {
                activityValues.Add("Location", i.ToString());
            }
            else
            {
                activityValues.Add("Location", "");
            }

            // I.17. ScheduledFor, this might be an issue, since this is a contact reference
            Contact contact;
            // ScheduledFor and ScheduledBy are names in ACT. Each is resolved through
            // GetActContactByName and stored as that contact's ID text, or as an empty string when
            // no contact is found. The same local variable carries both results in turn.
            contact = GetActContactByName(actActivity.ScheduledFor);
            if (contact != null)
            {
                scheduledForId = contact.ID.ToString();
            }
            else
            {
                scheduledForId = "";
            }
            activityValues.Add("ScheduledFor", scheduledForId);
            // I.18. ScheduledBy, this might be an issue, since this is a contact reference
            contact = GetActContactByName(actActivity.ScheduledBy);
            if (contact != null)
            {
                scheduledForId = contact.ID.ToString();
            }
            else
            {
                scheduledForId = "";
            }
            activityValues.Add("ScheduledBy", scheduledForId);

            // II. Get the activity contacts list
            GetActivityContactList(actActivity, activityValues);

            // III. Get the recurring fields
            GetRecurringModelFields(actActivity, activityValues);

            // IV. Get the exceptions
            GetExceptions(actActivity, activityValues);

            }
            catch (Exception e)
            {
                // actActivity is non-null here, because the null case returns before any work
                // starts. The partly filled table is dropped and the caller receives null.
                log.Error(String.Format("Creating HHCACtivity failed: {0}; Error is: {1}",
                    actActivity.Regarding,
                    e.Message), e);
                // The failure is described as a FAILED, MODERATE SyncError that carries the
                // current database and user names.
                error = SyncErrorFactory.CreateSyncError();
                error.SyncStatus = SyncingStatus.FAILED;
                error.Severity = SyncErrorSeverity.MODERATE;
                error.Category = SyncErrorCategory.FAILED_TO_CREATE_PELTERIA_ACTIVITY;
                error.ErrorMessage = e.Message;
                error.ClassName = "ACTSDKGateway";
                error.MethodName = "CreatePELTERIAActivity";
                error.DatabaseName = CurrentDatabaseName;
                error.DBUserName = CurrentUserName;

                return null;
            }

            // Reached only when every step above has succeeded.
            pelteriaActivity = new PELTERIAActivity(activityValues);
            return pelteriaActivity;
        }

        /// <summary>
        /// Collects the Key of each ActivityContacts entry into "ContactList". When
        /// ActivityContacts is null the method returns before adding the key, so "ContactList" can
        /// be absent. Only the first 1000 keys are kept: with 1200 contacts the loop still runs
        /// 1200 times, but the list holds 1000.
        /// </summary>
        private void GetActivityContactList(Activity actActivity, Hashtable properties)
        {
            ArrayList contactList = new ArrayList();
            if (actActivity.ActivityContacts == null) return;
            for (int i=0; i<actActivity.ActivityContacts.Count; i++)
            {
                if (i < 1000)
                    contactList.Add(actActivity.ActivityContacts[i].Key);
            }
            properties.Add("ContactList", contactList);
        }

        /// <summary>
        /// Copies the domain activity's exception dates to the ACT activity for one contact.
        /// HasExceptions runs first, so the contact's activity is looked up only when there are
        /// dates to write. The Activity is found by the template's ActivityId and contactGuid, then
        /// handed to SetExceptions, which takes an ActivityTemplate.
        /// </summary>
        private void SetActivityExceptions(ActivityTemplate actActivityTemplate, PELTERIAActivity pelteriaActivity, String contactGuid)
        {
            Activity actActivity = null;
            if (HasExceptions(actActivityTemplate, pelteriaActivity.Properties) == false)
            {
                return;
            }
            actActivity = GetActActivityForContact(actActivityTemplate.ActivityId.ToString(), contactGuid);
            SetExceptions(actActivity, pelteriaActivity.Properties);
        }

        /// <summary>
        /// Writes the stored exception dates back to ACT for a recurring activity. Nothing happens
        /// when "Recurring" is missing or "None", or when "Exceptions" is missing or empty.
        /// Failures, including a list entry that is not a DateTime, are logged as a warning and
        /// described in a SyncError. The method then returns normally, so the caller sees no
        /// exception.
        /// </summary>
        private void SetExceptions(ActivityTemplate actActivity, Hashtable properties)
        {
            String recurring = "";
            Object i;
            ArrayList exceptionList = null;
            ArrayList uniqueExceptionList = new ArrayList();
            SyncError error = null;
            DateTime[] exceptionDates;

            try
            {

            // Setting activity exceptions
            i = properties["Recurring"];
            if (i == null)
            {
                return;
            }
            recurring = (String)i;

            if (recurring != "None")
            {
                i = properties["Exceptions"];
                if (i == null)
                {
                    return;
                }

                exceptionList = (ArrayList)i;
                if (exceptionList.Count == 0)
                {
                    return;
                }

                // Get rid of duplicate exceptions
                for (int exceptionIndex = 0; exceptionIndex < exceptionList.Count; exceptionIndex++)
                {
                    // ArrayList.Contains compares with Equals, so equal boxed DateTime values are
                    // dropped and first-seen order is kept: [A, B, A] becomes [A, B].
                    if (!uniqueExceptionList.Contains(exceptionList[exceptionIndex]))
                        uniqueExceptionList.Add(exceptionList[exceptionIndex]);
                }

                // Convert to an array of dates
                exceptionDates = new DateTime[uniqueExceptionList.Count];
                for (int exceptionIndex = 0; exceptionIndex < uniqueExceptionList.Count; exceptionIndex++)
                {
                    // Each element is unboxed as DateTime. Any other type throws
                    // InvalidCastException and goes to the catch, so no dates are written.
                    exceptionDates[exceptionIndex] = (DateTime)uniqueExceptionList[exceptionIndex];
                }
                DateTime[] addedExceptions = new DateTime[0];
                StatusException[] addedStatusExceptions = new StatusException[0];

                // The unique dates go in the third date argument. The other two date arguments
                // share one empty array, and the status-exception array is also empty.
                PELTERIAActFramework.Activities.SetActivityExceptions(
                    (IActivity)actActivity,
                    addedExceptions,
                    addedExceptions,
                    exceptionDates,
                    addedStatusExceptions);
            }

            }
            catch (Exception e)
            {
                log.Warn("Setting activity exceptions failed: " + e.Message);
                error = SyncErrorFactory.CreateSyncError();
                error.SyncStatus = SyncingStatus.FAILED;
                error.Severity = SyncErrorSeverity.MODERATE;
                error.Category = SyncErrorCategory.FAILED_TO_SET_ACTIVITY_EXCEPTIONS;
                error.ErrorMessage = e.Message;
                error.ClassName = "ACTSDKGateway";
                error.MethodName = "SetExceptions";
                error.DatabaseName = CurrentDatabaseName;
                error.DBUserName = CurrentUserName;
            }

        }

        /// <summary>
        /// Runs the same guards as SetExceptions without writing anything. It returns true only
        /// when "Recurring" is present and not "None" and "Exceptions" is a non-empty ArrayList. A
        /// "Recurring" value that is not a string, or an "Exceptions" value that is not an
        /// ArrayList, throws InvalidCastException, which this method does not catch.
        /// </summary>
        private bool HasExceptions(ActivityTemplate actActivity, Hashtable properties)
        {
            // Setting activity exceptions
            String recurring = "";
            Object i;

            i = properties["Recurring"];
            if (i == null)
            {
                return false;
            }
            recurring = (String)i;

            ArrayList exceptionList = null;
            if (recurring != "None")
            {
                i = properties["Exceptions"];
                if (i == null)
                {
                    return false;
                }

                exceptionList = (ArrayList)i;
                if (exceptionList.Count == 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read-side twin of SetExceptions: for a recurring activity, puts its exception dates into
        /// "Exceptions" as an ArrayList of DateTime.
        /// </summary>
        private void GetExceptions(Activity actActivity, Hashtable properties)
        {
            // A missing "Recurring" key casts to null, which is not "None", so the dates are still
            // fetched. An unmapped period arrives as an empty string and has the same effect. Add
            // throws if "Exceptions" is already in the table.
            if ((String)properties["Recurring"] == "None")
            {
                return;
            }
            DateTime[] exceptionDates = PELTERIAActFramework.Activities.GetActivityExceptions((IActivity)actActivity);
            properties.Add("Exceptions", new ArrayList(exceptionDates));
        }

        // Get the recurring model fields
        private void GetRecurringModelFields(Activity actActivity, Hashtable properties)
        {
            String recurring;
            String freq;
            Object i;

            int dow = 0;
            int wom = 0;
            int dom = 0;
            int moy = 0;

            // I. Get the recurring field
            recurring = getMWareRecurrencePeriod(actActivity.RecurPeriod);
            properties.Add("Recurring", recurring);

            // EndTime is added only for a recurring, non-endless activity, as RecurEndDate text in
            // the current culture. SetRecurringModelFields parses it back with DateTime.Parse.
            if (actActivity.RecurPeriod != ActivityRecurPeriod.None &&
                actActivity.IsRecurEndless == false)
            {
                i = actActivity.RecurEndDate;
                properties.Add("EndTime", i.ToString());
            }

            // II. Get the frequency
            i = actActivity.RecurFreq;
            freq = i.ToString();
            properties.Add("Frequency", freq);

            // III. Get the DOW, WOM, DOM, MOY fields, depends on the recurring model
            switch (actActivity.RecurPeriod)
            {
                // III.1. The None or Daily case
                // DOW (1...7), WOM (none = 0), DOM (none = 0), MOY (none = 0)
                // 62 = 2^1 + 2^2 + 2^3 + 2^4 + 2^5 = Monday through Friday
                case ActivityRecurPeriod.None:
                // Only the typed-day form sets dow: AllDays gives 0 and WeekDay gives 62. Any
                // other RecurDay or day type leaves dow at 0. On the write side every dow other
                // than 62 becomes AllDays, so 0 comes back as AllDays.
                case ActivityRecurPeriod.Daily:
                    if (actActivity.RecurDayType == ActivityRecurDayType.TypedDay)
                    {
                        if (actActivity.RecurDay == (int)ActivityRecurTypedDay.AllDays)
                        {
                            dow = 0;
                        }
                        if (actActivity.RecurDay == (int)ActivityRecurTypedDay.WeekDay)
                        {
                            dow = 62;
                        }
                        wom = 0;
                        dom = 0;
                    }
                    break;

                // III.2. The Weekly case
                // DOW [ACT: (1..7) MWare (1..127) ], WOM (none = 0), DOM (none = 0), MOY (none = 0)
                // ACT uses the same mapping as MWare, sweet
                case ActivityRecurPeriod.Weekly:
                    // RecurDay is copied unchanged as the DOW mask.
                    dow = actActivity.RecurDay;
                    wom = 0;
                    dom = 0;
                    break;

                // III.3. The Monthly case
                case ActivityRecurPeriod.Monthly:
                    // Case a. DOM
                    // DOW (none = 0), WOM (none = 0), DOM [ACT: (1..31), MWare same], MOY (none = 0)
                    if (actActivity.RecurDayType == ActivityRecurDayType.Day)
                    {
                        dow = 0;
                        wom = 0;
                        // The day number becomes a single bit: day 1 gives 1, day 15 gives 2^14 =
                        // 16384, and day 31 gives 2^30 = 1073741824, which still fits in int.
                        // SetRecurringModelFields recovers the day with a base-2 logarithm.
                        dom = (int)Math.Pow(2, actActivity.RecurDay - 1);
                    }
                    // Case b. DOW, WOM
                    // DOW [ACT (1..7) MWARE (1..62/65/127) 62 = WeekDays, 65 = WeekEnds, 127 = Every Day],
                    // WOM [ACT (1..5) MWARE (1,2,4,8,16), same as First, Second, Third, Fourth, Last], DOM (none =0), MOY (none = 0)
                    if (actActivity.RecurDayType == ActivityRecurDayType.Weekday)
                    {
                        dow = actActivity.RecurDay;
                        // Week of month comes from the modifier as a bit, so Second gives 2 and
                        // Last gives 16.
                        wom = getWeekOfMonth(actActivity.RecurSpec);
                        dom = 0;
                    }
                    // Case c. DOW, WOM
                    // DOW [ACT 1..3, MWARE = 2, 3, 1] 1, 2, 3 = AllDays, WeekDays, WeekEnds ,
                    // WOM [ACT (1..5) MWARE (1,2,4,8,16), same as First, Second, Third, Fourth, Last], DOM (none =0), MOY (none = 0)
                    if (actActivity.RecurDayType == ActivityRecurDayType.TypedDay)
                    {
                        // 62, 65 and 127 are masks: 65 = 2^0 + 2^6, and 127 = 2^0 + ... + 2^6,
                        // which sets all seven bits. A RecurDay that matches none of the three
                        // leaves dow at 0.
                        if (actActivity.RecurDay == (int)ActivityRecurTypedDay.WeekDay)
                        {
                            dow = 62;
                        }
                        if (actActivity.RecurDay == (int)ActivityRecurTypedDay.WeekEnd)
                        {
                            dow = 65;
                        }
                        if (actActivity.RecurDay == (int)ActivityRecurTypedDay.AllDays)
                        {
                            dow = 127;
                        }
                        wom = getWeekOfMonth(actActivity.RecurSpec);
                        dom = 0;
                    }
                    break;

                // III.4. The Yearly case
                case ActivityRecurPeriod.Yearly:
                    // Case a. DOM, MOY
                    // DOW (none = 0), WOM (none =0), DOM [ACT: (1..31), MWare same], MOY [ACT: (1..12) matches MWare, Jan=1...Dec=12]
                    if (actActivity.RecurDayType == ActivityRecurDayType.Day)
                    {
                        dow = 0;
                        wom = 0;
                        // Uses the same single-bit day encoding as the monthly case, and moy is
                        // RecurMonth unchanged.
                        dom = (int)Math.Pow(2, actActivity.RecurDay - 1);
                        moy = actActivity.RecurMonth;
                    }
                    // Case b. DOW, WOM, MOY
                    // DOW [ACT (1..7) MWare (1..62/65/127)],
                    // WOM [ACT (1..5) MWare (1,2,4,8,16) same as First, Second, Third, Fourth, Last, DOM (none =0),
                    // MOY [ACT (1..12) MWare (1..12) Jan..Dec]
                    if (actActivity.RecurDayType == ActivityRecurDayType.Weekday)
                    {
                        dow = actActivity.RecurDay;
                        wom = getWeekOfMonth(actActivity.RecurSpec);
                        dom = 0;
                        moy = actActivity.RecurMonth;
                    }
                    // Case c. DOW, WOM, MOY
                    // DOW [ACT (1..3) AllDays, WeekDays, WeekEnds, MWare (1..127) 2, 3, 1],
                    // WOM [ACT (1..5) MWare (1,2,4,8,16) same as First, Second, Third, Fourth, Last, DOM (none =0),
                    // MOY [ACT (1..12) MWare (1..12) Jan..Dec]
                    if (actActivity.RecurDayType == ActivityRecurDayType.TypedDay)
                    {
                        // Uses the same typed-day masks as the monthly case, with the month copied
                        // from RecurMonth.
                        if (actActivity.RecurDay == (int)ActivityRecurTypedDay.WeekDay)
                        {
                            dow = 62;
                        }
                        if (actActivity.RecurDay == (int)ActivityRecurTypedDay.WeekEnd)
                        {
                            dow = 65;
                        }
                        if (actActivity.RecurDay == (int)ActivityRecurTypedDay.AllDays)
                        {
                            dow = 127;
                        }
                        wom = getWeekOfMonth(actActivity.RecurSpec);
                        dom = 0;
                        moy = actActivity.RecurMonth;
                    }
                    break;
            }

            // Set the properties
            properties.Add("DOW", dow.ToString());
            // All four values are stored as decimal text, so a month-day bit such as 16384 travels
            // as "16384".
            properties.Add("WOM", wom.ToString());
            properties.Add("DOM", dom.ToString());
            properties.Add("MOY", moy.ToString());
        }


        /// <summary>
        /// Applies the domain activity's recurrence to an ACT recurrence spec. actActivity is cast
        /// to ActivityTemplate when isNewActivity is set and to Activity otherwise, so passing the
        /// other type throws InvalidCastException. A null or "None" Recurring value returns without
        /// touching the spec. Invalid DOW or DOM values, and a yearly frequency that is 0 or
        /// missing, throw InvalidRecurringFieldException, which is not caught here.
        /// </summary>
        private void SetRecurringModelFields(Object actActivity, PELTERIAActivity pelteriaActivity, bool isNewActivity, AccountTypeName accTypeName)
        {
            String endTime;

            // The following variables should always be initialized
            // to the NONE type
            string recurring = "";
            int dow = 0;
            int wom = 0;
            int dom = 0;
            int moy = 0;
            int freq = 0;

            DateTime actStartTime;
            DateTime actEndTime;

            Activity act = null;
            ActivityTemplate actTemplate = null;
            ActivityRecurPeriod actRecurPeriod;
            ActivityRecurSpec actRecurSpec = null;

            // I. Get the recurring field
            recurring = pelteriaActivity.getString("Recurring");
            if (recurring == null)
            {
                return;
            }

            if (recurring != "None")
            {

                // II. Get the DOW, WOM, DOM, MOY fields
                dow = pelteriaActivity.getInt("DOW");
                // A -1 from getInt is treated as 0, the "none" value, for each of DOW, DOM, WOM
                // and MOY.
                if (dow == -1)
                {
                    dow = 0;
                }

                dom = pelteriaActivity.getInt("DOM");
                if (dom == -1)
                {
                    dom = 0;
                }

                wom = pelteriaActivity.getInt("WOM");
                if (wom == -1)
                {
                    wom = 0;
                }

                moy = pelteriaActivity.getInt("MOY");
                if (moy == -1)
                {
                    moy = 0;
                }

                // Map the recurring model from MWare to ACT
                actRecurPeriod = getACTRecurrencePeriod(recurring);
                if (isNewActivity)
                {
                    actTemplate = (ActivityTemplate)actActivity;
                    actStartTime = actTemplate.StartTime;
                    actEndTime = actTemplate.EndTime;
                    actRecurSpec = actTemplate.RecurSpec;
                }
                else
                {
                    act = (Activity)actActivity;
                    actStartTime = act.StartTime;
                    actEndTime = act.EndTime;
                    actRecurSpec = act.RecurSpec;
                }

                // The period is assigned only when it differs from the spec's current period.
                if (actRecurSpec.Period != actRecurPeriod)
                {
                    actRecurSpec.Period = actRecurPeriod;
                }

                // III. Set the end time
                endTime = pelteriaActivity.getString("EndTime");
                DateTime endDate;
                if (endTime != null)
                {
                    // DateTime.Parse follows the current culture and throws FormatException on
                    // text it cannot parse. Nothing here catches it.
                    endDate = DateTime.Parse(endTime);
                    // An end date equal to the spec's current one, or equal to
                    // MAX_SMALL_DATE_TIME, leaves the spec alone.
                    if ((actRecurSpec.EndDate != endDate)
                        && endDate != PELTERIAActFramework.Activities.MAX_SMALL_DATE_TIME)
                    {
                        // An end date at or after the activity's own end time is applied directly.
                        // An earlier one is still applied for non-daily series, but a Daily series
                        // instead ends one day after the activity's end: an activity ending at
                        // 10:00 gives an end at 10:00 the next day. Both branches clear IsEndless.
                        if (endDate.CompareTo(actEndTime) >= 0)
                        {
                            actRecurSpec.IsEndless = false;
                            actRecurSpec.EndDate = endDate;
                        }
                        else
                        {
                            actRecurSpec.IsEndless = false;
                            if (recurring != "Daily")
                            {
                                actRecurSpec.EndDate = endDate;
                            }
                            else
                            {
                                actRecurSpec.EndDate = actEndTime.AddDays(1);
                            }
                        } // End of if the endDate > actEndTime
                    }      // End of if actEndDAte != endDate...
                } // End of if endTime != null

                // IV. Set the frequency
                freq = pelteriaActivity.getInt("Frequency");
                // A -1 frequency is ignored. Yearly frequencies are skipped here because the
                // Yearly case below divides them by 12 before setting them.
                if (freq != -1)
                {
                    if (recurring != "Yearly")
                    {
                        if (actRecurSpec.Frequency != freq)
                        {
                            actRecurSpec.Frequency = freq;
                        }
                    }
                }

                // V. Set the values for all possible recurring models
                switch (recurring)
                {
                    // None or Daily
                    // DOW (1...7), WOM (none = 0), DOM (none = 0), MOY (none = 0)
                    // 62 = 2^1 + 2^2 + 2^3 + 2^4 + 2^5 = Monday through Friday
                    case "Daily":
                        // Daily always uses typed days. A DOW of exactly 62 gives WeekDay, and
                        // every other value, including 0, gives AllDays. Month is reset to 0.
                        actRecurSpec.Modifier = ActivityRecurModifier.None;
                        actRecurSpec.DayType = ActivityRecurDayType.TypedDay;
                        if (dow != 62)
                        {
                            actRecurSpec.Day = new ActivityRecurDay(ActivityRecurTypedDay.AllDays);
                        }
                        else
                        {
                            actRecurSpec.Day = new ActivityRecurDay(ActivityRecurTypedDay.WeekDay);
                        }
                        actRecurSpec.Month = 0;
                        break;

                    // Weekly
                    // DOW [ACT: (1..7) MWare (1..127) ], WOM (none = 0), DOM (none = 0), MOY (none = 0)
                    // ACT uses the same mapping as MWare, sweet
                    case "Weekly":
                        // Nothing changes when the spec already holds this DOW. Otherwise the
                        // value must pass isValidDayOfWeek, or the method throws.
                        if (actRecurSpec.Day.DayAsInt != dow)
                        {
                            if (isValidDayOfWeek(dow, recurring) == true)
                            {
                                actRecurSpec.Modifier = ActivityRecurModifier.None;
                                actRecurSpec.DayType = ActivityRecurDayType.Weekday;
                                actRecurSpec.Day = new ActivityRecurDay(dow, true);
                            }
                            else
                            {
                                log.Warn("Setting activity recurring fields failed: DOW has a wrong value!");
                                throw new InvalidRecurringFieldException("DOW has a wrong value!");
                            }
                        }
                        break;

                    // Monthly
                    case "Monthly":
                        // Case a. DOM
                        // DOW (none = 0), WOM (none = 0), DOM [ACT: (1..31), MWare same], MOY (none = 0)
                        if (dom != 0)
                        {
                            // dom is the single-bit mask from GetRecurringModelFields, and it must
                            // pass isValidDayOfMonth before it is decoded.
                            if (isValidDayOfMonth(dom) == true)
                            {
                                // Decodes the bit back to a day number as round(log2(dom)) + 1:
                                // 16384 gives 14 + 1 = 15, and 1 gives 0 + 1 = 1. Adding 0.5
                                // before Floor rounds to the nearest integer, which absorbs small
                                // floating-point error from Math.Log.
                                dom = (int)(Math.Floor(Math.Log(dom, 2) + 0.5) + 1);
                                if (actRecurSpec.Day.DayAsInt != dom)
                                {
                                    actRecurSpec.Modifier = ActivityRecurModifier.None;
                                    actRecurSpec.DayType = ActivityRecurDayType.Day;
                                    actRecurSpec.Day = new ActivityRecurDay(dom);
                                }
                            }
                            else
                            {
                                log.Warn("Setting activity recurring fields failed: DOM has a wrong value!");
                                throw new InvalidRecurringFieldException("DOM has a wrong value!");
                            }
                        }
                        // Case b. DOW, WOM
                        // DOW [ACT (1..7) MWARE (1..62/65/127) 62 = WeekDays, 65 = WeekEnds, 127 = Every Day],
                        // WOM [ACT (1..5) MWARE (1,2,4,8,16), same as First, Second, Third, Fourth, Last], DOM (none =0), MOY (none = 0)
                        else if (dow != 0)
                        {
                            // With no month day, a non-zero DOW selects the week-of-month form.
                            // The modifier comes from wom through getModifier. The masks 62, 65
                            // and 127 map back to WeekDay, WeekEnd and AllDays, and any other mask
                            // goes to ActivityRecurDay(dow, true).
                            if (isValidDayOfWeek(dow, recurring) == true)
                            {
                                actRecurSpec.Modifier = getModifier(wom);
                                if (actRecurSpec.Day.DayAsInt != dow)
                                {
                                    if (dow == 62)
                                    {
                                        actRecurSpec.Day = new ActivityRecurDay(ActivityRecurTypedDay.WeekDay);
                                    }
                                    else if (dow == 65)
                                    {
                                        actRecurSpec.Day = new ActivityRecurDay(ActivityRecurTypedDay.WeekEnd);
                                    }
                                    else if (dow == 127)
                                    {
                                        actRecurSpec.Day = new ActivityRecurDay(ActivityRecurTypedDay.AllDays);
                                    }
                                    else
                                    {
                                        actRecurSpec.Day = new ActivityRecurDay(dow, true);
                                    }
                                }
                            }
                            else
                            {
                                log.Warn("Setting activity recurring fields failed: DOW has a wrong value!");
                                throw new InvalidRecurringFieldException("DOW has a wrong value!");
                            }
                        }
                        else
                        {
                            // With neither DOM nor DOW given, the series repeats on the start
                            // date's day of the month, so a start on the 9th gives day 9.
                            actRecurSpec.Modifier = ActivityRecurModifier.None;
                            actRecurSpec.DayType = ActivityRecurDayType.Day;
                            dom = actStartTime.Day;
                            if (actRecurSpec.Day.DayAsInt != dom)
                            {
                                actRecurSpec.Day = new ActivityRecurDay(dom);
                            }
                        }
                        break;

                    // Yearly
                    case "Yearly":
                        // Case a. DOM, MOY
                        // DOW (none = 0), WOM (none =0), DOM [ACT: (1..31), MWare same], MOY [ACT: (1..12) matches MWare, Jan=1...Dec=12]
                        if (dom != 0)
                        {
                            // The month is taken from the activity's start time, as in the other
                            // yearly branches.
                            if (isValidDayOfMonth(dom) == true)
                            {
                                actRecurSpec.Modifier = ActivityRecurModifier.None;
                                actRecurSpec.DayType = ActivityRecurDayType.Day;
                                dom = (int)(Math.Floor(Math.Log(dom, 2) + 0.5) + 1);
                                if (actRecurSpec.Day.DayAsInt != dom)
                                {
                                    actRecurSpec.Day = new ActivityRecurDay(dom);
                                }
                                actRecurSpec.Month = actStartTime.Month;
                            }
                            else
                            {
                                log.Warn("Setting activity recurring fields failed: DOM has a wrong value!");
                                throw new InvalidRecurringFieldException("DOM has a wrong value!");
                            }
                        }
                        // Case b. DOW, WOM, MOY
                        // DOW [ACT (1..7) MWare (1..62/65/127)],
                        // WOM [ACT (1..5) MWare (1,2,4,8,16) same as First, Second, Third, Fourth, Last, DOM (none =0),
                        // MOY [ACT (1..12) MWare (1..12) Jan..Dec]
                        else if (dow != 0 && wom != 0)
                        {
                            // Both DOW and WOM must be non-zero for the week-of-month form. With
                            // only one of them set, the last branch is used instead.
                            if (isValidDayOfWeek(dow, recurring) == true)
                            {
                                actRecurSpec.Modifier = getModifier(wom);
                                if (actRecurSpec.Day.DayAsInt != dow)
                                {
                                    if (dow == 62)
                                    {
                                        actRecurSpec.Day = new ActivityRecurDay(ActivityRecurTypedDay.WeekDay);
                                    }
                                    else if (dow == 65)
                                    {
                                        actRecurSpec.Day = new ActivityRecurDay(ActivityRecurTypedDay.WeekEnd);
                                    }
                                    else if (dow == 127)
                                    {
                                        actRecurSpec.Day = new ActivityRecurDay(ActivityRecurTypedDay.AllDays);
                                    }
                                    else
                                    {
                                        actRecurSpec.Day = new ActivityRecurDay(dow, true);
                                    }
                                }
                                actRecurSpec.Month = actStartTime.Month;
                            }
                            else
                            {
                                log.Warn("Setting activity recurring fields failed: DOW has a wrong value!");
                                throw new InvalidRecurringFieldException("DOW has a wrong value!");
                            }
                        }
                        else
                        {
                            // Adjust the frequency since ACT uses months instead of years
                            if (freq != -1)
                            {
                                // This is integer division: a frequency of 24 becomes 2 here, and
                                // 6 becomes 0.
                                freq = freq / 12;
                                actRecurSpec.Frequency = freq;
                            }

                            actRecurSpec.Modifier = ActivityRecurModifier.None;
                            actRecurSpec.DayType = ActivityRecurDayType.Day;

                            dom = actStartTime.Day;
                            if (actRecurSpec.Day.DayAsInt != dom)
                            {
                                actRecurSpec.Day = new ActivityRecurDay(dom);
                            }
                            actRecurSpec.Month = actStartTime.Month;
                        }

                        // Every yearly path ends here. A frequency divisible by 12 is divided
                        // again, any other value is kept, and 0 or a missing (-1) frequency
                        // throws. With DOM set, 24 becomes 2. In the fallback branch, 24 is
                        // already 2 and stays 2, 12 becomes 1 and stays 1, and 6 becomes 0 and
                        // throws.
                        if (freq != -1)
                        {
                            if ((freq % 12) == 0)
                            {
                                freq = freq / 12;
                            }
                            else
                            {
                                freq = freq;
                            } 

                            if (freq == 0)
                            {
                                throw new InvalidRecurringFieldException("Frequency has a wrong value!");
                            }
                            else
                            {
                                actRecurSpec.Frequency = freq;
                            }
                        }
                        else
                        {
                            throw new InvalidRecurringFieldException("Frequency has a wrong value!");
                        }
                        break;
                    // Unrecognised Recurring text matches no case. getACTRecurrencePeriod has
                    // already turned it into None, so only the period, end date and frequency
                    // steps above apply.
                    default:
                        break;
                } // End of switch
            }
        }


        /// <summary>
        /// Maps ACT's five recurrence periods to the names stored under "Recurring". Any other
        /// value gives an empty string, which is neither "None" nor a recognised period on the
        /// write side.
        /// </summary>
        private String getMWareRecurrencePeriod(ActivityRecurPeriod recurPeriod)
        {

            String recurrence = "";

            switch (recurPeriod)
            {
                case ActivityRecurPeriod.None:
                    recurrence = "None";
                    break;
                case ActivityRecurPeriod.Daily:
                    recurrence = "Daily";
                    break;
                case ActivityRecurPeriod.Weekly:
                    recurrence = "Weekly";
                    break;
                case ActivityRecurPeriod.Monthly:
                    recurrence = "Monthly";
                    break;
                case ActivityRecurPeriod.Yearly:
                    recurrence = "Yearly";
                    break;
                default:
                    break;
            }

            return recurrence;
        }

        /// <summary>
        /// Reverses getMWareRecurrencePeriod with case-sensitive matching. Any unrecognised text,
        /// including an empty string, maps to None.
        /// </summary>
        private ActivityRecurPeriod getACTRecurrencePeriod(String recurring)
        {
            ActivityRecurPeriod recurPeriod = ActivityRecurPeriod.None;
            switch (recurring)
            {
                case "None":
                    recurPeriod = ActivityRecurPeriod.None;
                    break;
                case "Daily":
                    recurPeriod = ActivityRecurPeriod.Daily;
                    break;
                case "Weekly":
                    recurPeriod = ActivityRecurPeriod.Weekly;
                    break;
                case "Monthly":
                    recurPeriod = ActivityRecurPeriod.Monthly;
                    break;
                case "Yearly":
                    recurPeriod = ActivityRecurPeriod.Yearly;
                    break;
                default:
                    break;
            }

            return recurPeriod;
        }

        /// <summary>
        /// Turns the recurrence modifier into the week-of-month bit: First through Fourth give 1,
        /// 2, 4 and 8, Last gives 16, and None or any other modifier gives 0. For example, Third is
        /// 3, and 2^(3-1) = 4.
        /// </summary>
        private int getWeekOfMonth(ActivityRecurSpec recurSpec)
        {
            int modifier = 0;
            int wom = 0;
            switch (recurSpec.Modifier)
            {
                case ActivityRecurModifier.None:
                    modifier = 0;
                    break;
                case ActivityRecurModifier.First:
                    modifier = 1;
                    break;
                case ActivityRecurModifier.Second:
                    modifier = 2;
                    break;
                case ActivityRecurModifier.Third:
                    modifier = 3;
                    break;
                case ActivityRecurModifier.Fourth:
                    modifier = 4;
                    break;
                case ActivityRecurModifier.Last:
                    modifier = 5;
                    break;
                default:
                    break;
            }

            if (modifier != 0)
            {
                wom = (int)Math.Pow(2, modifier - 1);
            }
            return wom;
        }

        #endregion Activity-related methods

    } // End of class ACTSDKGateway
}
