// Stand-in for the ACT! SDK: the field schema (standard columns built in, custom fields from the database
// file's Field records), field administration, schema metadata and pick lists (format: see ActFramework.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;

namespace Act.Framework
{
    /// <summary>The columns of the database: the standard ones and the file's Field records.</summary>
    internal static class Schema
    {
        private static readonly string[][] Standard =
        {
            new[] { "Contact", "TBL_CONTACT", "Text", "FULLNAME FIRSTNAME MIDDLENAME LASTNAME JOBTITLE COMPANYNAME CATEGORY CONTACTWEBADDRESS BUSINESS_EMAIL PERSONAL_EMAIL BUSINESS_LINE1 BUSINESS_LINE2 BUSINESS_LINE3 BUSINESS_CITY BUSINESS_STATE BUSINESS_POSTALCODE BUSINESS_COUNTRYNAME BUSINESS_SUFFIX CREATEUSERNAME" },
            new[] { "Contact", "TBL_CONTACT", "PhoneNumber", "BUSINESS_PHONE MOBILE_PHONE HOME_PHONE FAX_PHONE PAGER_PHONE ALTERNATE_PHONE" },
            new[] { "Contact", "TBL_CONTACT", "DateTime", "CREATEDATE EDITDATE" },
            new[] { "Contact", "TBL_CONTACT", "Bit", "ISPRIVATE" },
            new[] { "Group", "TBL_GROUP", "Text", "NAME DESCRIPTION" },
            new[] { "Group", "TBL_GROUP", "DateTime", "CREATEDATE EDITDATE" },
            new[] { "Opportunity", "TBL_OPPORTUNITY", "Text", "NAME CREATEUSERNAME" },
            new[] { "Opportunity", "TBL_OPPORTUNITY", "DateTime", "CREATEDATE EDITDATE OPENDATE ESTIMATEDCLOSEDATE ACTUALCLOSEDATE" },
            new[] { "Opportunity", "TBL_OPPORTUNITY", "Int", "PROBABILITY STATUSNUM" },
            new[] { "Opportunity", "TBL_OPPORTUNITY", "Currency", "TOTAL" },
            new[] { "Opportunity", "TBL_OPPORTUNITY", "EntityRecordId", "PROCESSID MANAGEUSERID" },
        };

        /// <summary>One Field record per column, the standard ones first.</summary>
        internal static List<Rec> Fields(ActStore store)
        {
            List<Rec> list = new List<Rec>();
            foreach (string[] s in Standard)
            {
                foreach (string column in s[3].Split(' '))
                {
                    Rec r = new Rec("Field");
                    r["RecordType"] = s[0];
                    r["Table"] = s[1];
                    r["DataType"] = s[2];
                    r["Column"] = column;
                    r["DisplayName"] = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(column.ToLowerInvariant().Replace('_', ' '));
                    list.Add(r);
                }
            }
            foreach (Rec f in store.Of("Field"))
            {
                if (f.S("Table") == null) f["Table"] = "TBL_" + (f.S("RecordType") ?? "Contact").ToUpperInvariant();
                if (f.S("DisplayName") == null) f["DisplayName"] = f.S("Column");
                // a Field record of a standard column (e.g. a pick list for CATEGORY) takes its place
                int i = list.FindIndex(r => r.S("Table") == f.S("Table") && r.S("Column") == f.S("Column"));
                if (i >= 0) list[i] = f; else list.Add(f);
            }
            return list;
        }

        internal static MutableEntityFieldDescriptor Descriptor(Rec f)
        {
            switch (f.S("Table"))
            {
                case "TBL_CONTACT": return new ContactFieldDescriptor(f.S("Table"), f.S("Column"), f.S("DisplayName"));
                case "TBL_GROUP": return new GroupFieldDescriptor(f.S("Table"), f.S("Column"), f.S("DisplayName"));
                default: return new MutableEntityFieldDescriptor(f.S("Table"), f.S("Column"), f.S("DisplayName"));
            }
        }

        /// <summary>The column named "TABLE.COLUMN", or "COLUMN" of the given table.</summary>
        internal static MutableEntityFieldDescriptor Find(ActStore store, string name, string table = null)
        {
            if (table != null && !name.Contains(".")) name = table + "." + name;
            Rec f = Fields(store).FirstOrDefault(r => string.Equals(r.S("Table") + "." + r.S("Column"), name, StringComparison.OrdinalIgnoreCase));
            return f == null ? null : Descriptor(f);
        }

        internal static IEnumerable<MutableEntityFieldDescriptor> Columns(ActStore store, RecordType type)
        {
            return Fields(store).Where(f => f.S("RecordType") == type.ToString()).Select(Descriptor);
        }
    }
}

namespace Act.Framework.Database
{
    public enum RecordType
    {
        Contact,
        Group,
        Opportunity
    }

    public enum FieldDataType
    {
        AnnualRevenue,
        Bit,
        Char,
        CheckBox,
        Currency,
        Date,
        DateTime,
        Employees,
        EntityRecordId,
        Float,
        Image,
        Int,
        Money,
        Number,
        PhoneNumber,
        RecordId,
        SmallInt,
        Text,
        TinyInt
    }

    public enum FieldSecurityAccessEnum
    {
        ReadWrite,
        ReadOnly,
        Deny
    }

    public enum FieldProperty
    {
        Length,
        Mask,
        PickList
    }

    public class FieldDescriptorAttribute
    {
        internal FieldDescriptorAttribute(FieldProperty property)
        {
            FieldProperty = property;
        }

        public FieldProperty FieldProperty { get; private set; }
    }

    public class LengthAttribute : FieldDescriptorAttribute
    {
        internal LengthAttribute(int length) : base(FieldProperty.Length)
        {
            Length = length;
        }

        public int Length { get; private set; }
    }

    public class MaskAttribute : FieldDescriptorAttribute
    {
        internal MaskAttribute(string mask) : base(FieldProperty.Mask)
        {
            Mask = mask;
        }

        public string Mask { get; private set; }
    }

    public class PickListAttribute : FieldDescriptorAttribute
    {
        internal PickListAttribute(bool isLimitToList, bool isMultiSelect) : base(FieldProperty.PickList)
        {
            IsBound = true;
            IsLimitToList = isLimitToList;
            IsMultiSelect = isMultiSelect;
        }

        public bool IsBound { get; private set; }
        public bool IsLimitToList { get; private set; }
        public bool IsMultiSelect { get; private set; }
    }

    /// <summary>A column definition, as read from the schema or about to be added by FieldManager.Save.</summary>
    public class FieldDescriptor
    {
        internal Rec Rec;

        public FieldDescriptor(string name, RecordType recordType, FieldDataType dataType)
        {
            Rec = new Rec("Field");
            Rec["DisplayName"] = name;
            Rec["RecordType"] = recordType.ToString();
            Rec["DataType"] = dataType.ToString();
            Rec["IsCustom"] = true;
        }

        internal FieldDescriptor(Rec rec)
        {
            Rec = rec;
        }

        public string Name { get { return Rec.S("DisplayName"); } }
        public string ColumnName { get { return Rec.S("Column"); } }
        public bool IsPrimary { get { return Rec.B("IsPrimary"); } set { Rec["IsPrimary"] = value; } }
        public bool IsTracked { get { return Rec.B("IsTracked"); } set { Rec["IsTracked"] = value; } }
        public bool AllowEmpty { get { return Rec["AllowEmpty"] == null || Rec.B("AllowEmpty"); } set { Rec["AllowEmpty"] = value; } }
        public bool IsReadOnly { get { return Rec.B("IsReadOnly"); } }

        public FieldSecurityAccessEnum AccessType
        {
            get { FieldSecurityAccessEnum a; return Enum.TryParse(Rec.S("AccessType"), out a) ? a : FieldSecurityAccessEnum.ReadWrite; }
        }

        public FieldDataType FieldDataType
        {
            get { FieldDataType t; return Enum.TryParse(Rec.S("DataType"), out t) ? t : FieldDataType.Text; }
        }

        public FieldDescriptorAttributeCollection Attributes
        {
            get
            {
                List<FieldDescriptorAttribute> list = new List<FieldDescriptorAttribute>();
                if (Rec["Length"] != null) list.Add(new LengthAttribute(Rec.I("Length")));
                if (Rec["Mask"] != null) list.Add(new MaskAttribute(Rec.S("Mask")));
                if (Rec["PickList"] != null) list.Add(new PickListAttribute(Rec.B("IsLimitToList"), Rec.B("IsMultiSelect")));
                return new FieldDescriptorAttributeCollection(list);
            }
        }

        public class FieldDescriptorAttributeCollection : Act.Framework.CustomEntities.CustomEntityList<FieldDescriptorAttribute>
        {
            internal FieldDescriptorAttributeCollection(List<FieldDescriptorAttribute> items) : base(items)
            {
            }
        }
    }

    public class FieldDescriptorCollection
    {
        private readonly List<FieldDescriptor> m_items;

        internal FieldDescriptorCollection(List<FieldDescriptor> items)
        {
            m_items = items;
        }

        public FieldDescriptor FindByColumnName(string column)
        {
            return m_items.FirstOrDefault(f => string.Equals(f.ColumnName, column, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class FieldManager
    {
        private readonly ActStore m_store;

        internal FieldManager(ActStore store)
        {
            m_store = store;
        }

        /// <summary>Adds a custom column "CUST_&lt;name&gt;_&lt;number&gt;"; the database must be locked.</summary>
        public void Save(FieldDescriptor field)
        {
            if (!m_store.Of("Lock").Any())
            {
                throw new InvalidOperationException("The database must be locked to change its schema.");
            }
            if (field.Rec["Column"] == null)
            {
                field.Rec["Column"] = "CUST_" + field.Name + "_" + (m_store.Of("Field").Count() + 1).ToString("000", CultureInfo.InvariantCulture);
            }
            m_store.Put(field.Rec);
        }

        public FieldDescriptorCollection GetFields(RecordType recordType)
        {
            return new FieldDescriptorCollection(Schema.Fields(m_store).Where(f => f.S("RecordType") == recordType.ToString())
                .Select(f => new FieldDescriptor(f)).ToList());
        }
    }
}

namespace Act.Framework.MetaData
{
    public class ReadOnlyHashtable
    {
        private readonly Hashtable m_table;

        internal ReadOnlyHashtable(Hashtable table)
        {
            m_table = table;
        }

        public object this[object key] { get { return m_table[key]; } }
    }

    public class Column
    {
        internal Column(Rec f)
        {
            Name = f.S("Column");
            DisplayName = f.S("DisplayName");
            HasPickList = f["PickList"] != null;
            IsProtected = f.B("IsReadOnly");
            IsAllowBlank = f["AllowEmpty"] == null || f.B("AllowEmpty");
            IsCustom = f.B("IsCustom");
            Length = f.I("Length");
        }

        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public bool HasPickList { get; private set; }
        public bool IsProtected { get; private set; }
        public bool IsAllowBlank { get; private set; }
        public bool IsCustom { get; private set; }
        public int Length { get; private set; }
    }

    public class Table
    {
        internal Table(IEnumerable<Column> columns)
        {
            Hashtable byName = new Hashtable(), byDisplayName = new Hashtable();
            foreach (Column c in columns)
            {
                byName[c.Name] = c;
                byDisplayName[c.DisplayName] = c;
            }
            ColumnByName = new ReadOnlyHashtable(byName);
            ColumnByDisplayName = new ReadOnlyHashtable(byDisplayName);
        }

        public ReadOnlyHashtable ColumnByName { get; private set; }
        public ReadOnlyHashtable ColumnByDisplayName { get; private set; }
    }

    public class SchemaMetaData
    {
        private readonly ActStore m_store;

        internal SchemaMetaData(ActStore store)
        {
            m_store = store;
        }

        public ReadOnlyHashtable TableByName
        {
            get
            {
                Hashtable tables = new Hashtable();
                foreach (IGrouping<string, Rec> t in Schema.Fields(m_store).GroupBy(f => f.S("Table")))
                {
                    tables[t.Key] = new Table(t.Select(f => new Column(f)));
                }
                return new ReadOnlyHashtable(tables);
            }
        }
    }
}

namespace Act.Framework.PickLists
{
    public class PickListItem
    {
        internal PickListItem(string value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class PickListItemCollection : Act.Framework.CustomEntities.CustomEntityList<PickListItem>
    {
        internal PickListItemCollection(List<PickListItem> items) : base(items)
        {
        }
    }

    public class PickList
    {
        internal PickList(Rec rec)
        {
            Name = rec.S("Name");
            Items = new PickListItemCollection((rec.S("Items") ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => new PickListItem(v)).ToList());
        }

        public string Name { get; private set; }
        public PickListItemCollection Items { get; private set; }
    }

    public class PickListManager
    {
        private readonly ActStore m_store;

        internal PickListManager(ActStore store)
        {
            m_store = store;
        }

        /// <summary>The pick list named by the column's Field record.</summary>
        public PickList GetPickList(MutableEntityFieldDescriptor field)
        {
            Rec f = Schema.Fields(m_store).FirstOrDefault(r => r.S("Table") == field.TableName && r.S("Column") == field.ColumnName);
            Rec pl = f == null ? null : m_store.FindBy("PickList", "Name", f.S("PickList"));
            return pl == null ? null : new PickList(pl);
        }
    }
}
