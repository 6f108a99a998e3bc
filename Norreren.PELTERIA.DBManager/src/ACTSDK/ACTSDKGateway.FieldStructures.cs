/*
 * Describes contact and opportunity fields from the Act framework metadata, lists their custom
 * fields, and writes incoming opportunity values back into Act. GetContactFieldStruct and
 * GetOpportunityFieldStruct look up a field's descriptor or schema column. They fold its
 * attributes into length, mask and picklist flags, translate its type through GetPELTERIADataType
 * and its access through GetUserFieldAccess, and for picklist fields copy the choices into a
 * DropDown. InsertOpportunity creates an opportunity and passes it to setOpportunityProperties.
 * That method writes mapped custom fields through setOpportunityProperty, then sets fixed
 * properties by key name, saves with Update and only then attaches contacts. All of them share
 * PELTERIAActFramework, the logger and the current database and user names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

//ACT SDK specific references
using Act.Framework;
using Act.Framework.Database;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.MetaData;
using Act.Framework.PickLists;
using Act.Framework.Activities;
using Act.Framework.Opportunities;

using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.DBSyncLog;

using Norreren.Logging;





namespace Norreren.PELTERIA.DBManager.ACTSDK
{
    public partial class ACTSDKGateway : DBGateway
    {
        #region "Public Methods"

        /// <summary>
        /// Builds a field description for a contact column. Null, empty and do-not-map names yield
        /// null instead of a struct. FIRSTNAME and LASTNAME are read from the schema table's column
        /// metadata, and every other name from the contact field descriptors. A name with no
        /// descriptor still yields a struct, holding only DBFieldName and a DENY entry in
        /// FieldAccess. Every struct returned has exactly one FieldAccess entry, keyed by the ID of
        /// the record from GetMyRecord.
        /// </summary>
        public override PELTERIAFieldStruct GetContactFieldStruct(string dbFieldName)
        {
            FieldDescriptor aColumn = null;
            FieldDescriptorCollection allColumns = null;
            FieldDescriptor.FieldDescriptorAttributeCollection columnAttributes = null;
            ContactFieldDescriptor contactColumn = null;
            PickList pl = null;
            string mask = "";
            string tableDotField = "";
            bool hasPickList = false;
            bool isLimitToList = false;
            bool allowMultiSelect = false;
            int length = 0;
            SyncError syncError = null;
            bool allowEmpty = true;
            String name = "";
            String displayName = "";
            String doNotMapString = ResourceUtils.getDoNotMapString();
            String doNotMapOldString = ResourceUtils.getDoNotMapOldString();

            PELTERIADataType dataType = PELTERIADataType.String;

            // The null test comes first, so the Equals calls after it never run on a null
            // reference. Both marker strings from ResourceUtils mean the field is deliberately
            // unmapped.
            if (dbFieldName == null || dbFieldName.Equals("") || dbFieldName.Equals(doNotMapString) || dbFieldName.Equals(doNotMapOldString))
            {
                return null;
            }
            bool isProtected = false;
            FieldSecurityAccessEnum fieldSecurityAccess = FieldSecurityAccessEnum.ReadWrite;
            // The record returned here does two jobs: its ID is the FieldAccess key, and its
            // values supply SampleData.
            Contact contact = this.PELTERIAActFramework.Contacts.GetMyRecord();
            PELTERIAFieldStruct pelteriaFieldStruct = new PELTERIAFieldStruct();

            DropDown aDropDown = new DropDown();
            SchemaMetaData schemaMetaData = this.PELTERIAActFramework.SchemaMetaData;
            ReadOnlyHashtable tables = schemaMetaData.TableByName;

            // These two names bypass the field descriptors and use the schema Column found through
            // GetTableName. On this path access is fixed at ReadWrite, the mask stays empty, and
            // dataType keeps its String default. The Column itself supplies length, blank-allowed
            // and the picklist flag. No limit-to-list or multi-select flags are read here, so both
            // stay false.
            if (dbFieldName.Equals("FIRSTNAME") || dbFieldName.Equals("LASTNAME"))
            {
                Table contactTable = (Table)tables[GetTableName(dbFieldName)];
                if (contactTable == null)
                {
                    throw new Exception("Table Contact not found in ACT SDK table collection");
                    
                }
                Column aMetaColumn = (Column)contactTable.ColumnByName[dbFieldName];
                name = aMetaColumn.Name; 
                displayName = aMetaColumn.DisplayName;
                hasPickList = aMetaColumn.HasPickList;
                isProtected = aMetaColumn.IsProtected;
                length = aMetaColumn.Length;
                fieldSecurityAccess = FieldSecurityAccessEnum.ReadWrite;
                allowEmpty = aMetaColumn.IsAllowBlank;
                
            }
            else
            {
                // The lookup is by column name, not display name. A null result covers both a
                // column that does not exist and one the user may not see, as the warning text
                // says, and both are reported as DENY.
                allColumns = PELTERIAActFramework.Fields.GetFields(RecordType.Contact);
                aColumn = allColumns.FindByColumnName(dbFieldName);
                if (aColumn == null)
                {
                    log.Warn("Column NOT Found for dbFieldName: " + dbFieldName + " or Access denied");
                    fieldSecurityAccess = FieldSecurityAccessEnum.Deny;
                    pelteriaFieldStruct.DBFieldName = dbFieldName;
                    pelteriaFieldStruct.FieldAccess.Add(contact.ID.ToString(),(GetUserFieldAccess(fieldSecurityAccess)));
                    return pelteriaFieldStruct;
                }

                // AccessType is compared by the text of its enum name. Any value other than
                // "ReadOnly" or "Deny" falls through to ReadWrite.
                if (aColumn.AccessType.ToString().Equals("ReadOnly"))
                {
                    fieldSecurityAccess = FieldSecurityAccessEnum.ReadOnly;
                }
                else if (aColumn.AccessType.ToString().Equals("Deny"))
                {
                    fieldSecurityAccess = FieldSecurityAccessEnum.Deny;
                }
                else
                {
                    fieldSecurityAccess = FieldSecurityAccessEnum.ReadWrite;
                }



                // Only the Length, Mask and PickList attributes are read, and all others are
                // ignored. If a kind appears more than once, the last one wins. hasPickList comes
                // from the attribute's IsBound flag, so a picklist attribute that is not bound
                // leaves the field treated as a plain field.
                columnAttributes = aColumn.Attributes;
                for (int i = 0; i < columnAttributes.Count; i++)
                {
                    FieldDescriptorAttribute attr = columnAttributes[i];
                    switch (attr.FieldProperty)
                    {
                        case FieldProperty.Length:
                            LengthAttribute lenAttr = attr as LengthAttribute;
                            length = lenAttr.Length;
                            break;
                        case FieldProperty.Mask:
                            MaskAttribute maskAttr = attr as MaskAttribute;
                            mask = maskAttr.Mask;
                            break;
                        case FieldProperty.PickList:
                            PickListAttribute pickAttr = attr as PickListAttribute;
                            hasPickList = pickAttr.IsBound;
                            isLimitToList = pickAttr.IsLimitToList;
                            allowMultiSelect = pickAttr.IsMultiSelect;

                            break;
                        default:
                            break;
                    }

                }

                // DBFieldName gets the descriptor's ColumnName, while DisplayName gets its Name
                // property.
                name = aColumn.ColumnName;
                displayName = aColumn.Name;
                isProtected = aColumn.IsReadOnly;
                dataType = GetPELTERIADataType(aColumn.FieldDataType);
                allowEmpty = aColumn.AllowEmpty;

            }


            pelteriaFieldStruct.DBFieldName = name;
            pelteriaFieldStruct.DisplayName = displayName;
            pelteriaFieldStruct.Format = mask;
            pelteriaFieldStruct.Length = length;
            pelteriaFieldStruct.PELTERIADataType = dataType;
            // SampleData is read from the GetMyRecord contact using the resolved column name.
            // GetSampleData turns any failure into an empty string, so a bad value never aborts
            // building the struct.
            pelteriaFieldStruct.SampleData = GetSampleData(pelteriaFieldStruct.DBFieldName, dataType, contact);

            pelteriaFieldStruct.FieldAccess.Add(contact.ID.ToString(), GetUserFieldAccess(fieldSecurityAccess));
            pelteriaFieldStruct.AllowEmpty = allowEmpty;
            // Entry rules are chosen as follows. A protected field with no picklist gets
            // "Protected", except FIRSTNAME and LASTNAME, which get "None". Any picklist field
            // gets "Only from drop-down" whether or not it is protected. Everything else gets
            // "None". For example, a read-only field with a bound picklist takes the second
            // branch.
            if ((isProtected == true) && (hasPickList == false))
            {
                if ((name != "FIRSTNAME") && (name != "LASTNAME"))
                {
                    pelteriaFieldStruct.Entry_Rules = "Protected";
                }
                else
                {
                    pelteriaFieldStruct.Entry_Rules = "None";
                }

            }
            else if (hasPickList == true)
            {
                pelteriaFieldStruct.IsLimitToList = isLimitToList;
                pelteriaFieldStruct.AllowMultiSelect = allowMultiSelect;
                pelteriaFieldStruct.Entry_Rules = "Only from drop-down";
                // The picklist is found through the table-qualified name "table.field", built from
                // GetTableName. Each item's value is normalised for XML and paired with the flag
                // "N". ListItems is sized to the item count first, so indexes 0 to Count-1 are all
                // filled.
                String tableName = null;
                try
                {
                    tableName = GetTableName(dbFieldName);
                    tableDotField = tableName + "." + dbFieldName;

                    contactColumn = PELTERIAActFramework.Contacts.GetContactFieldDescriptor(tableDotField);
                    pl = PELTERIAActFramework.PickLists.GetPickList(contactColumn);
                    aDropDown.ListItems = new DropDownItem[pl.Items.Count];
                    aDropDown.Name = pl.Name;
                    for (int i = 0; i < pl.Items.Count; i++)
                    {
                        aDropDown.ListItems[i] = new DropDownItem(GlobalUtils.NormalizeStringForXML(pl.Items[i].Value.ToString()), "N");
                    }
                    pelteriaFieldStruct.DropDown = aDropDown;
                }
                catch (Exception e)
                {
                    log.Warn("Retrieving contact field structure failed: " + e.Message);
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.COMPLETED_WITH_ERRORS;
                    syncError.Severity = SyncErrorSeverity.MAJOR;
                    syncError.Category = SyncErrorCategory.CONTACT_PICKLIST_READ_FAILED;
                    syncError.ErrorMessage = e.Message;
                    syncError.ClassName = "ACTSDKGateway";
                    syncError.MethodName = "GetContactFieldStruct";
                    syncError.DatabaseName = CurrentDatabaseName;
                    syncError.DBUserName = CurrentUserName;
                }
            }
            else
            {
                pelteriaFieldStruct.Entry_Rules = "None";
            }
            return pelteriaFieldStruct;
            

        }
        /// <summary>
        /// Translates the Act access enum to FieldSecurityAccess. ReadOnly maps to READ_ONLY, Deny
        /// to DENY, and any other value to READ_WRITE.
        /// </summary>
        private FieldSecurityAccess GetUserFieldAccess(FieldSecurityAccessEnum access)
        {
            if (access.Equals(FieldSecurityAccessEnum.ReadOnly))
            {
                return FieldSecurityAccess.READ_ONLY;
            }
            if (access.Equals(FieldSecurityAccessEnum.Deny))
            {
                return FieldSecurityAccess.DENY;
            }
            return FieldSecurityAccess.READ_WRITE;
        }
        /// <summary>
        /// Returns an empty string for empty or do-not-map names, and for any exception, including
        /// a null name failing on Equals. Otherwise it returns the text from
        /// GetPropertyForActiveContact for the given contact.
        /// </summary>
        private string GetSampleData(string dbFieldName,PELTERIADataType dataType, Contact myRecord)
        {
            try
            {
                String doNotMapString = ResourceUtils.getDoNotMapString();
                String doNotMapOldString = ResourceUtils.getDoNotMapOldString();

                if (dbFieldName.Equals("") || dbFieldName.Equals(doNotMapString) || dbFieldName.Equals(doNotMapOldString))
                {
                    return "";

                }
                else
                {
                    return GetPropertyForActiveContact(dbFieldName, dataType, myRecord, true);
                }
                


            }
            catch (Exception)
            {
                return "";
            }
        }
        private string GetOpportunitySampleData(string dbFieldName, PELTERIADataType dataType, Contact myRecord)
        {
            try
            {
                
                String doNotMapString = ResourceUtils.getDoNotMapString();
                String doNotMapOldString = ResourceUtils.getDoNotMapOldString();

                if (dbFieldName.Equals("") || dbFieldName.Equals(doNotMapString) || dbFieldName.Equals(doNotMapOldString))
                {
                    return "";

                }
                else
                {
                    return "";
                }



            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Maps Act field types to PELTERIADataType, mostly one to one by name. Char and any type
        /// without a case of its own become String. For example, FieldDataType.Int becomes Int, and
        /// FieldDataType.Char becomes String.
        /// </summary>
        private PELTERIADataType GetPELTERIADataType(FieldDataType dataType)
        {
            FieldDataType aACTDataType;
            aACTDataType = dataType;
            switch (aACTDataType)
            {
                case FieldDataType.AnnualRevenue:
                   return PELTERIADataType.AnnualRevenue;
                case FieldDataType.Bit:
                   return PELTERIADataType.Bit;
                case FieldDataType.Char:
                   return PELTERIADataType.String;
                case FieldDataType.Currency:
                   return PELTERIADataType.Currency;
                case FieldDataType.Date:
                   return PELTERIADataType.Date; 
                case FieldDataType.DateTime:
                   return PELTERIADataType.DateTime;
                case FieldDataType.Employees:
                   return PELTERIADataType.Employees; 
                case FieldDataType.EntityRecordId:
                   return PELTERIADataType.EntityRecordId;
                case FieldDataType.Float:
                   return PELTERIADataType.Float;
                case FieldDataType.Image:
                   return PELTERIADataType.Image;
                case FieldDataType.Int:
                   return PELTERIADataType.Int;
                case FieldDataType.Money:
                   return PELTERIADataType.Money;
                case FieldDataType.Number:
                   return PELTERIADataType.Number;
                case FieldDataType.PhoneNumber:
                   return PELTERIADataType.PhoneNumber;
                case FieldDataType.RecordId:
                   return PELTERIADataType.RecordId;
                case FieldDataType.SmallInt:
                   return PELTERIADataType.SmallInt;
                case FieldDataType.Text:
                   return PELTERIADataType.Text;
                case FieldDataType.TinyInt:
                   return PELTERIADataType.TinyInt;
                default:
                   return PELTERIADataType.String;
               
            }
        }



        /// <summary>
        /// Walks the contact field descriptors in array order. For each one, it finds the schema
        /// table by the descriptor's TableName and the column by its DisplayName, and collects the
        /// column's Name when IsCustom is set. A descriptor whose display name matches no column is
        /// skipped because aColumn is null.
        /// </summary>
        public override ArrayList GetContactCustomFields()
        {

            SchemaMetaData asMetaData = null;
            ReadOnlyHashtable tablesCol = null;
            Table aTable = null;
            Column aColumn = null;
            ArrayList contactCustomFields = new ArrayList();
            asMetaData = PELTERIAActFramework.SchemaMetaData;
            ContactFieldDescriptor[] contactFields = PELTERIAActFramework.Contacts.GetContactFieldDescriptors();
            asMetaData = PELTERIAActFramework.SchemaMetaData;

            tablesCol = asMetaData.TableByName;
            for (int i = 0; i < contactFields.GetLength(0); i++)
            {
                ContactFieldDescriptor contactField = contactFields[i];
                aTable = (Table)tablesCol[contactField.TableName];
                aColumn = (Column)aTable.ColumnByDisplayName[contactField.DisplayName];
                if ((aColumn != null) && (aColumn.IsCustom))
                {
                    contactCustomFields.Add(aColumn.Name);
                }
            }


            return contactCustomFields;
        }

        /// <summary>
        /// Works like GetContactCustomFields, but over the opportunity field descriptors,
        /// collecting the Name of each matching custom column.
        /// </summary>
        public override ArrayList GetOpportunityCustomFields()
        {

            SchemaMetaData asMetaData = null;
            ReadOnlyHashtable tablesCol = null;
            Table aTable = null;
            Column aColumn = null;
            ArrayList oppCustomFields = new ArrayList();
            asMetaData = PELTERIAActFramework.SchemaMetaData;
            MutableEntityFieldDescriptor[] oppFields = PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptors();
            asMetaData = PELTERIAActFramework.SchemaMetaData;

            tablesCol = asMetaData.TableByName;
            for (int i = 0; i < oppFields.GetLength(0); i++)
            {

                MutableEntityFieldDescriptor oppfield = oppFields[i];
                aTable = (Table)tablesCol[oppfield.TableName];
                aColumn = (Column)aTable.ColumnByDisplayName[oppfield.DisplayName];
                if ((aColumn != null) && (aColumn.IsCustom))
                {
                    oppCustomFields.Add(aColumn.Name);
                }
            }


            return oppCustomFields;

        }

        /// <summary>
        /// Builds a field description for an opportunity column. It follows GetContactFieldStruct
        /// with these differences: it has no FIRSTNAME/LASTNAME special case, and SampleData is
        /// always empty. A protected field without a picklist gets "None" rather than "Protected".
        /// The picklist descriptor is looked up by the bare field name rather than "table.field".
        /// </summary>
        public override PELTERIAFieldStruct GetOpportunityFieldStruct(string dbFieldName)
        {
            if (dbFieldName == "CUST_FundraisingNextSteps_085228293")
            {
                log.Debug("");
            }
            FieldDescriptor aColumn = null;
            FieldDescriptorCollection allColumns = null;
            FieldDescriptor.FieldDescriptorAttributeCollection columnAttributes = null;
            MutableEntityFieldDescriptor oppColumn = null;
            PickList pl = null;
            string mask = "";
            bool hasPickList = false;
            bool isLimitToList = false;
            bool allowMultiSelect = false;
            int length = 0;
            SyncError syncError = null;
            bool allowEmpty = true;
            String name = "";
            String displayName = "";
            String doNotMapString = ResourceUtils.getDoNotMapString();
            String doNotMapOldString = ResourceUtils.getDoNotMapOldString();

            PELTERIADataType dataType = PELTERIADataType.String;

            if (dbFieldName == null || dbFieldName.Equals("") || dbFieldName.Equals(doNotMapString) || dbFieldName.Equals(doNotMapOldString))
            {
                return null;
            }
            bool isProtected = false;
            FieldSecurityAccessEnum fieldSecurityAccess = FieldSecurityAccessEnum.ReadWrite;
            Contact contact = this.PELTERIAActFramework.Contacts.GetMyRecord();
            PELTERIAFieldStruct pelteriaFieldStruct = new PELTERIAFieldStruct();

            DropDown aDropDown = new DropDown();
            SchemaMetaData schemaMetaData = this.PELTERIAActFramework.SchemaMetaData;
            ReadOnlyHashtable tables = schemaMetaData.TableByName;


            // Null here has the same meaning as on the contact path: the column is missing or
            // access to it is denied. Either way a DENY-only struct is returned.
            allColumns = PELTERIAActFramework.Fields.GetFields(RecordType.Opportunity);
            aColumn = allColumns.FindByColumnName(dbFieldName);
            if (aColumn == null)
            {
                log.Warn("Column NOT Found for dbFieldName: " + dbFieldName + " or Access denied");
                fieldSecurityAccess = FieldSecurityAccessEnum.Deny;
                pelteriaFieldStruct.DBFieldName = dbFieldName;
                pelteriaFieldStruct.FieldAccess.Add(contact.ID.ToString(), (GetUserFieldAccess(fieldSecurityAccess)));
                return pelteriaFieldStruct;
            }

            if (aColumn.AccessType.ToString().Equals("ReadOnly"))
            {
                fieldSecurityAccess = FieldSecurityAccessEnum.ReadOnly;
            }
            else if (aColumn.AccessType.ToString().Equals("Deny"))
            {
                fieldSecurityAccess = FieldSecurityAccessEnum.Deny;
            }
            else
            {
                fieldSecurityAccess = FieldSecurityAccessEnum.ReadWrite;
            }

            columnAttributes = aColumn.Attributes;
            for (int i = 0; i < columnAttributes.Count; i++)
            {
                FieldDescriptorAttribute attr = columnAttributes[i];
                switch (attr.FieldProperty)
                {
                    case FieldProperty.Length:
                        LengthAttribute lenAttr = attr as LengthAttribute;
                        length = lenAttr.Length;
                        break;
                    case FieldProperty.Mask:
                        MaskAttribute maskAttr = attr as MaskAttribute;
                        mask = maskAttr.Mask;
                        break;
                    case FieldProperty.PickList:
                        PickListAttribute pickAttr = attr as PickListAttribute;
                        hasPickList = pickAttr.IsBound;
                        isLimitToList = pickAttr.IsLimitToList;
                        allowMultiSelect = pickAttr.IsMultiSelect;

                        break;
                    default:
                        break;
                }

            }

            name = aColumn.ColumnName;
            displayName = aColumn.Name;
            isProtected = aColumn.IsReadOnly;
            dataType = GetPELTERIADataType(aColumn.FieldDataType);
            allowEmpty = aColumn.AllowEmpty;




            pelteriaFieldStruct.DBFieldName = name;
            pelteriaFieldStruct.DisplayName = displayName;
            pelteriaFieldStruct.Format = mask;
            pelteriaFieldStruct.Length = length;
            pelteriaFieldStruct.PELTERIADataType = dataType;
            pelteriaFieldStruct.SampleData = "";

            pelteriaFieldStruct.FieldAccess.Add(contact.ID.ToString(), GetUserFieldAccess(fieldSecurityAccess));
            pelteriaFieldStruct.AllowEmpty = allowEmpty;
            // On this path only picklist fields get a restrictive rule, "Only from drop-down".
            // Protected fields and plain fields both get "None".
            if ((isProtected == true) && (hasPickList == false))
            {
                pelteriaFieldStruct.Entry_Rules = "None";
            }
            else if (hasPickList == true)
            {
                pelteriaFieldStruct.IsLimitToList = isLimitToList;
                pelteriaFieldStruct.AllowMultiSelect = allowMultiSelect;
                pelteriaFieldStruct.Entry_Rules = "Only from drop-down";
                
                try
                {
                   // Unlike the contact path, the descriptor is fetched with the unqualified
                   // dbFieldName.
                   oppColumn = PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptor(dbFieldName);
                   pl = PELTERIAActFramework.PickLists.GetPickList(oppColumn);
                   aDropDown.ListItems = new DropDownItem[pl.Items.Count];
                   aDropDown.Name = pl.Name;
                   for (int i = 0; i < pl.Items.Count; i++)
                   {
                       aDropDown.ListItems[i] = new DropDownItem(GlobalUtils.NormalizeStringForXML(pl.Items[i].Value.ToString()), "N");
                   }
                   pelteriaFieldStruct.DropDown = aDropDown;

                }
                catch (Exception e)
                {
                    log.Warn("Retrieving opp field structure failed: " + e.Message);
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.COMPLETED_WITH_ERRORS;
                    syncError.Severity = SyncErrorSeverity.MAJOR;
                    syncError.Category = SyncErrorCategory.OPP_PICKLIST_READ_FAILED;
                    syncError.ErrorMessage = e.Message;
                    syncError.ClassName = "ACTSDKGateway";
                    syncError.MethodName = "GetOppFieldStruct";
                    syncError.DatabaseName = CurrentDatabaseName;
                    syncError.DBUserName = CurrentUserName;
                }
            }
            else
            {
                pelteriaFieldStruct.Entry_Rules = "None";
            }
            return pelteriaFieldStruct;


        }

        /// <summary>
        /// Does nothing when GetActContact finds no Act contact for the given ID. Otherwise it
        /// creates a new opportunity, and setOpportunityProperties fills, saves and links it.
        /// Because the parameter is passed by ref, changes made to pelteriaOpportunity there, such
        /// as ID and UpdateType, reach the caller.
        /// </summary>
        public override void InsertOpportunity(ref PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact, SortedList mappedFieldsList)
        {
            log.Debug("InsertOpportunity");
            Contact actContact = GetActContact(pelteriaContact.ID);
            if (actContact == null)
            {
                return;
            }

            Opportunity actOpportunity =  this.PELTERIAActFramework.Opportunities.CreateOpportunity();

            setOpportunityProperties(actOpportunity, pelteriaOpportunity, mappedFieldsList);

            log.Debug("/InsertOpportunity");

        }
        

        /// <summary>
        /// Makes two passes over the incoming Properties. The first writes fields that have an
        /// entry in mappedFieldsList, converted by data type. The second sets the fixed opportunity
        /// properties by key name. Update is called only after both passes, and the contact list is
        /// attached only after Update.
        /// </summary>
        private void setOpportunityProperties(Opportunity actOpportunity, PELTERIAOpportunity pelteriaOpportunity, SortedList mappedFieldsList)
        {
            log.Info("Set opportunity properties");
            string columnName = "";
            string dbField;
            string dbValue = null;
            SyncError syncError = null;
            PELTERIADataType dataType = PELTERIADataType.String;

            // A BBID other than -1 marks the record as an update. The incoming object then
            // receives the Act opportunity's ID as a string, along with UpdateType "U".
            if (pelteriaOpportunity.BBID != -1)
            {
                pelteriaOpportunity.UpdateType = "U";
                pelteriaOpportunity.ID = actOpportunity.ID.ToString();
            }

            // look in the mapping table, get the corresponding DBFields for each 
            // ACT Property retrieved from BB

            System.Collections.IDictionaryEnumerator dbFields = pelteriaOpportunity.Properties.GetEnumerator();
            while (dbFields.MoveNext())
            {
                // Each mappedFieldsList value is a Hashtable from Act column name to
                // PELTERIADataType. If it holds several entries, the last one enumerated wins, and
                // Hashtable order is not defined. columnName is reset for every key, so keys with
                // no mapping write nothing.
                dbField = (string)dbFields.Key;
                columnName = "";
                Hashtable mappedFieldList = (Hashtable)mappedFieldsList[dbField];
                if (mappedFieldList != null)
                {
                    System.Collections.IDictionaryEnumerator mappedFields = mappedFieldList.GetEnumerator();
                    while (mappedFields.MoveNext())
                    {
                        columnName = (string)mappedFields.Key;
                        dataType = (PELTERIADataType)mappedFields.Value;
                    }
                }

                    try
                    {
                        // A value is written only when the current Act value, read as text,
                        // differs from the incoming value's ToString. For example, incoming 5
                        // against a stored "5" makes no call.
                        if ((columnName != null) && (columnName != ""))
                        {
                            object dbFieldObjValue = pelteriaOpportunity.Properties[dbField];
                            dbValue = dbFieldObjValue.ToString();
                            
                            
                            string actValue = GetPropertyForOpportunity(actOpportunity, columnName, dataType,false);
                            if (!actValue.Equals(dbValue))
                            {
                                setOpportunityProperty(actOpportunity, columnName, dbFieldObjValue, dataType);
                            }
                            
                        }
                    }
                    catch (Exception e)
                    {
                        string errMsg = string.Format("Setting opportunity properties for field: {0} failed. Error is: {1}", dbField, e.Message);
                        log.Warn(errMsg);
                        syncError = SyncErrorFactory.CreateSyncError();
                        syncError.SyncStatus = SyncingStatus.COMPLETED_WITH_ERRORS;
                        syncError.Severity = SyncErrorSeverity.MAJOR;
                        syncError.Category = SyncErrorCategory.OPP_START;
                        syncError.ErrorMessage = e.Message;
                        syncError.ClassName = "ACTSDKGateway";
                        syncError.MethodName = "setopportunityProperties";
                        syncError.DatabaseName = CurrentDatabaseName;
                        syncError.DBUserName = CurrentUserName;

                    }

                }

            // The second pass sets properties that have dedicated members on Opportunity, matched
            // by exact, case-sensitive key names; other keys are only logged at debug level.
            // Exceptions here are not caught in this method, so a value that fails to parse leaves
            // it before Update is called.
            if (pelteriaOpportunity.Properties != null)
            {
                
                    
               
                System.Collections.IDictionaryEnumerator pelteriaOppFields = pelteriaOpportunity.Properties.GetEnumerator();
                string hhcoppfield = "";
                string dbFieldName = "";
                while (pelteriaOppFields.MoveNext())
                {
                    hhcoppfield = (string)pelteriaOppFields.Key;
                    if (hhcoppfield == "OpenDate")
                    {
                        // DateTime.Parse uses the current culture. Text in another date format
                        // throws FormatException.
                        actOpportunity.OpenDate = DateTime.Parse(pelteriaOpportunity.Properties[hhcoppfield].ToString());
                    }
                    else
                        if (hhcoppfield == "Status")
                        {
                            actOpportunity.Status = getActOpportunityStatus(pelteriaOpportunity.Properties[hhcoppfield].ToString());
                        }
                        else
                            if (hhcoppfield == "Probability")
                            {
                                // Convert.ToInt16 accepts only values from -32768 to 32767 and
                                // throws OverflowException outside that range. For example, "75"
                                // becomes 75.
                                actOpportunity.Probability = (int)System.Convert.ToInt16(pelteriaOpportunity.Properties[hhcoppfield]);
                            }
                            else
                                if (hhcoppfield == "Stage")
                                {
                                    // The Stage key also needs a Process entry, because the stage
                                    // is resolved by both the process name and the stage name. The
                                    // returned id text must parse as a Guid, or the Guid
                                    // constructor throws FormatException.
                                    dbFieldName = getStageIdByName(pelteriaOpportunity.Properties["Process"].ToString(), pelteriaOpportunity.Properties["Stage"].ToString());
                                    actOpportunity.Stage = this.PELTERIAActFramework.StageManager.GetStage(new Guid(dbFieldName));
                                }
                                else
                                    if (hhcoppfield == "ActualCloseDate")
                                    {
                                        actOpportunity.ActualCloseDate = DateTime.Parse(pelteriaOpportunity.Properties[hhcoppfield].ToString()); ;
                                    }
                                    else
                                        if (hhcoppfield == "EstimatedCloseDate")
                                        {
                                            actOpportunity.EstimatedCloseDate = DateTime.Parse(pelteriaOpportunity.Properties[hhcoppfield].ToString()); ;
                                        }
                                        else
                                            if (hhcoppfield == "RecordManager")
                                            {
                                                // The RecordManager value must be user GUID text. It
                                                // is resolved through the Users API before being
                                                // assigned.
                                                actOpportunity.SetRecordManager(this.PELTERIAActFramework.Users.GetUser(new Guid(pelteriaOpportunity.Properties[hhcoppfield].ToString())));
                                            }
                                            else
                                            {
                                                log.Debug("");
                                            }

                }                    
                

            }
            // Update saves the opportunity before SetOpportunityContactList links contacts to it.
            actOpportunity.Update();
            SetOpportunityContactList(actOpportunity, pelteriaOpportunity);
            log.Info("/Set opportunity properties");
        }

        /// <summary>
        /// Matches the status text exactly, including case and the spaced dash. Any other text,
        /// such as "closed - won" or "Pending", falls back to Open.
        /// </summary>
        private OpportunityStatus getActOpportunityStatus(string pelteriaStatus)
        {
            if (pelteriaStatus == "Open")
            {
                return OpportunityStatus.Open;
            }
            else
                if (pelteriaStatus == "Inactive")
                {
                    return OpportunityStatus.Inactive;
                }
                else
                    if (pelteriaStatus == "Closed - Lost")
                    {
                        return OpportunityStatus.ClosedLost;
                    }
                    else
                        if (pelteriaStatus == "Closed - Won")
                        {
                            return OpportunityStatus.ClosedWon;
                        }
            return OpportunityStatus.Open;
        }


        /// <summary>
        /// Fetches the descriptor by "table.column", with the table taken from
        /// GetOpportunityTableName, and converts the value according to its data type. The checks
        /// run in a fixed order: number, decimal, date, boolean, memo, then raw. If a type passes
        /// more than one check, the first one wins. For example, a number field given "12" stores
        /// 12, while "12.5" makes Convert.ToInt32 throw FormatException. The caller's catch records
        /// that failure.
        /// </summary>
        private void setOpportunityProperty(Opportunity actOpportunity, string dbName, Object newValue, PELTERIADataType dataType)
        {


            MutableEntityFieldDescriptor field = null;


            field = this.PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptor(GetOpportunityTableName(dbName) + "." + dbName, true);

            if (IsNumberField(dataType))
            {
                field.SetValue(actOpportunity, System.Convert.ToInt32(newValue));
            }
            else
                if (IsDecimalField(dataType))
                {
                    field.SetValue(actOpportunity, System.Convert.ToDecimal(newValue));
                }
                else
                    if (IsDateTimeField(dataType))
                    {
                        field.SetValue(actOpportunity, GlobalUtils.ConvertFromACTDateFormat(newValue.ToString()));
                    }
                    else
                        if (IsBooleanField(dataType))
                        {
                            field.SetValue(actOpportunity, System.Convert.ToBoolean(newValue));
                        }
                        else
                            if (IsMemoField(dataType))
                            {
                                // A memo value ending with either truncation marker from the
                                // resources is not written, and only a warning is logged. This
                                // keeps a shortened copy from replacing the stored text.
                                string truncationString = ResourceMgr.getResourceString("msg.data.truncated");
                                string shortenedString = ResourceMgr.getResourceString("msg.data.truncated.ro");
                                if (!(newValue.ToString().EndsWith(shortenedString) || newValue.ToString().EndsWith(truncationString)))
                                {
                                    field.SetValue(actOpportunity, newValue);

                                }
                                else
                                {
                                    log.Warn("Cannot write the value - opp text is truncated!");
                                }
                            }
                            else
                            {
                                field.SetValue(actOpportunity, newValue);
                            }


        }




        #endregion
    }
}
