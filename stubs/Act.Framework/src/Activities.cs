// Stand-in for the ACT! SDK: activities (with recurrence and exception dates), histories and notes, kept in
// the stand-in's XML database file (format: see ActFramework.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Act.Framework;
using Act.Framework.CalendarDelegates;
using Act.Framework.Contacts;
using Act.Framework.Entities;

using Act.Framework.MutableEntities;
using Act.Framework.Users;

namespace Act.Framework.Activities
{
    public interface IActivity
    {
    }

    public enum ActivityRecurPeriod
    {
        None,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }

    public enum ActivityRecurDayType
    {
        TypedDay,
        Day,
        Weekday
    }

    public enum ActivityRecurTypedDay
    {
        AllDays,
        WeekDay,
        WeekEnd
    }

    public enum ActivityRecurModifier
    {
        None,
        Everyweek,
        First,
        Second,
        Third,
        Fourth,
        Last
    }

    [Flags]
    public enum ActivityRecurDayOfWeek
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        WeekDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        Weekend = Sunday | Saturday
    }

    public enum FirstInstanceRestriction
    {
        FirstInstanceOnly,
        NonCompleted
    }

    public enum ActivityField
    {
        ActivityId,
        Editdate,
        CreateDate,
        OccurTime,
        StartTime,
        EndTime,
        TypeId,
        Private,
        OrganizeUserId,
        CreateUserId,
        RecurPeriod
    }

    public class StatusException
    {
    }

    public class ActivityRecurDay
    {
        public ActivityRecurDay(ActivityRecurTypedDay typedDay)
        {
            DayAsInt = (int)typedDay;
        }

        public ActivityRecurDay(int dayOfMonth)
        {
            DayAsInt = dayOfMonth;
        }

        public ActivityRecurDay(int daysOfWeek, bool isDayOfWeek)
        {
            DayAsInt = daysOfWeek;
        }

        public int DayAsInt { get; private set; }
    }

    /// <summary>The recurrence of an activity, read from and written to its record.</summary>
    public class ActivityRecurSpec
    {
        private readonly Rec m_rec;

        internal ActivityRecurSpec(Rec rec)
        {
            m_rec = rec;
        }

        public ActivityRecurPeriod Period
        {
            get { return Parse(m_rec.S("RecurPeriod"), ActivityRecurPeriod.None); }
            set { m_rec["RecurPeriod"] = value.ToString(); }
        }

        public DateTime EndDate
        {
            get { return m_rec.D("RecurEndDate"); }
            set { m_rec["RecurEndDate"] = value; }
        }

        public bool IsEndless
        {
            set { m_rec["IsRecurEndless"] = value; }
        }

        public int Frequency
        {
            get { return m_rec.I("RecurFreq"); }
            set { m_rec["RecurFreq"] = value; }
        }

        public ActivityRecurModifier Modifier
        {
            get { return Parse(m_rec.S("RecurModifier"), ActivityRecurModifier.None); }
            set { m_rec["RecurModifier"] = value.ToString(); }
        }

        public ActivityRecurDayType DayType
        {
            set { m_rec["RecurDayType"] = value.ToString(); }
        }

        public ActivityRecurDay Day
        {
            get { return new ActivityRecurDay(m_rec.I("RecurDay")); }
            set { m_rec["RecurDay"] = value.DayAsInt; }
        }

        public int Month
        {
            set { m_rec["RecurMonth"] = value; }
        }

        internal static T Parse<T>(string s, T fallback) where T : struct
        {
            T v;
            return s != null && Enum.TryParse(s, out v) ? v : fallback;
        }
    }

    public class ActivityContact
    {
        internal ActivityContact(Guid key, ContactType type)
        {
            Key = key;
            ContactType = type;
        }

        public Guid Key { get; private set; }
        public ContactType ContactType { get; private set; }
    }

    public class ActivityContactCollection
    {
        internal readonly List<ActivityContact> Items = new List<ActivityContact>();
        private readonly List<Guid> m_activityContacts;

        public ActivityContactCollection()
        {
        }

        /// <summary>The attendees of a stored activity; Add schedules one more.</summary>
        internal ActivityContactCollection(ActStore store, List<Guid> activityContacts)
        {
            m_activityContacts = activityContacts;
            foreach (Guid id in activityContacts)
            {
                Items.Add(new ActivityContact(id, store.Find("User", id) != null ? ContactType.User : ContactType.Person));
            }
        }

        public void Add(Contact contact)
        {
            Items.Add(new ActivityContact(contact.ID, contact.IsUser ? ContactType.User : ContactType.Person));
            if (m_activityContacts != null && !m_activityContacts.Contains(contact.ID)) m_activityContacts.Add(contact.ID);
        }

        public int Count { get { return Items.Count; } }
        public ActivityContact this[int index] { get { return Items[index]; } }
    }

    public class ActivityType
    {
        internal ActivityType(Rec rec)
        {
            Name = rec.S("Name");
            ActivityTypeGuid = rec.G("Guid");
            ActivityTypeId = rec.I("ID");
            IsActive = rec["IsActive"] == null || rec.B("IsActive");
        }

        public string Name { get; private set; }
        public Guid ActivityTypeGuid { get; private set; }
        public int ActivityTypeId { get; private set; }
        public bool IsActive { get; private set; }
    }

    public class ActivityPriority
    {
        internal ActivityPriority(Rec rec)
        {
            Name = rec.S("Name");
            ActivityPriorityGuid = rec.G("Guid");
            Id = rec.I("ID");
            IsActive = rec["IsActive"] == null || rec.B("IsActive");
        }

        public string Name { get; private set; }
        public Guid ActivityPriorityGuid { get; private set; }
        public int Id { get; private set; }
        public bool IsActive { get; private set; }
    }

    /// <summary>An activity being scheduled (or the stored series behind an Activity).</summary>
    public class ActivityTemplate : IActivity
    {
        internal readonly ActStore Store;
        internal readonly Rec Rec;

        internal ActivityTemplate(ActStore store, Rec rec)
        {
            Store = store;
            Rec = rec;
            if (rec.Id == Guid.Empty) rec["ID"] = Guid.NewGuid();
        }

        public Guid ActivityId { get { return Rec.Id; } }

        public ActivityContactCollection ActivityContacts
        {
            get { return new ActivityContactCollection(Store, Rec.L("Contacts")); }
            set { Rec["Contacts"] = value.Items.Select(i => i.Key).ToList(); }
        }

        public ActivityType Type
        {
            get { Rec t = Store.FindBy("ActivityType", "ID", Rec.I("TypeId")); return t == null ? null : new ActivityType(t); }
            set { Rec["TypeId"] = value.ActivityTypeId; }
        }

        public ActivityPriority Priority
        {
            get { Rec p = Store.FindBy("Priority", "ID", Rec.I("PriorityId")); return p == null ? null : new ActivityPriority(p); }
            set { Rec["PriorityId"] = value.Id; }
        }

        public string Regarding { get { return Rec.S("Regarding"); } set { Rec["Regarding"] = value; } }
        public string Details { get { return Rec.S("Details"); } set { Rec["Details"] = value; } }
        public string Location { get { return Rec.S("Location"); } set { Rec["Location"] = value; } }
        public DateTime StartTime { get { return Rec.D("StartTime"); } set { Rec["StartTime"] = value; } }
        public DateTime EndTime { get { return Rec.D("EndTime"); } set { Rec["EndTime"] = value; } }
        public bool IsTimeless { get { return Rec.B("IsTimeless"); } set { Rec["IsTimeless"] = value; } }
        public bool IsAlarmed { get { return Rec.B("IsAlarmed"); } set { Rec["IsAlarmed"] = value; } }
        public bool IsPrivate { get { return Rec.B("IsPrivate"); } set { Rec["IsPrivate"] = value; } }
        public int LeadMinutes { get { return Rec.I("LeadMinutes"); } set { Rec["LeadMinutes"] = value; } }

        public CalendarDelegateGrantor Organizer
        {
            set { Rec["OrganizeUserId"] = value.ContactId; }
        }

        public ActivityRecurSpec RecurSpec { get { return new ActivityRecurSpec(Rec); } }

        public void Update()
        {
            DateTime now = DateTime.Now;
            if (Rec["CreateDate"] == null) Rec["CreateDate"] = now;
            Rec["EditDate"] = now;
            if (Rec["CreateUserId"] == null) Rec["CreateUserId"] = Store.LoggedOnUser.ID;
            if (Rec["OrganizeUserId"] == null) Rec["OrganizeUserId"] = Store.LoggedOnUser.ID;
            Store.Put(Rec);
        }

        public override bool Equals(object obj)
        {
            ActivityTemplate a = obj as ActivityTemplate;
            return a != null && a.ActivityId == ActivityId;
        }

        public override int GetHashCode()
        {
            return ActivityId.GetHashCode();
        }
    }

    public class Activity : ActivityTemplate
    {
        internal Activity(ActStore store, Rec rec) : base(store, rec)
        {
        }

        public bool IsCleared { get { return Rec.B("IsCleared"); } set { Rec["IsCleared"] = value; } }
        public bool IsDeleted { get { return Rec.B("IsDeleted"); } }
        public DateTime CreateDate { get { return Rec.D("CreateDate"); } }
        public DateTime EditDate { get { return Rec.D("EditDate"); } }
        public string TypeName { get { ActivityType t = Type; return t == null ? "" : t.Name; } }
        public string PriorityName { get { ActivityPriority p = Priority; return p == null ? "" : p.Name; } }

        /// <summary>Name of the user the activity is scheduled for (its organizer).</summary>
        public string ScheduledFor { get { return UserName(Rec.G("OrganizeUserId")); } }

        /// <summary>Name of the user who scheduled the activity.</summary>
        public string ScheduledBy { get { return UserName(Rec.G("CreateUserId")); } }

        public Guid OrganizeUserId { get { return Rec.G("OrganizeUserId"); } }
        public ActivityRecurPeriod RecurPeriod { get { return RecurSpec.Period; } }
        public bool IsRecurEndless { get { return Rec["IsRecurEndless"] == null || Rec.B("IsRecurEndless"); } }
        public DateTime RecurEndDate { get { return Rec.D("RecurEndDate"); } }
        public int RecurFreq { get { return Rec.I("RecurFreq"); } }
        public ActivityRecurDayType RecurDayType { get { return ActivityRecurSpec.Parse(Rec.S("RecurDayType"), ActivityRecurDayType.TypedDay); } }
        public int RecurDay { get { return Rec.I("RecurDay"); } }
        public int RecurMonth { get { return Rec.I("RecurMonth"); } }

        private string UserName(Guid userId)
        {
            Rec contact = Store.Find("Contact", userId);
            return contact == null ? "" : contact.S("TBL_CONTACT.FULLNAME");
        }
    }

    public class ActivityList
    {
        private List<Activity> m_items;

        internal ActivityList(List<Activity> items)
        {
            m_items = items;
        }

        public int Count { get { return m_items.Count; } }
        public Activity this[int index] { get { return m_items[index]; } }

        public void ApplySort(ActivityFieldDescriptor field, ListSortDirection direction)
        {
            m_items = ActivitySortCriteria.Sort(m_items, new ActivitySortCriteria(field, direction));
        }
    }

    public class ActivityFieldDescriptor
    {
        public ActivityFieldDescriptor(ActivityField field)
        {
            Field = field;
        }

        internal ActivityField Field { get; private set; }

        internal object GetValue(Rec r)
        {
            switch (Field)
            {
                case ActivityField.ActivityId: return r.Id;
                case ActivityField.Editdate: return r["EditDate"];
                case ActivityField.CreateDate: return r["CreateDate"];
                case ActivityField.OccurTime:
                case ActivityField.StartTime: return r["StartTime"];
                case ActivityField.EndTime: return r["EndTime"];
                case ActivityField.TypeId: return r.I("TypeId");
                case ActivityField.Private: return r.B("IsPrivate") ? 1 : 0;
                case ActivityField.OrganizeUserId: return r["OrganizeUserId"];
                case ActivityField.CreateUserId: return r["CreateUserId"];
                default: return (int)ActivityRecurSpec.Parse(r.S("RecurPeriod"), ActivityRecurPeriod.None);
            }
        }
    }

    public class ActivitySortCriteria
    {
        public ActivitySortCriteria(ActivityFieldDescriptor field, ListSortDirection direction)
        {
            Field = field;
            Direction = direction;
        }

        internal ActivityFieldDescriptor Field { get; private set; }
        internal ListSortDirection Direction { get; private set; }

        internal static List<Activity> Sort(IEnumerable<Activity> items, ActivitySortCriteria sort)
        {
            if (sort == null || sort.Field == null) return items.ToList();
            Func<Activity, IComparable> key = a => sort.Field.GetValue(a.Rec) as IComparable;
            return (sort.Direction == ListSortDirection.Descending
                ? items.OrderByDescending(key, Comparer<IComparable>.Default)
                : items.OrderBy(key, Comparer<IComparable>.Default)).ToList();
        }
    }

    public interface IActivityFilterCriteria
    {
    }

    internal interface IActivityMatch
    {
        bool Matches(Rec r);
    }

    public class ActivityInFilterCriteria : IActivityFilterCriteria, IActivityMatch
    {
        private readonly ActivityFieldDescriptor m_field;
        private readonly string[] m_values;

        public ActivityInFilterCriteria(ActivityFieldDescriptor field, Guid[] values) : this(field, values.Cast<object>()) { }
        public ActivityInFilterCriteria(ActivityFieldDescriptor field, int[] values) : this(field, values.Cast<object>()) { }
        public ActivityInFilterCriteria(ActivityFieldDescriptor field, byte[] values) : this(field, values.Cast<object>()) { }
        public ActivityInFilterCriteria(ActivityFieldDescriptor field, string[] values) : this(field, values.Cast<object>()) { }

        private ActivityInFilterCriteria(ActivityFieldDescriptor field, IEnumerable<object> values)
        {
            m_field = field;
            m_values = values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture).ToLowerInvariant()).ToArray();
        }

        bool IActivityMatch.Matches(Rec r)
        {
            object v = m_field.GetValue(r);
            return v != null && m_values.Contains(Convert.ToString(v, CultureInfo.InvariantCulture).ToLowerInvariant());
        }
    }

    public class ActivityDateFilterCriteria : IActivityFilterCriteria, IActivityMatch
    {
        private readonly ActivityFieldDescriptor m_field;
        private readonly DateTime m_from, m_to;

        public ActivityDateFilterCriteria(ActivityFieldDescriptor field, DateTime from, DateTime to)
        {
            m_field = field;
            m_from = from;
            m_to = to;
        }

        bool IActivityMatch.Matches(Rec r)
        {
            object v = m_field.GetValue(r);
            return v is DateTime && (DateTime)v >= m_from && (DateTime)v <= m_to;
        }
    }

    /// <summary>
    /// A raw where-clause over the activity table, e.g. "A.EDITDATE >= '20240101 10:00' AND A.EDITDATE &lt; '...'
    /// OR A.STARTTIME &lt; '...'". Terms are "A.&lt;COLUMN&gt; &lt;op&gt; 'yyyyMMdd HH:mm'" (UTC), joined by AND within
    /// OR-groups.
    /// </summary>
    public class ActivityStaticTextFilterCriteria : IActivityFilterCriteria, IActivityMatch
    {
        private static readonly Regex Term = new Regex(@"^\s*A\.(\w+)\s*(>=|<=|<>|=|<|>)\s*'([^']*)'\s*$");
        private readonly string m_where;

        public ActivityStaticTextFilterCriteria(string where)
        {
            m_where = where;
        }

        bool IActivityMatch.Matches(Rec r)
        {
            foreach (string orPart in Regex.Split(m_where, @"\s+OR\s+", RegexOptions.IgnoreCase))
            {
                bool all = true;
                foreach (string term in Regex.Split(orPart, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    Match m = Term.Match(term);
                    if (!m.Success) throw new ArgumentException("Unsupported filter: " + term);
                    string column = m.Groups[1].Value.ToUpperInvariant();
                    DateTime v = r.D(column == "EDITDATE" ? "EditDate" : column == "CREATEDATE" ? "CreateDate" : column == "ENDTIME" ? "EndTime" : "StartTime");
                    DateTime bound = DateTime.SpecifyKind(DateTime.ParseExact(m.Groups[3].Value, "yyyyMMdd HH:mm", CultureInfo.InvariantCulture), DateTimeKind.Utc).ToLocalTime();
                    int c = v.CompareTo(bound);
                    switch (m.Groups[2].Value)
                    {
                        case ">=": all &= c >= 0; break;
                        case "<=": all &= c <= 0; break;
                        case ">": all &= c > 0; break;
                        case "<": all &= c < 0; break;
                        case "=": all &= c == 0; break;
                        default: all &= c != 0; break;
                    }
                }
                if (all) return true;
            }
            return false;
        }
    }

    public class ActivityComparisonFilterCriteria : IActivityFilterCriteria, IActivityMatch
    {
        private readonly ActivityFieldDescriptor m_field;
        private readonly ComparisonFilterCriteria.Operation m_op;
        private readonly object m_value;

        public ActivityComparisonFilterCriteria(ActivityFieldDescriptor field, ComparisonFilterCriteria.Operation op, object value)
        {
            m_field = field;
            m_op = op;
            m_value = value;
        }

        bool IActivityMatch.Matches(Rec r)
        {
            IComparable v = m_field.GetValue(r) as IComparable;
            if (v == null) return false;
            int c = v.CompareTo(Convert.ChangeType(m_value, v.GetType()));
            return m_op == ComparisonFilterCriteria.Operation.GreaterThan ? c > 0
                : m_op == ComparisonFilterCriteria.Operation.LessThan ? c < 0 : c == 0;
        }
    }

    public class ActivityFilterClause
    {
        private readonly IActivityFilterCriteria[] m_criteria;
        private readonly FilterClause.LogicalConnector m_connector;

        public ActivityFilterClause(IActivityFilterCriteria[] criteria, FilterClause.LogicalConnector connector)
        {
            m_criteria = criteria;
            m_connector = connector;
        }

        internal bool Matches(Rec r)
        {
            IEnumerable<IActivityMatch> c = m_criteria.OfType<IActivityMatch>();
            return m_connector == FilterClause.LogicalConnector.OR ? !c.Any() || c.Any(x => x.Matches(r)) : c.All(x => x.Matches(r));
        }
    }

    public class ActivityManager
    {
        private readonly ActStore m_store;

        internal ActivityManager(ActStore store)
        {
            m_store = store;
        }

        public DateTime MIN_SMALL_DATE_TIME { get { return new DateTime(1900, 1, 1); } }
        public DateTime MAX_SMALL_DATE_TIME { get { return new DateTime(2079, 6, 6); } }

        public object GetFieldDescriptor(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "ACTIVITYID": return new ActivityFieldDescriptor(ActivityField.ActivityId);
                case "OCCURTIME": return new ActivityFieldDescriptor(ActivityField.OccurTime);
                case "STARTTIME": return new ActivityFieldDescriptor(ActivityField.StartTime);
                case "ENDTIME": return new ActivityFieldDescriptor(ActivityField.EndTime);
                case "ORGANIZEUSERID": return new ActivityFieldDescriptor(ActivityField.OrganizeUserId);
                case "CREATEUSERID": return new ActivityFieldDescriptor(ActivityField.CreateUserId);
                case "CREATEDATE": return new ActivityFieldDescriptor(ActivityField.CreateDate);
                case "EDITDATE": return new ActivityFieldDescriptor(ActivityField.Editdate);
                case "RECURPERIOD": return new ActivityFieldDescriptor(ActivityField.RecurPeriod);
                default: return null;
            }
        }

        /// <summary>Series that occur inside the window: a single activity by its start, a series while it runs.</summary>
        private static bool InWindow(Rec r, DateTime from, DateTime to)
        {
            DateTime start = r.D("StartTime");
            if (ActivityRecurSpec.Parse(r.S("RecurPeriod"), ActivityRecurPeriod.None) == ActivityRecurPeriod.None)
            {
                return start >= from && start <= to;
            }
            bool endless = r["IsRecurEndless"] == null || r.B("IsRecurEndless");
            return start <= to && (endless || r.D("RecurEndDate") >= from);
        }

        private ActivityList Query(Func<Rec, bool> where, ActivitySortCriteria sort, FirstInstanceRestriction restriction)
        {
            IEnumerable<Rec> recs = m_store.Of("Activity").Where(where);
            if (restriction == FirstInstanceRestriction.NonCompleted) recs = recs.Where(r => !r.B("IsCleared"));
            return new ActivityList(ActivitySortCriteria.Sort(recs.Select(r => new Activity(m_store, r)), sort));
        }

        private static bool With(Rec r, Guid contactId)
        {
            return r.L("Contacts").Contains(contactId);
        }

        private static bool All(IActivityFilterCriteria[] criteria, Rec r)
        {
            return criteria == null || criteria.OfType<IActivityMatch>().All(c => c.Matches(r));
        }

        private static bool All(ActivityFilterClause[] clauses, Rec r)
        {
            return clauses == null || clauses.All(c => c.Matches(r));
        }

        public ActivityList GetActivityList(ActivitySortCriteria sort, IActivityFilterCriteria[] criteria, DateTime from, DateTime to)
        {
            return Query(r => All(criteria, r) && InWindow(r, from, to), sort, FirstInstanceRestriction.FirstInstanceOnly);
        }

        public ActivityList GetActivitiesForContact(Contact contact, FirstInstanceRestriction restriction)
        {
            return Query(r => With(r, contact.ID), null, restriction);
        }

        public ActivityList GetActivitiesForContact(ActivitySortCriteria sort, IActivityFilterCriteria[] criteria, Contact contact,
            FirstInstanceRestriction restriction)
        {
            return Query(r => With(r, contact.ID) && All(criteria, r), sort, restriction);
        }

        public ActivityList GetActivitiesForContact(ActivitySortCriteria sort, ActivityFilterClause[] clauses, Contact contact,
            DateTime from, DateTime to, FirstInstanceRestriction restriction)
        {
            return Query(r => With(r, contact.ID) && All(clauses, r) && InWindow(r, from, to), sort, restriction);
        }

        public ActivityList GetActivitiesForAllGroupContacts(ActivitySortCriteria sort, IActivityFilterCriteria[] criteria, Act.Framework.Groups.Group group,
            DateTime from, DateTime to, FirstInstanceRestriction restriction, bool includePrivate)
        {
            List<Guid> members = group.Rec.L("Members");
            return Query(r => r.L("Contacts").Any(members.Contains) && All(criteria, r) && InWindow(r, from, to), sort, restriction);
        }

        public ActivityList GetActivityInstancesByActivityId(Guid[] ids)
        {
            return Query(r => ids.Contains(r.Id), null, FirstInstanceRestriction.FirstInstanceOnly);
        }

        public ActivityList GetTaskListItems(ActivitySortCriteria sort, ActivityFilterClause[] clauses, DateTime from, DateTime to,
            FirstInstanceRestriction restriction, bool includePrivate)
        {
            return Query(r => All(clauses, r) && InWindow(r, from, to), sort, restriction);
        }

        /// <summary>A new activity of the first activity type, stored on Update.</summary>
        public ActivityTemplate CreateActivity()
        {
            Rec r = new Rec("Activity");
            Rec type = m_store.Of("ActivityType").FirstOrDefault();
            if (type != null) r["TypeId"] = type.I("ID");
            return new ActivityTemplate(m_store, r);
        }

        public void DeleteActivity(Activity activity, CalendarDelegateGrantor grantor, bool deleteSeries)
        {
            m_store.Remove(activity.Rec);
        }

        public ActivityType GetActivityType(string name)
        {
            Rec r = m_store.Of("ActivityType").FirstOrDefault(t => string.Equals(t.S("Name"), name, StringComparison.OrdinalIgnoreCase));
            return r == null ? null : new ActivityType(r);
        }

        public ActivityType[] GetActivityTypes(bool activeOnly)
        {
            return m_store.Of("ActivityType").Select(r => new ActivityType(r)).Where(t => t.IsActive || !activeOnly).ToArray();
        }

        public ActivityPriority GetActivityPriority(string name)
        {
            Rec r = m_store.Of("Priority").FirstOrDefault(t => string.Equals(t.S("Name"), name, StringComparison.OrdinalIgnoreCase));
            return r == null ? null : new ActivityPriority(r);
        }

        public ActivityPriority[] GetActivityPriorities(bool activeOnly)
        {
            return m_store.Of("Priority").Select(r => new ActivityPriority(r)).Where(p => p.IsActive || !activeOnly).ToArray();
        }

        /// <summary>Replaces the exception dates (skipped occurrences) of a recurring activity and saves it.</summary>
        public void SetActivityExceptions(IActivity activity, DateTime[] added, DateTime[] removed, DateTime[] exceptionDates,
            StatusException[] statusExceptions)
        {
            Rec r = ((ActivityTemplate)activity).Rec;
            r["Exceptions"] = exceptionDates.ToList();
            r["EditDate"] = DateTime.Now;
            m_store.Put(r);
        }

        /// <summary>The exception dates (skipped occurrences) of a recurring activity.</summary>
        public DateTime[] GetActivityExceptions(IActivity activity)
        {
            return ((ActivityTemplate)activity).Rec.DL("Exceptions").ToArray();
        }
    }
}

namespace Act.Framework.Histories
{
    using Act.Framework.Activities;

    public class HistoryType
    {
        internal HistoryType(Rec rec)
        {
            Name = rec.S("Name");
            HistoryTypeGuid = rec.G("Guid");
            HistoryTypeId = rec.I("ID");
            IsActive = rec["IsActive"] == null || rec.B("IsActive");
            ActivityTypeID = rec["ActivityTypeID"] == null ? -1 : rec.I("ActivityTypeID");
        }

        public string Name { get; private set; }
        public Guid HistoryTypeGuid { get; private set; }
        public int HistoryTypeId { get; private set; }
        public bool IsActive { get; private set; }
        public int ActivityTypeID { get; private set; }
    }

    /// <summary>A record of a contact's store (history or note) with its contact list.</summary>
    public abstract class ContactItem
    {
        internal readonly ActStore Store;
        internal readonly Rec Rec;

        internal ContactItem(ActStore store, Rec rec)
        {
            Store = store;
            Rec = rec;
            if (rec.Id == Guid.Empty) rec["ID"] = Guid.NewGuid();
        }

        public Guid ID { get { return Rec.Id; } }
        public DateTime CreateDate { get { return Rec.D("CreateDate"); } }
        public DateTime EditDate { get { return Rec.D("EditDate"); } }

        public ContactList ContactList
        {
            get { return new ContactManager(Store).GetContactsByID(null, Rec.L("Contacts").ToArray()); }
            set { Rec["Contacts"] = value.Items.Select(c => c.ID).ToList(); }
        }

        public void Update()
        {
            DateTime now = DateTime.Now;
            if (Rec["CreateDate"] == null) Rec["CreateDate"] = now;
            Rec["EditDate"] = now;
            Store.Put(Rec);
        }
    }

    public class History : ContactItem
    {
        internal History(ActStore store, Rec rec) : base(store, rec)
        {
        }

        public DateTime StartTime { get { return Rec.D("StartTime"); } set { Rec["StartTime"] = value; } }
        public DateTime EndTime { get { return Rec.D("EndTime"); } set { Rec["EndTime"] = value; } }

        public HistoryType HistoryType
        {
            get { Rec t = Store.FindBy("HistoryType", "ID", Rec.I("HistoryTypeId")); return t == null ? null : new HistoryType(t); }
            set { Rec["HistoryTypeId"] = value.HistoryTypeId; }
        }

        public string Regarding { get { return Rec.S("Regarding"); } set { Rec["Regarding"] = value; } }
        public string Details { get { return Rec.S("Details"); } set { Rec["Details"] = value; } }
    }

    public class HistoryList : Act.Framework.CustomEntities.CustomEntityList<History>
    {
        internal HistoryList(List<History> items) : base(items)
        {
        }
    }

    public class HistoryFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal HistoryFieldDescriptor(string column) : base("", column, column)
        {
        }
    }

    public class HistorySortCriteria
    {
        public HistorySortCriteria(HistoryFieldDescriptor field, ListSortDirection direction)
        {
            Sort = new Act.Shared.Collections.SortCriteria(field, direction);
        }

        internal Act.Shared.Collections.SortCriteria Sort { get; private set; }
    }

    public class HistoryManager
    {
        private readonly ActStore m_store;

        internal HistoryManager(ActStore store)
        {
            m_store = store;
        }

        public object GetFieldDescriptor(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "STARTTIME": return new HistoryFieldDescriptor("StartTime");
                case "ENDTIME": return new HistoryFieldDescriptor("EndTime");
                case "HISTORYTYPEID": return new HistoryFieldDescriptor("HistoryTypeId");
                case "EDITDATE": return new HistoryFieldDescriptor("EditDate");
                default: return null;
            }
        }

        public HistoryList GetHistories(HistorySortCriteria[] sort, Contact contact)
        {
            return GetHistories(sort, contact, null);
        }

        public HistoryList GetHistories(HistorySortCriteria[] sort, Contact contact, IFilterCriteria[] criteria)
        {
            IEnumerable<Rec> recs = m_store.Of("History").Where(r => r.L("Contacts").Contains(contact.ID) && FilterMatch.All(criteria, r));
            recs = Act.Shared.Collections.SortCriteria.Apply(recs, sort == null ? null : sort.Select(s => s.Sort).ToArray());
            return new HistoryList(recs.Select(r => new History(m_store, r)).ToList());
        }

        public HistoryType GetHistoryType(string name)
        {
            Rec r = m_store.Of("HistoryType").FirstOrDefault(t => string.Equals(t.S("Name"), name, StringComparison.OrdinalIgnoreCase));
            return r == null ? null : new HistoryType(r);
        }

        public HistoryType[] GetHistoryTypes()
        {
            return m_store.Of("HistoryType").Select(r => new HistoryType(r)).ToArray();
        }

        public HistoryType[] GetHistoryTypes(bool activeOnly, bool includeSystem)
        {
            return GetHistoryTypes().Where(t => t.IsActive || !activeOnly).ToArray();
        }

        /// <summary>The history types recorded for one activity type.</summary>
        public HistoryType[] GetHistoryTypes(ActivityType activityType, bool activeOnly, bool includeSystem)
        {
            return GetHistoryTypes(activeOnly, includeSystem).Where(t => t.ActivityTypeID == activityType.ActivityTypeId).ToArray();
        }

        public History CreateHistory(Contact contact, Guid activityId, HistoryType type, bool isPrivate, DateTime start, DateTime end,
            string regarding, string details)
        {
            Rec r = new Rec("History");
            History h = new History(m_store, r);
            r["Contacts"] = new List<Guid> { contact.ID };
            if (type != null) h.HistoryType = type;
            h.StartTime = start;
            h.EndTime = end;
            h.Regarding = regarding;
            h.Details = details;
            return h;
        }

        public void DeleteHistory(History history)
        {
            m_store.Remove(history.Rec);
        }
    }
}

namespace Act.Framework.Notes
{
    using Act.Framework.Histories;

    public enum SystemNoteType
    {
        Note
    }

    public class NoteType
    {
        public NoteType(SystemNoteType type)
        {
        }
    }

    public class Note : ContactItem
    {
        internal Note(ActStore store, Rec rec) : base(store, rec)
        {
        }

        public DateTime DisplayDate { get { return Rec.D("DisplayDate"); } set { Rec["DisplayDate"] = value; } }
        public string NoteText { get { return Rec.S("NoteText"); } set { Rec["NoteText"] = value; } }
    }

    public class NoteList : Act.Framework.CustomEntities.CustomEntityList<Note>
    {
        internal NoteList(List<Note> items) : base(items)
        {
        }
    }

    public class NoteFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal NoteFieldDescriptor(string column) : base("", column, column)
        {
        }
    }

    public class NoteSortCriteria
    {
        public NoteSortCriteria(NoteFieldDescriptor field, ListSortDirection direction)
        {
            Sort = new Act.Shared.Collections.SortCriteria(field, direction);
        }

        internal Act.Shared.Collections.SortCriteria Sort { get; private set; }
    }

    public class NoteManager
    {
        private readonly ActStore m_store;

        internal NoteManager(ActStore store)
        {
            m_store = store;
        }

        public object GetFieldDescriptor(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "DISPLAYDATE": return new NoteFieldDescriptor("DisplayDate");
                case "EDITDATE": return new NoteFieldDescriptor("EditDate");
                default: return null;
            }
        }

        public NoteList GetNotes(NoteSortCriteria[] sort, Contact contact)
        {
            return GetNotes(sort, contact, null);
        }

        public NoteList GetNotes(NoteSortCriteria[] sort, Contact contact, IFilterCriteria[] criteria)
        {
            IEnumerable<Rec> recs = m_store.Of("Note").Where(r => r.L("Contacts").Contains(contact.ID) && FilterMatch.All(criteria, r));
            recs = Act.Shared.Collections.SortCriteria.Apply(recs, sort == null ? null : sort.Select(s => s.Sort).ToArray());
            return new NoteList(recs.Select(r => new Note(m_store, r)).ToList());
        }

        public Note CreateNote(NoteType type, string text, DateTime displayDate, bool isPrivate, Contact contact)
        {
            Rec r = new Rec("Note");
            Note n = new Note(m_store, r);
            r["Contacts"] = new List<Guid> { contact.ID };
            n.NoteText = text;
            n.DisplayDate = displayDate;
            return n;
        }

        public void DeleteNote(Note note)
        {
            m_store.Remove(note.Rec);
        }
    }
}
