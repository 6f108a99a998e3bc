// Stand-in for the ACT! SDK: opportunities with their product lines, the product and sales-process
// catalogues, phone numbers, remote-sync information and the database itself, kept in the stand-in's XML
// database file (format: see ActFramework.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Users;
using Act.Shared.Collections;

namespace Act.Framework.Opportunities
{
    /// <summary>
    /// The values are those kept in STATUSNUM. A closed status prints as "Won" or "Lost" (checked
    /// under Mono 6.8, which prints the alias declared second).
    /// </summary>
    public enum OpportunityStatus
    {
        Open = 0,
        ClosedWon = 1,
        Won = ClosedWon,
        ClosedLost = 2,
        Lost = ClosedLost,
        Inactive = 3
    }

    public enum ProcessStatus
    {
        Active,
        Inactive
    }

    public class Opportunity : MutableEntity
    {
        internal Opportunity(ActStore store, Rec rec) : base(store, rec)
        {
        }

        internal override string Table { get { return "TBL_OPPORTUNITY"; } }

        public string Name { get { return Rec.S("TBL_OPPORTUNITY.NAME"); } set { Rec["TBL_OPPORTUNITY.NAME"] = value; } }
        public DateTime Created { get { return Rec.D("TBL_OPPORTUNITY.CREATEDATE"); } }
        public DateTime LastModified { get { return Rec.D("TBL_OPPORTUNITY.EDITDATE"); } }

        public string[] ContactNames
        {
            get { return Rec.L("Contacts").Select(id => Store.Find("Contact", id)).Where(c => c != null).Select(c => c.S("TBL_CONTACT.FULLNAME")).ToArray(); }
        }

        public ContactList GetContacts(SortCriteria[] sort)
        {
            return new ContactManager(Store).GetContactsByID(sort, Rec.L("Contacts").ToArray());
        }

        public CustomEntityList<OpportunityProduct> GetProducts(SortCriteria[] sort)
        {
            return new CustomEntityList<OpportunityProduct>(SortCriteria.Apply(Store.Of("OpportunityProduct").Where(r => r.G("OpportunityId") == ID), sort)
                .Select(r => new OpportunityProduct(Store, r)).ToList());
        }

        public Guid RecordManagerID { get { return Rec.G("TBL_OPPORTUNITY.MANAGEUSERID"); } }

        public void SetRecordManager(User user)
        {
            Rec["TBL_OPPORTUNITY.MANAGEUSERID"] = user.ID;
        }

        public Stage Stage
        {
            get { Rec s = Store.Find("Stage", Rec.G("StageId")); return s == null ? null : new Stage(Store, s); }
            set { Rec["StageId"] = value == null ? (object)null : value.ID; }
        }

        public int Probability { get { return Rec.I("TBL_OPPORTUNITY.PROBABILITY"); } set { Rec["TBL_OPPORTUNITY.PROBABILITY"] = value; } }
        public DateTime OpenDate { get { return Rec.D("TBL_OPPORTUNITY.OPENDATE"); } set { Rec["TBL_OPPORTUNITY.OPENDATE"] = value; } }
        public DateTime EstimatedCloseDate { get { return Rec.D("TBL_OPPORTUNITY.ESTIMATEDCLOSEDATE"); } set { Rec["TBL_OPPORTUNITY.ESTIMATEDCLOSEDATE"] = value; } }
        public DateTime ActualCloseDate { get { return Rec.D("TBL_OPPORTUNITY.ACTUALCLOSEDATE"); } set { Rec["TBL_OPPORTUNITY.ACTUALCLOSEDATE"] = value; } }

        public OpportunityStatus Status
        {
            get { return (OpportunityStatus)Rec.I("TBL_OPPORTUNITY.STATUSNUM"); }
            set { Rec["TBL_OPPORTUNITY.STATUSNUM"] = (int)value; }
        }

        public void UpdateContacts(Guid[] add, Guid[] remove)
        {
            List<Guid> contacts = Rec.L("Contacts");
            if (remove != null) contacts.RemoveAll(remove.Contains);
            if (add != null) contacts.AddRange(add.Where(id => !contacts.Contains(id)));
            Update();
        }
    }

    public class OpportunityList
    {
        internal readonly List<Opportunity> Items;

        internal OpportunityList(List<Opportunity> items)
        {
            Items = items;
        }

        public int Count { get { return Items.Count; } }
        public Opportunity this[int index] { get { return Items[index]; } }
    }

    public class OpportunityProduct
    {
        internal readonly ActStore Store;
        internal readonly Rec Rec;

        internal OpportunityProduct(ActStore store, Rec rec)
        {
            Store = store;
            Rec = rec;
            if (rec.Id == Guid.Empty) rec["ID"] = Guid.NewGuid();
        }

        public Guid ID { get { return Rec.Id; } }
        public DateTime CreateDate { get { return Rec.D("CreateDate"); } }
        public DateTime EditDate { get { return Rec.D("EditDate"); } }
        public string Name { get { return Rec.S("Name"); } set { Rec["Name"] = value; } }
        public string ItemNumber { get { return Rec.S("ItemNumber"); } set { Rec["ItemNumber"] = value; } }
        public Guid ProductID { get { return Rec.G("ProductId"); } set { Rec["ProductId"] = value; } }
        public decimal Quantity { get { return Rec.M("Quantity"); } set { Rec["Quantity"] = value; } }
        public decimal Cost { get { return Rec.M("Cost"); } set { Rec["Cost"] = value; } }
        public decimal Price { get { return Rec.M("Price"); } set { Rec["Price"] = value; } }
        public decimal Discount { get { return Rec.M("Discount"); } set { Rec["Discount"] = value; } }

        /// <summary>The unit price after the discount (per cent).</summary>
        public decimal DiscountPrice { get { return Price * (100m - Discount) / 100m; } }

        public void SetOpportunities(OpportunityList opportunities)
        {
            Rec["OpportunityId"] = opportunities.Count == 0 ? (object)null : opportunities[0].ID;
        }

        public void Update()
        {
            DateTime now = DateTime.Now;
            if (Rec["CreateDate"] == null) Rec["CreateDate"] = now;
            Rec["EditDate"] = now;
            Store.Put(Rec);
        }
    }

    public class Process
    {
        private readonly ActStore m_store;
        private readonly Rec m_rec;

        internal Process(ActStore store, Rec rec)
        {
            m_store = store;
            m_rec = rec;
        }

        public Guid ID { get { return m_rec.Id; } }
        public string Name { get { return m_rec.S("Name"); } }
        public string Description { get { return m_rec.S("Description"); } }

        public Stage[] Stages
        {
            get { return m_store.Of("Stage").Where(s => s.G("ProcessId") == ID).OrderBy(s => s.I("Number")).Select(s => new Stage(m_store, s)).ToArray(); }
        }

        public ProcessStatus Status { get { return m_rec.S("Status") == "Inactive" ? ProcessStatus.Inactive : ProcessStatus.Active; } }
    }

    public class Stage
    {
        private readonly ActStore m_store;
        private readonly Rec m_rec;

        internal Stage(ActStore store, Rec rec)
        {
            m_store = store;
            m_rec = rec;
        }

        public Guid ID { get { return m_rec.Id; } }
        public string Name { get { return m_rec.S("Name"); } }
        public string Description { get { return m_rec.S("Description"); } }
        public int Number { get { return m_rec.I("Number"); } }
        public int Probability { get { return m_rec.I("Probability"); } }

        public Process Process
        {
            get { Rec p = m_store.Find("Process", m_rec.G("ProcessId")); return p == null ? null : new Process(m_store, p); }
        }
    }

    public class StageManager
    {
        private readonly ActStore m_store;

        internal StageManager(ActStore store)
        {
            m_store = store;
        }

        public Process[] Processes { get { return m_store.Of("Process").Select(p => new Process(m_store, p)).ToArray(); } }

        public Stage GetStage(Guid id)
        {
            Rec s = m_store.Find("Stage", id);
            return s == null ? null : new Stage(m_store, s);
        }
    }

    public class Product
    {
        internal Product(Rec rec)
        {
            ID = rec.Id;
            Name = rec.S("Name");
            ItemNumber = rec.S("ItemNumber");
            Cost = rec.M("Cost");
            Price = rec.M("Price");
        }

        public Guid ID { get; private set; }
        public string Name { get; private set; }
        public string ItemNumber { get; private set; }
        public decimal Cost { get; private set; }
        public decimal Price { get; private set; }
    }

    public class ProductList : Act.Framework.CustomEntities.CustomEntityList<Product>
    {
        internal ProductList(List<Product> items) : base(items)
        {
        }
    }

    public class OpportunityManager : MutableEntityManager
    {
        internal OpportunityManager(ActStore store) : base(store)
        {
        }

        private OpportunityList List(IEnumerable<Rec> recs, SortCriteria[] sort)
        {
            return new OpportunityList(SortCriteria.Apply(recs, sort).Select(r => new Opportunity(Store, r)).ToList());
        }

        public OpportunityList GetOpportunitiesByID(SortCriteria[] sort, params Guid[] ids)
        {
            return List(ids.Select(id => Store.Find("Opportunity", id)).Where(r => r != null).Distinct(), sort);
        }

        public OpportunityList GetOpportunitiesByContact(Guid contactId, SortCriteria[] sort, IFilterCriteria[] criteria)
        {
            return List(Store.Of("Opportunity").Where(r => r.L("Contacts").Contains(contactId) && FilterMatch.All(criteria, r)), sort);
        }

        public Opportunity CreateOpportunity()
        {
            Rec r = new Rec("Opportunity");
            r["TBL_OPPORTUNITY.STATUSNUM"] = (int)OpportunityStatus.Open;
            return new Opportunity(Store, r);
        }

        /// <summary>Deletes the opportunity with its product lines.</summary>
        public void DeleteMutableEntity(Opportunity opportunity)
        {
            Store.Recs.RemoveAll(r => r.Kind == "OpportunityProduct" && r.G("OpportunityId") == opportunity.ID);
            Store.Remove(opportunity.Rec);
        }

        public MutableEntityFieldDescriptor[] GetMutableEntityFieldDescriptors()
        {
            return Schema.Columns(Store, RecordType.Opportunity).ToArray();
        }

        public MutableEntityFieldDescriptor GetMutableEntityFieldDescriptor(string name)
        {
            return Schema.Find(Store, name, "TBL_OPPORTUNITY");
        }

        public MutableEntityFieldDescriptor GetMutableEntityFieldDescriptor(string name, bool realName)
        {
            return Schema.Find(Store, name, "TBL_OPPORTUNITY");
        }

        /// <summary>The opportunity's sales process, read as the process name.</summary>
        public MutableEntityFieldDescriptor GetProcessFieldDescriptor()
        {
            MutableEntityFieldDescriptor field = Schema.Find(Store, "TBL_OPPORTUNITY.PROCESSID");
            ActStore store = Store;
            field.Reader = r =>
            {
                Stage stage = new Opportunity(store, r).Stage;
                return stage == null || stage.Process == null ? null : stage.Process.Name;
            };
            return field;
        }

        public MutableEntityFieldDescriptor GetUserFieldDescriptor()
        {
            return Schema.Find(Store, "TBL_OPPORTUNITY.MANAGEUSERID");
        }

        public OpportunityList GetOpportunityAsOpportunityList(Opportunity opportunity)
        {
            return new OpportunityList(new List<Opportunity> { opportunity });
        }
    }
}

namespace Act.Framework.CustomEntities
{
    public class CustomEntityList<T>
    {
        private readonly List<T> m_items;

        internal CustomEntityList(List<T> items)
        {
            m_items = items;
        }

        public int Count { get { return m_items.Count; } }
        public T this[int index] { get { return m_items[index]; } }
    }

    public class CustomSubEntityManager<T>
    {
        private readonly Func<T> m_create;
        private readonly Action<T> m_delete;

        internal CustomSubEntityManager(Func<T> create, Action<T> delete)
        {
            m_create = create;
            m_delete = delete;
        }

        public T CreateCustomEntity()
        {
            return m_create();
        }

        public void DeleteCustomEntity(T entity)
        {
            m_delete(entity);
        }
    }
}

namespace Act.Framework.Products
{
    using Act.Framework.Opportunities;

    public class ProductManager
    {
        private readonly ActStore m_store;

        internal ProductManager(ActStore store)
        {
            m_store = store;
        }

        public ProductList GetProducts(SortCriteria[] sort)
        {
            return new ProductList(SortCriteria.Apply(m_store.Of("Product"), sort).Select(r => new Product(r)).ToList());
        }

        public CustomSubEntityManager<OpportunityProduct> OpportunityProductManager
        {
            get
            {
                return new CustomSubEntityManager<OpportunityProduct>(
                    () => new OpportunityProduct(m_store, new Rec("OpportunityProduct")),
                    p => m_store.Remove(p.Rec));
            }
        }

        public CustomEntityList<OpportunityProduct> GetOpportunityProduct(Guid id)
        {
            return new CustomEntityList<OpportunityProduct>(m_store.Of("OpportunityProduct").Where(r => r.Id == id)
                .Select(r => new OpportunityProduct(m_store, r)).ToList());
        }
    }
}

namespace Act.Framework.Phones
{
    public class Mask
    {
        public Mask(string maskText)
        {
            MaskText = maskText;
        }

        public string MaskText { get; private set; }
    }

    public class Country
    {
        internal Country(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class PhoneNumber
    {
        public PhoneNumber(string formattedNumber, string rawNumber, Mask mask, int countryCode)
        {
            FormattedNumber = formattedNumber;
            RawNumber = rawNumber;
            Mask = mask;
            CountryCode = countryCode;
        }

        public string FormattedNumber { get; set; }
        public string RawNumber { get; set; }
        public int CountryCode { get; set; }
        public Mask Mask { get; private set; }
    }

    public class PhoneNumberFieldDescriptor
    {
        private readonly string m_key;

        internal PhoneNumberFieldDescriptor(string key)
        {
            m_key = key;
        }

        /// <summary>The stored number; a plain text value reads as a number without country.</summary>
        public object GetValue(Contact contact)
        {
            object v = contact.Rec[m_key];
            string s = v as string;
            if (s != null) return s == "" ? null : new PhoneNumber(s, null, null, 0);
            return v;
        }

        public void SetValue(Contact contact, PhoneNumber number)
        {
            contact.Rec[m_key] = number;
        }
    }

    public class PhoneManager
    {
        private readonly ActStore m_store;

        internal PhoneManager(ActStore store)
        {
            m_store = store;
        }

        public PhoneNumberFieldDescriptor GetPhoneNumberFieldDescriptor(string tableDotColumn)
        {
            return new PhoneNumberFieldDescriptor(tableDotColumn);
        }

        public Country[] GetAllCountries()
        {
            return m_store.Of("Country").Select(c => new Country(c.S("Name"))).ToArray();
        }

        public int GetCountryCodeFromCountry(string country)
        {
            Rec c = m_store.FindBy("Country", "Name", country);
            return c == null ? -1 : c.I("CountryCode");
        }

        public Mask GetDefaultMask(string country, bool isDefault)
        {
            Rec c = m_store.FindBy("Country", "Name", country);
            return c == null || c.S("Mask") == null ? null : new Mask(c.S("Mask"));
        }
    }
}

namespace Act.Framework.Synchronization
{
    public class SyncDB
    {
        internal SyncDB(Rec rec)
        {
            SyncDBID = rec.Id;
            LastSuccessSyncDate = rec.D("LastSuccessSyncDate");
        }

        public Guid SyncDBID { get; private set; }
        public DateTime LastSuccessSyncDate { get; private set; }
    }

    /// <summary>Remote synchronization is enabled when the file lists SyncDB records.</summary>
    public class SynchronizationManager
    {
        private readonly ActStore m_store;

        internal SynchronizationManager(ActStore store)
        {
            m_store = store;
        }

        public bool IsSyncEnabled { get { return m_store.Of("SyncDB").Any(); } }
        public bool IsSubscriberDB { get { Rec local = m_store.Of("SyncDB").FirstOrDefault(r => r.B("IsLocal")); return local != null && local.B("IsSubscriber"); } }

        public Guid LocalDBGuid
        {
            get { Rec local = m_store.Of("SyncDB").FirstOrDefault(r => r.B("IsLocal")); return local == null ? Guid.Empty : local.Id; }
        }

        public SyncDB GetSyncDB(Guid id)
        {
            Rec r = m_store.Find("SyncDB", id);
            return r == null ? null : new SyncDB(r);
        }

        public SyncDB[] GetAllRemoteSyncDBs()
        {
            return m_store.Of("SyncDB").Where(r => !r.B("IsLocal")).Select(r => new SyncDB(r)).ToArray();
        }
    }
}

namespace Act.Framework.ActDatabase
{
    public class ActDatabaseManager
    {
        private readonly ActStore m_store;

        internal ActDatabaseManager(ActStore store)
        {
            m_store = store;
        }

        public CultureInfo Culture { get { return m_store.Culture; } }
        public string DatabasePath { get { return m_store.Path; } }
    }
}

namespace Act.Framework.Database
{
    public enum DatabaseLockReason
    {
        Utility,
        Backup,
        Schema
    }

    public class DatabaseManager
    {
        private readonly ActStore m_store;

        internal DatabaseManager(ActStore store)
        {
            m_store = store;
        }

        /// <summary>Locks the database: until it is unlocked, other logons are refused.</summary>
        public void LockDatabase(DatabaseLockReason reason)
        {
            Rec r = new Rec("Lock");
            r["Host"] = Environment.MachineName;
            r["UserName"] = m_store.LoggedOnUser.UserLogOn;
            r["LockReason"] = reason.ToString();
            m_store.Put(r);
        }

        public void UnlockDatabase()
        {
            m_store.Recs.RemoveAll(r => r.Kind == "Lock");
            m_store.Save();
        }
    }
}
