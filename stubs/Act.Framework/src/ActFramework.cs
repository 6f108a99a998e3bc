// Stand-in for the ACT! SDK (Act.Framework.dll / Act.Shared.*), which cannot be had on these machines.
// It offers only the types and members that the DBManager gateway (007) calls, over a plain in-memory CRM
// database that is loaded from, and saved back to, one XML file.
//
// ActFramework.LogOn(path, user, password) opens the file named by the path (an ACT! database is named "*.pad"; the
// name is matched without regard to case, as on Windows); LogOn(user, password, host, name) opens "<name>.pad" in
// the current directory. Every Update(),
// Delete...() and field/group/lock change saves the whole file again.
//
// File format (see also README.md beside this file):
//
//   <ActDatabase Name="Example" Host="" Culture="en-US">
//     <User>
//       <F n="ID" t="g">8b0c...</F>
//       <F n="UserLogOn">Chris</F>
//     </User>
//     <Contact> ... </Contact>
//     ...
//   </ActDatabase>
//
// The root holds one element per record; the element name is the record kind. A record is a bag of fields,
// each <F n="name" t="type">value</F>. Types: s = string (default), g = Guid, d = date-time
// (yyyy-MM-ddTHH:mm:ss), b = bool, i = int, m = decimal, gl = list of Guids (space-separated),
// dl = list of date-times (space-separated), p = phone number (text = formatted number, attributes
// cc = country code, raw = digits, mask = mask text).
// Record kinds and the fields they use:
//   User         ID (the same ID as the user's own contact, its "My Record"), UserLogOn, Password,
//                Role (e.g. Administrator, Standard, Browse, Restricted), Status (LoggedOn/LoggedOff)
//   Contact      ID (a user's contact has the user's ID), ParentId (set on secondary contacts: the primary
//                contact), LastSyncDBID g (the remote-sync database that last changed it), and the columns "TBL_CONTACT.<COLUMN>" (FULLNAME, FIRSTNAME,
//                LASTNAME, CREATEDATE d, EDITDATE d, CREATEUSERNAME, ISPRIVATE b, phone columns p, ...)
//   Group        ID, ParentId, Members gl, TBL_GROUP.NAME, TBL_GROUP.DESCRIPTION, TBL_GROUP.CREATEDATE/EDITDATE
//   Activity     ID, TypeId i, PriorityId i, StartTime d, EndTime d, Regarding, Details, Location, IsTimeless b,
//                IsAlarmed b, IsPrivate b, IsCleared b, LeadMinutes i, CreateDate d, EditDate d,
//                OrganizeUserId g, CreateUserId g (user IDs), Contacts gl, RecurPeriod (None/Daily/Weekly/Monthly/Yearly),
//                RecurFreq i, RecurEndDate d, IsRecurEndless b, RecurModifier, RecurDayType, RecurDay i,
//                RecurMonth i, Exceptions dl
//   History      ID, HistoryTypeId i, StartTime d, EndTime d, Regarding, Details, CreateDate d, EditDate d,
//                Contacts gl
//   Note         ID, NoteText, DisplayDate d, CreateDate d, EditDate d, Contacts gl
//   Opportunity  ID, "TBL_OPPORTUNITY.<COLUMN>" (NAME, TOTAL m, PROBABILITY i, OPENDATE d, ESTIMATEDCLOSEDATE d,
//                ACTUALCLOSEDATE d, STATUSNUM i (0 Open, 1 Inactive, 2 ClosedLost, 3 ClosedWon), CREATEDATE d,
//                EDITDATE d, MANAGEUSERID g (record manager, a user ID), custom columns), StageId g, Contacts gl
//   OpportunityProduct  ID, OpportunityId g, ProductId g, Name, ItemNumber, Quantity m, Cost m, Price m,
//                Discount m, CreateDate d, EditDate d
//   Product      ID, Name, ItemNumber, Cost m, Price m
//   Process      ID, Name, Description, Status (Active/Inactive);  Stage  ID, ProcessId g, Name, Description,
//                Number i, Probability i
//   ActivityType ID i, Guid g, Name, IsActive b;  HistoryType ID i, Guid g, Name, ActivityTypeID i (-1 = none),
//                IsActive b;  Priority ID i, Guid g, Name, IsActive b
//   Country      Name, CountryCode i, Mask
//   Field        RecordType (Contact/Opportunity/Group), Table, Column, DisplayName, DataType (a FieldDataType
//                name), IsCustom b, Length i, Mask, PickList, AccessType (ReadWrite/ReadOnly/Deny)
//                (custom fields; the standard columns are built in, see MetaData.cs, and a Field record of one
//                replaces it, e.g. CATEGORY with a pick list)
//   PickList     Name, Items (values separated by '|')
//   Delegation   GrantorId g (the user who grants), GranteeId g (the user granted), Level (AddEdit/ReadOnly)
//   SyncDB       ID, LastSuccessSyncDate d, IsLocal b, IsSubscriber b (remote-sync databases; optional)
//   Lock         Host, UserName, LockReason (present while the database is locked; logons are then refused)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Act.Framework.ActDatabase;
using Act.Framework.Activities;
using Act.Framework.CalendarDelegates;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Lookups;
using Act.Framework.MetaData;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.PickLists;
using Act.Framework.Products;
using Act.Framework.Synchronization;
using Act.Framework.Users;

namespace Act.Framework
{
    /// <summary>One record of the database file: a kind and a bag of typed fields.</summary>
    internal sealed class Rec
    {
        internal readonly string Kind;
        internal readonly Dictionary<string, object> F = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal Rec(string kind)
        {
            Kind = kind;
        }

        internal object this[string name]
        {
            get { object v; return F.TryGetValue(name, out v) ? v : null; }
            set { if (value == null) F.Remove(name); else F[name] = value; }
        }

        internal Guid Id { get { return G("ID"); } }
        internal string S(string n) { object v = this[n]; return v == null ? null : v.ToString(); }
        internal DateTime D(string n) { object v = this[n]; return v is DateTime ? (DateTime)v : DateTime.MinValue; }
        internal bool B(string n) { object v = this[n]; return v is bool && (bool)v; }
        internal int I(string n) { object v = this[n]; return v == null ? 0 : Convert.ToInt32(v); }
        internal decimal M(string n) { object v = this[n]; return v == null ? 0m : Convert.ToDecimal(v); }
        internal Guid G(string n) { object v = this[n]; return v is Guid ? (Guid)v : Guid.Empty; }

        internal List<Guid> L(string n)
        {
            List<Guid> l = this[n] as List<Guid>;
            if (l == null) { l = new List<Guid>(); F[n] = l; }
            return l;
        }

        internal List<DateTime> DL(string n)
        {
            List<DateTime> l = this[n] as List<DateTime>;
            if (l == null) { l = new List<DateTime>(); F[n] = l; }
            return l;
        }
    }

    /// <summary>The database: all records of one file, loaded on logon and saved on every change.</summary>
    internal sealed class ActStore
    {
        private const string DateFormat = "yyyy-MM-ddTHH:mm:ss";
        internal readonly string Path;
        internal string Name = "";
        internal string Host = "";
        internal CultureInfo Culture = CultureInfo.CurrentCulture;
        internal readonly List<Rec> Recs = new List<Rec>();
        internal User LoggedOnUser;
        internal bool IsLocked;

        private ActStore(string path)
        {
            Path = path;
        }

        internal IEnumerable<Rec> Of(string kind)
        {
            return Recs.Where(r => r.Kind == kind).ToList();
        }

        internal Rec Find(string kind, Guid id)
        {
            return Recs.FirstOrDefault(r => r.Kind == kind && r.Id == id);
        }

        internal Rec FindBy(string kind, string field, object value)
        {
            return Recs.FirstOrDefault(r => r.Kind == kind && Equals(r[field], value));
        }

        /// <summary>Stores a new record or keeps an existing one, then saves the file.</summary>
        internal void Put(Rec r)
        {
            if (!Recs.Contains(r)) Recs.Add(r);
            Save();
        }

        internal void Remove(Rec r)
        {
            Recs.Remove(r);
            Save();
        }

        internal static ActStore Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            ActStore store = new ActStore(path);
            XmlElement root = doc.DocumentElement;
            store.Name = root.GetAttribute("Name");
            if (store.Name == "") store.Name = System.IO.Path.GetFileNameWithoutExtension(path);
            store.Host = root.GetAttribute("Host");
            if (root.GetAttribute("Culture") != "") store.Culture = new CultureInfo(root.GetAttribute("Culture"));
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e == null) continue;
                Rec r = new Rec(e.Name);
                foreach (XmlNode fn in e.ChildNodes)
                {
                    XmlElement f = fn as XmlElement;
                    if (f == null || f.Name != "F") continue;
                    r[f.GetAttribute("n")] = Parse(f);
                }
                store.Recs.Add(r);
            }
            return store;
        }

        private static object Parse(XmlElement f)
        {
            string t = f.GetAttribute("t");
            string s = f.InnerText;
            string[] parts = s.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            switch (t)
            {
                case "g": return new Guid(s.Trim());
                case "d": return DateTime.ParseExact(s.Trim(), DateFormat, CultureInfo.InvariantCulture);
                case "b": return bool.Parse(s.Trim());
                case "i": return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
                case "m": return decimal.Parse(s.Trim(), CultureInfo.InvariantCulture);
                case "gl": return parts.Select(p => new Guid(p)).ToList();
                case "dl": return parts.Select(p => DateTime.ParseExact(p, DateFormat, CultureInfo.InvariantCulture)).ToList();
                case "p":
                    string mask = f.GetAttribute("mask");
                    return new PhoneNumber(s, f.GetAttribute("raw"), mask == "" ? null : new Mask(mask),
                        f.GetAttribute("cc") == "" ? 0 : int.Parse(f.GetAttribute("cc"), CultureInfo.InvariantCulture));
                default: return s;
            }
        }

        internal void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ActDatabase");
            root.SetAttribute("Name", Name);
            root.SetAttribute("Host", Host);
            root.SetAttribute("Culture", Culture.Name);
            doc.AppendChild(root);
            foreach (Rec r in Recs)
            {
                XmlElement e = doc.CreateElement(r.Kind);
                foreach (KeyValuePair<string, object> kv in r.F)
                {
                    XmlElement f = doc.CreateElement("F");
                    f.SetAttribute("n", kv.Key);
                    string t;
                    f.InnerText = Format(kv.Value, f, out t);
                    if (t != "s") f.SetAttribute("t", t);
                    e.AppendChild(f);
                }
                root.AppendChild(e);
            }
            doc.Save(Path);
        }

        private static string Format(object v, XmlElement f, out string t)
        {
            if (v is Guid) { t = "g"; return v.ToString(); }
            if (v is DateTime) { t = "d"; return ((DateTime)v).ToString(DateFormat, CultureInfo.InvariantCulture); }
            if (v is bool) { t = "b"; return v.ToString(); }
            if (v is int || v is short || v is byte || v is long) { t = "i"; return Convert.ToString(v, CultureInfo.InvariantCulture); }
            if (v is decimal || v is double || v is float) { t = "m"; return Convert.ToString(v, CultureInfo.InvariantCulture); }
            if (v is List<Guid>) { t = "gl"; return string.Join(" ", ((List<Guid>)v).Select(g => g.ToString())); }
            if (v is List<DateTime>)
            {
                t = "dl";
                return string.Join(" ", ((List<DateTime>)v).Select(d => d.ToString(DateFormat, CultureInfo.InvariantCulture)));
            }
            PhoneNumber pn = v as PhoneNumber;
            if (pn != null)
            {
                t = "p";
                f.SetAttribute("cc", pn.CountryCode.ToString(CultureInfo.InvariantCulture));
                if (pn.RawNumber != null) f.SetAttribute("raw", pn.RawNumber);
                if (pn.Mask != null) f.SetAttribute("mask", pn.Mask.MaskText);
                return pn.FormattedNumber ?? "";
            }
            t = "s";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A session on one ACT! database file.</summary>
    public class ActFramework : IDisposable
    {
        internal ActStore Store;

        public ActFramework()
        {
        }

        public void LogOn(string databasePath, string userName, string password)
        {
            string path = FindFile(databasePath);
            if (path == null)
            {
                throw new InvalidLogonException("Database not found: " + databasePath);
            }
            Open(ActStore.Load(path), userName, password);
        }

        public void LogOn(string userName, string password, string host, string databaseName)
        {
            string path = FindFile(databaseName + ".pad");
            if (path == null)
            {
                throw new InvalidLogonException("Database " + databaseName + " not found on host " + host);
            }
            ActStore store = ActStore.Load(path);
            Open(store, userName, password);
            store.Host = host;
        }

        /// <summary>The file, its name matched without regard to case as on Windows; null when there is none.</summary>
        private static string FindFile(string path)
        {
            if (File.Exists(path)) return path;
            string dir = Path.GetDirectoryName(path);
            if (dir == "") dir = ".";
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase));
        }

        private void Open(ActStore store, string userName, string password)
        {
            Rec lockRec = store.Of("Lock").FirstOrDefault();
            if (lockRec != null)
            {
                LockInformation info = new LockInformation(lockRec.S("Host"), lockRec.S("UserName"), lockRec.S("LockReason"));
                throw new LockedDatabaseException("The database is locked.", info);
            }
            Rec user = store.Of("User").FirstOrDefault(u => string.Equals(u.S("UserLogOn"), userName, StringComparison.OrdinalIgnoreCase));
            if (user == null || (user.S("Password") ?? "") != (password ?? ""))
            {
                throw new InvalidLogonException("Invalid user name or password.");
            }
            store.LoggedOnUser = new User(store, user);
            Store = store;
        }

        public void LogOff()
        {
            Store = null;
        }

        public bool IsLoggedOn
        {
            get { return Store != null; }
        }

        public void Dispose()
        {
            LogOff();
        }

        internal ActStore Db
        {
            get
            {
                if (Store == null) throw new InvalidOperationException("Not logged on.");
                return Store;
            }
        }

        public User CurrentUser { get { return Db.LoggedOnUser; } }
        public string CurrentHost { get { return Db.Host; } }
        public string CurrentDatabase { get { return Db.Name; } }
        public ActDatabaseManager ActDatabase { get { return new ActDatabaseManager(Db); } }
        public DatabaseManager Database { get { return new DatabaseManager(Db); } }
        public ContactManager Contacts { get { return new ContactManager(Db); } }
        public GroupManager Groups { get { return new GroupManager(Db); } }
        public ActivityManager Activities { get { return new ActivityManager(Db); } }
        public HistoryManager Histories { get { return new HistoryManager(Db); } }
        public NoteManager Notes { get { return new NoteManager(Db); } }
        public OpportunityManager Opportunities { get { return new OpportunityManager(Db); } }
        public UserManager Users { get { return new UserManager(Db); } }
        public CalendarDelegateManager CalendarDelegates { get { return new CalendarDelegateManager(Db); } }
        public LookupManager Lookups { get { return new LookupManager(Db); } }
        public FieldManager Fields { get { return new FieldManager(Db); } }
        public SchemaMetaData SchemaMetaData { get { return new SchemaMetaData(Db); } }
        public PickListManager PickLists { get { return new PickListManager(Db); } }
        public PhoneManager PhoneManager { get { return new PhoneManager(Db); } }
        public ProductManager Products { get { return new ProductManager(Db); } }
        public StageManager StageManager { get { return new StageManager(Db); } }
        public SynchronizationManager SynchronizationManager { get { return new SynchronizationManager(Db); } }

        /// <summary>Descriptor of any "TABLE.COLUMN" of the database.</summary>
        public MutableEntityFieldDescriptor GetFieldDescriptor(string name, bool realName)
        {
            return Schema.Find(Db, name);
        }
    }

    public class InvalidLogonException : Exception
    {
        public InvalidLogonException(string message) : base(message)
        {
        }
    }

    public class LockInformation
    {
        public LockInformation(string host, string userName, object lockReason)
        {
            Host = host;
            UserName = userName;
            LockReason = lockReason;
        }

        public string Host { get; private set; }
        public string UserName { get; private set; }
        public object LockReason { get; private set; }
    }

    public class LockedDatabaseException : Exception
    {
        public LockedDatabaseException(string message, LockInformation info) : base(message)
        {
            LockInformation = info;
        }

        public LockInformation LockInformation { get; private set; }
    }

    public class PendingLockDatabaseException : Exception
    {
        public PendingLockDatabaseException(string message, LockInformation info) : base(message)
        {
            LockInformation = info;
        }

        public LockInformation LockInformation { get; private set; }
    }

    /// <summary>A condition on the fields of a record.</summary>
    public interface IFilterCriteria
    {
    }

    internal interface IRecFilter
    {
        bool Matches(Rec r);
    }

    public class InFilterCriteria : IFilterCriteria, IRecFilter
    {
        private readonly MutableEntityFieldDescriptor m_field;
        private readonly object[] m_values;

        public InFilterCriteria(MutableEntityFieldDescriptor field, int[] values)
        {
            m_field = field;
            m_values = values.Cast<object>().ToArray();
        }

        public InFilterCriteria(MutableEntityFieldDescriptor field, string[] values)
        {
            m_field = field;
            m_values = values.Cast<object>().ToArray();
        }

        bool IRecFilter.Matches(Rec r)
        {
            object v = m_field.Read(r);
            return v != null && m_values.Any(x => string.Equals(x.ToString(), v.ToString(), StringComparison.OrdinalIgnoreCase));
        }
    }

    public class DateFilterCriteria : IFilterCriteria, IRecFilter
    {
        private readonly MutableEntityFieldDescriptor m_field;
        private readonly DateTime m_from, m_to;

        public DateFilterCriteria(MutableEntityFieldDescriptor field, DateTime from, DateTime to)
        {
            m_field = field;
            m_from = from;
            m_to = to;
        }

        bool IRecFilter.Matches(Rec r)
        {
            object d = m_field.Read(r);
            return d is DateTime && (DateTime)d >= m_from && (DateTime)d <= m_to;
        }
    }

    public static class ComparisonFilterCriteria
    {
        public enum Operation
        {
            GreaterThan,
            LessThan,
            EqualTo
        }
    }

    public static class FilterClause
    {
        public enum LogicalConnector
        {
            And,
            OR
        }
    }

    internal static class FilterMatch
    {
        internal static bool All(IEnumerable<IFilterCriteria> criteria, Rec r)
        {
            return criteria == null || criteria.OfType<IRecFilter>().All(c => c.Matches(r));
        }
    }
}
