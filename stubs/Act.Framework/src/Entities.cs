// Stand-in for the ACT! SDK: entities with field bags, contacts, groups, users, lookups and calendar
// delegation, kept in the stand-in's XML database file (format: see ActFramework.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Framework.Groups;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Users;
using Act.Shared.Collections;

namespace Act.Shared.Collections
{
    /// <summary>Sort order on one field.</summary>
    public class SortCriteria
    {
        public SortCriteria(MutableEntityFieldDescriptor field, ListSortDirection direction)
        {
            Field = field;
            Direction = direction;
        }

        internal MutableEntityFieldDescriptor Field { get; private set; }
        internal ListSortDirection Direction { get; private set; }

        internal static List<Rec> Apply(IEnumerable<Rec> recs, SortCriteria[] sort)
        {
            List<Rec> list = recs.ToList();
            if (sort == null) return list;
            foreach (SortCriteria s in sort.Reverse())
            {
                if (s == null || s.Field == null) continue;
                string key = s.Field.Key;
                list = (s.Direction == ListSortDirection.Descending
                    ? list.OrderByDescending(r => r[key] as IComparable, Comparer<IComparable>.Default)
                    : list.OrderBy(r => r[key] as IComparable, Comparer<IComparable>.Default)).ToList();
            }
            return list;
        }
    }
}

namespace Act.Framework.Entities
{
    /// <summary>A stored record with an ID. Two entities are equal when they are the same record.</summary>
    public class Entity
    {
        internal readonly ActStore Store;
        internal readonly Rec Rec;

        internal Entity(ActStore store, Rec rec)
        {
            Store = store;
            Rec = rec;
            if (rec.Id == Guid.Empty) rec["ID"] = Guid.NewGuid();
        }

        public Guid ID { get { return Rec.Id; } }

        public override bool Equals(object obj)
        {
            Entity e = obj as Entity;
            return e != null && e.Rec.Kind == Rec.Kind && e.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }

    public enum AccessType
    {
        Public,
        Private,
        Limited
    }
}

namespace Act.Framework.MutableEntities
{
    /// <summary>An entity whose columns are read and written as "TABLE.COLUMN" and saved by Update.</summary>
    public class MutableEntity : Entity
    {
        internal MutableEntity(ActStore store, Rec rec) : base(store, rec)
        {
        }

        internal virtual string Table { get { return ""; } }

        public FieldValues Fields { get { return new FieldValues(Rec); } }

        public virtual void Update()
        {
            DateTime now = DateTime.Now;
            if (Rec[Table + ".CREATEDATE"] == null) Rec[Table + ".CREATEDATE"] = now;
            Rec[Table + ".EDITDATE"] = now;
            Store.Put(Rec);
        }

        public class FieldValues
        {
            private readonly Rec m_rec;

            internal FieldValues(Rec rec)
            {
                m_rec = rec;
            }

            public object this[string name, bool realName]
            {
                get { return m_rec[name]; }
                set { m_rec[name] = value; }
            }
        }
    }

    public class MutableEntityManager
    {
        internal readonly ActStore Store;

        internal MutableEntityManager(ActStore store)
        {
            Store = store;
        }

        public virtual MutableEntityFieldDescriptor GetFieldDescriptor(string name, bool realName)
        {
            return Schema.Find(Store, name);
        }
    }

    /// <summary>Describes one column; its values live under "TABLE.COLUMN" in the records.</summary>
    public class MutableEntityFieldDescriptor
    {
        internal MutableEntityFieldDescriptor(string table, string column, string displayName)
        {
            TableName = table;
            ColumnName = column;
            DisplayName = displayName;
        }

        public string TableName { get; private set; }
        public string ColumnName { get; private set; }
        public string DisplayName { get; private set; }
        internal string Key { get { return TableName == "" ? ColumnName : TableName + "." + ColumnName; } }

        /// <summary>Reads the column's value from a record; a few columns are worked out from others.</summary>
        internal Func<Rec, object> Reader;

        internal object Read(Rec r)
        {
            return Reader == null ? r[Key] : Reader(r);
        }

        public object GetValue(object entity)
        {
            return Read(((Entity)entity).Rec);
        }

        public void SetValue(object entity, object value)
        {
            ((Entity)entity).Rec[Key] = value;
        }
    }
}

namespace Act.Framework.Contacts
{
    public enum ContactType
    {
        Person,
        User
    }

    public class Contact : MutableEntity
    {
        internal Contact(ActStore store, Rec rec) : base(store, rec)
        {
        }

        internal override string Table { get { return "TBL_CONTACT"; } }

        public string FullName
        {
            get { return Rec.S("TBL_CONTACT.FULLNAME"); }
            set { Rec["TBL_CONTACT.FULLNAME"] = value; }
        }

        public string FirstName { get { return Rec.S("TBL_CONTACT.FIRSTNAME"); } }
        public string LastName { get { return Rec.S("TBL_CONTACT.LASTNAME"); } }
        public DateTime Created { get { return Rec.D("TBL_CONTACT.CREATEDATE"); } }
        public DateTime LastModified { get { return Rec.D("TBL_CONTACT.EDITDATE"); } }

        /// <summary>Every contact of the stand-in is a person; a user's contact is told by ActivityContact.</summary>
        public ContactType ContactType
        {
            get { return ContactType.Person; }
        }

        internal bool IsUser { get { return Store.Find("User", ID) != null; } }

        public AccessType AccessType
        {
            get { return Rec.B("TBL_CONTACT.ISPRIVATE") ? AccessType.Private : AccessType.Public; }
        }

        public OpportunityList GetOpportunities(SortCriteria[] sort, IFilterCriteria[] filter)
        {
            return new OpportunityManager(Store).GetOpportunitiesByContact(ID, sort, filter);
        }

        public ContactFieldCollection ContactFields { get { return new ContactFieldCollection(this); } }

        public override void Update()
        {
            if (Rec["TBL_CONTACT.CREATEUSERNAME"] == null && Store.LoggedOnUser != null)
            {
                Contact me = new ContactManager(Store).GetMyRecord();
                Rec["TBL_CONTACT.CREATEUSERNAME"] = me == null ? Store.LoggedOnUser.UserLogOn : me.FullName;
            }
            if (Rec["TBL_CONTACT.ISPRIVATE"] == null) Rec["TBL_CONTACT.ISPRIVATE"] = false;
            base.Update();
        }

        public class ContactFieldCollection
        {
            private readonly Contact m_contact;

            internal ContactFieldCollection(Contact contact)
            {
                m_contact = contact;
            }

            public void SetNameParts(string fullName, string firstName, string middleName, string lastName)
            {
                m_contact.Rec["TBL_CONTACT.FULLNAME"] = fullName;
                m_contact.Rec["TBL_CONTACT.FIRSTNAME"] = firstName;
                m_contact.Rec["TBL_CONTACT.MIDDLENAME"] = middleName;
                m_contact.Rec["TBL_CONTACT.LASTNAME"] = lastName;
            }
        }
    }

    public class ContactList : ICollection
    {
        private readonly ActStore m_store;
        private readonly List<Contact> m_items;
        private readonly Contact m_parent;

        internal ContactList(ActStore store, IEnumerable<Rec> recs, Contact parent = null)
        {
            m_store = store;
            m_items = recs.Select(r => new Contact(store, r)).ToList();
            m_parent = parent;
        }

        internal IEnumerable<Contact> Items { get { return m_items; } }

        public int Count { get { return m_items.Count; } }
        public Contact this[int index] { get { return m_items[index]; } }

        /// <summary>A new secondary contact of the list's primary contact; stored on Update.</summary>
        public object AddNew()
        {
            Rec r = new Rec("Contact");
            if (m_parent != null) r["ParentId"] = m_parent.ID;
            Contact c = new Contact(m_store, r);
            m_items.Add(c);
            return c;
        }

        public void Remove(Contact contact)
        {
            m_items.Remove(contact);
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)m_items).CopyTo(array, index);
        }

        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    public class ContactFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal ContactFieldDescriptor(string table, string column, string displayName) : base(table, column, displayName)
        {
        }
    }

    public interface IContactSource
    {
        ContactList GetContacts(SortCriteria[] sort);
    }

    public class ContactManager : MutableEntityManager
    {
        internal ContactManager(ActStore store) : base(store)
        {
        }

        internal ContactList List(IEnumerable<Rec> recs, SortCriteria[] sort)
        {
            return new ContactList(Store, SortCriteria.Apply(recs, sort));
        }

        internal IEnumerable<Rec> Primary { get { return Store.Of("Contact").Where(r => r.G("ParentId") == Guid.Empty); } }

        public Contact GetMyRecord()
        {
            Rec r = Store.Find("Contact", Store.LoggedOnUser.ID);
            return r == null ? null : new Contact(Store, r);
        }

        public ContactList GetContactsByID(SortCriteria[] sort, Guid[] ids)
        {
            return List(ids.Select(id => Store.Find("Contact", id)).Where(r => r != null).Distinct(), sort);
        }

        public ContactList GetContacts(SortCriteria[] sort)
        {
            return List(Primary, sort);
        }

        public ContactList GetContactAsContactList(Contact contact)
        {
            return new ContactList(Store, new[] { contact.Rec });
        }

        public ContactList GetContactsUsers(SortCriteria[] sort)
        {
            return List(Primary.Where(r => Store.Find("User", r.Id) != null), sort);
        }

        public ContactList GetSecondaryContacts(SortCriteria[] sort, Contact contact)
        {
            return new ContactList(Store, SortCriteria.Apply(Store.Of("Contact").Where(r => r.G("ParentId") == contact.ID), sort), contact);
        }

        public ContactFieldDescriptor GetContactFieldDescriptor(string name)
        {
            return Schema.Find(Store, name) as ContactFieldDescriptor;
        }

        public ContactFieldDescriptor GetContactFieldDescriptor(string name, bool realName)
        {
            return GetContactFieldDescriptor(name);
        }

        public ContactFieldDescriptor[] GetContactFieldDescriptors()
        {
            return Schema.Columns(Store, RecordType.Contact).Cast<ContactFieldDescriptor>().ToArray();
        }

        public Contact CreateContact()
        {
            return new Contact(Store, new Rec("Contact"));
        }

        /// <summary>Deletes the contact and its secondary contacts.</summary>
        public void DeleteContact(Contact contact)
        {
            foreach (Rec r in Store.Of("Contact").Where(r => r.G("ParentId") == contact.ID))
            {
                Store.Recs.Remove(r);
            }
            Store.Remove(contact.Rec);
        }
    }
}

namespace Act.Framework.Groups
{
    public class Group : MutableEntity
    {
        internal Group(ActStore store, Rec rec) : base(store, rec)
        {
        }

        internal override string Table { get { return "TBL_GROUP"; } }

        public string Name
        {
            get { return Rec.S("TBL_GROUP.NAME"); }
            set { Rec["TBL_GROUP.NAME"] = value; }
        }

        public bool HasSubGroups { get { return Store.Of("Group").Any(r => r.G("ParentId") == ID); } }

        public int HierarchyLevel
        {
            get
            {
                int level = 0;
                for (Rec p = Store.Find("Group", Rec.G("ParentId")); p != null; p = Store.Find("Group", p.G("ParentId"))) level++;
                return level;
            }
        }

        public void SetParent(Group parent)
        {
            Rec["ParentId"] = parent == null ? (object)null : parent.ID;
        }

        public void ClearStaticContacts()
        {
            Rec.L("Members").Clear();
        }

        public void AppendStaticContacts(ContactList contacts)
        {
            List<Guid> members = Rec.L("Members");
            foreach (Contact c in contacts.Items)
            {
                if (!members.Contains(c.ID)) members.Add(c.ID);
            }
        }

        public ContactList GetContacts(SortCriteria[] sort)
        {
            return new ContactManager(Store).GetContactsByID(sort, Rec.L("Members").ToArray());
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class GroupList
    {
        private List<Group> m_items;

        internal GroupList(ActStore store, IEnumerable<Rec> recs)
        {
            m_items = recs.Select(r => new Group(store, r)).ToList();
        }

        public int Count { get { return m_items.Count; } }
        public Group this[int index] { get { return m_items[index]; } }

        public void Sort(SortCriteria[] sort)
        {
            List<Rec> recs = SortCriteria.Apply(m_items.Select(g => g.Rec), sort);
            m_items = recs.Select(r => m_items.First(g => g.Rec == r)).ToList();
        }

        public bool Contains(Group group)
        {
            return m_items.Contains(group);
        }
    }

    public class GroupFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal GroupFieldDescriptor(string table, string column, string displayName) : base(table, column, displayName)
        {
        }
    }

    public interface IGroupSource
    {
    }

    public class GroupManager : MutableEntityManager
    {
        internal GroupManager(ActStore store) : base(store)
        {
        }

        public GroupList GetGroups(SortCriteria[] sort)
        {
            return new GroupList(Store, SortCriteria.Apply(Store.Of("Group"), sort));
        }

        public GroupList GetGroupsByID(SortCriteria[] sort, Guid[] ids)
        {
            return new GroupList(Store, SortCriteria.Apply(ids.Select(id => Store.Find("Group", id)).Where(r => r != null).Distinct(), sort));
        }

        public Group CreateGroup()
        {
            return new Group(Store, new Rec("Group"));
        }

        public GroupList GetSubGroups(Group group, SortCriteria[] sort)
        {
            return new GroupList(Store, SortCriteria.Apply(Store.Of("Group").Where(r => r.G("ParentId") == group.ID), sort));
        }

        public GroupFieldDescriptor GetGroupFieldDescriptor(string name, bool realName)
        {
            return Schema.Find(Store, name) as GroupFieldDescriptor;
        }
    }
}

namespace Act.Framework.Companies
{
    public interface ICompanySource
    {
    }
}

namespace Act.Framework.Users
{
    public enum Status
    {
        LoggedOn,
        LoggedOff
    }

    public class Role
    {
        internal Role(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class User
    {
        internal readonly Rec Rec;

        internal User(ActStore store, Rec rec)
        {
            Rec = rec;
        }

        public Guid ID { get { return Rec.Id; } }
        public string UserLogOn { get { return Rec.S("UserLogOn"); } }
        public Role Role { get { return new Role(Rec.S("Role") ?? ""); } }
        public Status Status { get { return Rec.S("Status") == "LoggedOn" ? Status.LoggedOn : Status.LoggedOff; } }
    }

    public class UserManager
    {
        private readonly ActStore m_store;

        internal UserManager(ActStore store)
        {
            m_store = store;
        }

        public User[] Users { get { return m_store.Of("User").Select(r => new User(m_store, r)).ToArray(); } }

        public User GetUser(Guid id)
        {
            Rec r = m_store.Find("User", id);
            return r == null ? null : new User(m_store, r);
        }
    }
}

namespace Act.Framework.Lookups
{
    using Act.Framework.Companies;

    public enum LogicalOperator
    {
        And,
        Or,
        End
    }

    public enum OperatorEnum
    {
        EqualTo,
        Equals = EqualTo
    }

    public enum ValueEnum
    {
        Checked,
        True,
        False
    }

    public class CriteriaColumn
    {
        internal CriteriaColumn(string key)
        {
            Key = key;
        }

        internal string Key { get; private set; }

        internal bool Matches(Rec r, object value)
        {
            object v = r[Key];
            if (value is ValueEnum) return (v is bool && (bool)v) == ((ValueEnum)value != ValueEnum.False);
            return v != null && value != null && string.Equals(v.ToString(), value.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class Criteria
    {
        public Criteria(LogicalOperator logicalOperator, byte openParens, byte closeParens, CriteriaColumn column,
            OperatorEnum op, object value)
        {
            Operator = logicalOperator;
            Column = column;
            Value = value;
        }

        internal LogicalOperator Operator { get; private set; }
        internal CriteriaColumn Column { get; private set; }
        internal object Value { get; private set; }
    }

    public class ContactLookup : IContactSource
    {
        private readonly ActStore m_store;
        private readonly List<Rec> m_recs;

        internal ContactLookup(ActStore store, IEnumerable<Rec> recs)
        {
            m_store = store;
            m_recs = recs.ToList();
        }

        public ContactList GetContacts(SortCriteria[] sort)
        {
            return new ContactList(m_store, SortCriteria.Apply(m_recs, sort));
        }
    }

    public class GroupLookup
    {
        private readonly ActStore m_store;
        private readonly List<Rec> m_recs;

        internal GroupLookup(ActStore store, IEnumerable<Rec> recs)
        {
            m_store = store;
            m_recs = recs.ToList();
        }

        public GroupList GetGroups(SortCriteria[] sort)
        {
            return new GroupList(m_store, SortCriteria.Apply(m_recs, sort));
        }
    }

    public class LookupManager
    {
        private readonly ActStore m_store;

        internal LookupManager(ActStore store)
        {
            m_store = store;
        }

        public CriteriaColumn GetCriteriaColumn(ContactFieldDescriptor field)
        {
            return new CriteriaColumn(field.Key);
        }

        public CriteriaColumn GetCriteriaColumn(string table, string column, bool realName)
        {
            return new CriteriaColumn(table + "." + column);
        }

        /// <summary>Contacts meeting the criteria, read left to right with And/Or.</summary>
        public ContactLookup LookupContactsReplace(Criteria[] criteria, bool includeUsers, bool includePrivate)
        {
            List<Rec> found = new ContactManager(m_store).Primary.Where(r =>
            {
                bool result = true;
                LogicalOperator op = LogicalOperator.And;
                foreach (Criteria c in criteria)
                {
                    bool m = c.Column.Matches(r, c.Value);
                    result = op == LogicalOperator.Or ? result || m : result && m;
                    op = c.Operator;
                }
                return result;
            }).ToList();
            return new ContactLookup(m_store, found);
        }

        public ContactLookup LookupContactsReplace(object value, OperatorEnum op, CriteriaColumn column, bool includeUsers, bool includePrivate)
        {
            return new ContactLookup(m_store, new ContactManager(m_store).Primary.Where(r => column.Matches(r, value)));
        }

        public GroupLookup LookupGroupsReplace(string value, OperatorEnum op, Groups.GroupFieldDescriptor field)
        {
            return new GroupLookup(m_store, m_store.Of("Group").Where(r => string.Equals(r.S(field.Key), value, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Contacts that synchronization with the given remote database changed inside the range: those whose
        /// LastSyncDBID names it and whose EDITDATE (local time) lies in the range (UTC).
        /// </summary>
        public void LastSyncLookup(System.Data.DataSet dataSet, out IGroupSource groups, out ICompanySource companies,
            out IContactSource contacts, string lookupType, string entityType, Guid syncDBID, DateTime from, DateTime to,
            bool includeGroups, bool includeCompanies, bool includeContacts, bool replace, Guid myRecordId)
        {
            groups = null;
            companies = null;
            contacts = new ContactLookup(m_store, new ContactManager(m_store).Primary.Where(r => r.G("LastSyncDBID") == syncDBID
                && r.D("TBL_CONTACT.EDITDATE").ToUniversalTime() >= from.ToUniversalTime() && r.D("TBL_CONTACT.EDITDATE").ToUniversalTime() <= to.ToUniversalTime()));
        }
    }
}

namespace Act.Framework.CalendarDelegates
{
    public enum CalendarAccessLevel
    {
        None,
        ReadOnly,
        AddEdit
    }

    public class CalendarDelegateGrantor
    {
        internal CalendarDelegateGrantor(Guid contactId, CalendarAccessLevel level)
        {
            ContactId = contactId;
            CalendarAccessLevel = level;
        }

        /// <summary>The granting user's contact; its ID is the user's ID.</summary>
        public Guid ContactId { get; private set; }
        public CalendarAccessLevel CalendarAccessLevel { get; private set; }
    }

    public class GrantorList : Act.Framework.CustomEntities.CustomEntityList<CalendarDelegateGrantor>
    {
        internal GrantorList(List<CalendarDelegateGrantor> items) : base(items)
        {
        }
    }

    public class CalendarDelegateManager
    {
        private readonly ActStore m_store;

        internal CalendarDelegateManager(ActStore store)
        {
            m_store = store;
        }

        /// <summary>The logged-on user (full access to the own calendar) and the users who granted him access.</summary>
        public GrantorList UsersDelegationGrantorList(object users, object sort)
        {
            List<CalendarDelegateGrantor> list = new List<CalendarDelegateGrantor> { UserAsDelegationGrantor() };
            foreach (Rec d in m_store.Of("Delegation").Where(d => d.G("GranteeId") == m_store.LoggedOnUser.ID))
            {
                CalendarAccessLevel level;
                if (!Enum.TryParse(d.S("Level"), out level)) level = CalendarAccessLevel.None;
                list.Add(new CalendarDelegateGrantor(d.G("GrantorId"), level));
            }
            return new GrantorList(list);
        }

        public CalendarDelegateGrantor UserAsDelegationGrantor()
        {
            User me = m_store.LoggedOnUser;
            return new CalendarDelegateGrantor(me.ID, CalendarAccessLevel.AddEdit);
        }
    }
}
