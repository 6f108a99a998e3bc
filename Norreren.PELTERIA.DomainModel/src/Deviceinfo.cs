/*
 * Supplies the element and attribute names used in the sync XML, plus a description of one field
 * offered for sync. FieldMap holds only static name tables: two attribute arrays and many string
 * constants. Several constants share one string; for example AFN_ID and AFN_ContactID are both
 * "ID". DTOFieldInfo gets its option list from its constructor and its field structure later
 * through SetFieldStruct. DropDownSize computes a size from that structure and caches it once it
 * is non-zero.
 */
using System;
using System.Collections;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
    /// <summary>
    /// Element and attribute names used in the sync XML documents
    /// </summary>
    public class FieldMap
    {
        /// <summary>
        /// Attribute names
        /// </summary>
        public static string[] XMLSchema_Attributes =
                       {"ID", "BBID", "ETime", "CTime",  
                        "StartTime", "DurationMins","Timeless", 
                        "IsException","DurationMins"
                       };
        /// <summary>
        /// Same names as XMLSchema_Attributes, minus ID and BBID. Both arrays are static, so every
        /// reader in the process shares the same array contents.
        /// </summary>
        public static string[] XMLSchema_AttributesForNewItemsAddedOnHH =
                         {"ETime", "CTime",  
                        "StartTime", "DurationMins","Timeless", 
                        "IsException","DurationMins"
                         };

        /// <summary>
        /// Constant field names
        /// </summary>
        public const string CF_StartElement = "actsync";
        /// <summary>
        /// These are const strings, so their values are compiled into each calling assembly.
        /// Changing one means rebuilding the callers as well.
        /// </summary>
        public const string CF_TimeZone = "TimeZone";
        public const string CF_DatabaseName = "DatabaseName";
        public const string CF_PluginName = "PluginName";
        public const string CF_PluginVersion = "PlugInVersion";
        public const string CF_DesktopOS = "DesktopOS";
        public const string CF_XMLVersion = "XMLVersion";
        public const string CF_Language = "Language";
        public const string CF_Flush = "Flush";
        public const string CF_DeviceType = "DeviceType";
        public const string CF_ContactCnt = "ContactCnt";
        public const string CF_SyncRemaining = "SyncRemaining";
        public const string CF_ContactInfo = "ContactInfo";
        public const string CF_Activity = "Activity";
        public const string CF_NoteHistory = "NotesHistory";
        public const string CF_Email = "Email";
        public const string CF_SecondaryContact = "SecondaryContact";
        public const string CF_Opportunity = "Opportunity";
        public const string CF_OpportunityProduct = "OpportunityProduct";
        public const string CF_AkStartElement = "AcknowledgeSync";
        public const string CF_IsSetForSendAllData = "IsSetForSendAllData";
        

        /// <summary>
        /// Attribute field names
        /// </summary>
        public const string AFN_ID = "ID";
        public const string AFN_BBID = "BBID";
        public const string AFN_ETime = "ETime";
        public const string AFN_CTime = "CTime"; 

        public const string AFN_StartTime = "StartTime";
        public const string AFN_Timeless = "Timeless";
        public const string AFN_IsException = "IsException";
        /// <summary>
        /// UpdateType and TDuration appear in neither attribute array above, so code that walks
        /// those arrays never meets them.
        /// </summary>
        public const string AFN_UpdateType = "UpdateType";
        public const string AFN_TDuration = "TDuration";
        public const string AFN_Contacts  = "Contacts";
        public const string AFN_Activities = "Activities";
        public const string AFN_Notes = "Notes";
        public const string AFN_Opportunities = "Opportunities";
        public const string AFN_SecondaryContacts = "SecondaryContacts";

        /// <summary>
        /// Contact Fields
        /// </summary>
        public const string AFN_Phone = "Phone";
        /// <summary>
        /// "Ext" is also the value of AFN_Ext, so either constant reads or writes the same
        /// attribute.
        /// </summary>
        public const string AFN_Phone_Ext = "Ext";
        public const string AFN_AltPhone = "AltPhone";
        public const string AFN_AltPhone_Ext = "AltExt";
        public const string AFN_Assistant_Phone = "Asst_Phone";
        public const string AFN_AsstPhone_Ext = "Asst_Ext";
              

        /// <summary>
        /// Activity fields:
        /// </summary>
        public const string AFN_Type = "Type";
        public const string AFN_AlarmOn = "AlarmOn";
        public const string AFN_Details = "Details";
        public const string AFN_Priority = "Priority";
        public const string AFN_Regarding = "Regarding";
        public const string AFN_Public = "Public";
        public const string AFN_Recurring = "Recurring";
        public const string AFN_DOW = "DOW";
        public const string AFN_DOM = "DOM";
        public const string AFN_WOM = "WOM";
        public const string AFN_MOY = "MOY";
        public const string AFN_Frequency = "Frequency";
        public const string AFN_Exceptions = "Exceptions";
        public const string AFN_Date = "Date";
        public const string AFN_MTime = "MTime";
        public const string AFN_ContactList = "ContactList";
        public const string AFN_OpportunityProduct = "OpportunityProduct";
       
        /// <summary>
        /// Fields common to achtivities and notes
        /// </summary>
        public const string AFN_ContactID = "ID";
        public const string AFN_DisplayDate = "DisplayDate";
        /// <summary>
        /// AFN_Duration, AFN_DurationMins, ACTIVITY_DurationMins and NOTESHISTORY_Duration all hold
        /// "DurationMins", so they name one attribute.
        /// </summary>
        public const string AFN_Duration = "DurationMins";
        public const string AFN_BusyStatus = "BusyStatus";
        public const string AFN_DurationMins = "DurationMins";
        public const string AFN_LeadTimeMins = "LeadTimeMins";
        public const string AFN_EndTime = "EndTime";
        public const string AFN_ExceptDate = "ExceptDate";
        public const string AFN_Location = "Location";
        public const string AFN_Status = "Status";
        public const string AFN_Cleared = "Cleared";
        public const string AFN_ReminderTime = "ReminderTime";
        public const string AFN_ActualWork = "ActualWork";
        public const string AFN_DateCompleted = "DateCompleted";
        public const string AFN_DueDate = "DueDate";
        public const string AFN_Role = "Role";
        public const string AFN_PercentComplete = "PercentComplete";
        public const string AFN_TotalWork = "TotalWork";

        /// <summary>
        /// Activity fields:
        /// </summary>
        public const string ACTIVITY_MTime = "MTime";
        /// <summary>
        /// Many ACTIVITY_ constants repeat AFN_ values. For example, ACTIVITY_Type, AFN_Type and
        /// OPPORTUNITYPRODUCT_Type are all "Type", and only the element being read tells them
        /// apart.
        /// </summary>
        public const string ACTIVITY_Type = "Type";
        public const string ACTIVITY_Timeless = "Timeless";
        public const string ACTIVITY_StartTime = "StartTime";
        public const string ACTIVITY_TDuration= "TDuration";
        public const string ACTIVITY_AlarmOn = "AlarmOn";
        public const string ACTIVITY_Cleared = "Cleared";
        public const string ACTIVITY_Details ="Details";
        public const string ACTIVITY_DurationMins ="DurationMins";
        public const string ACTIVITY_EmailReminder ="EmailReminder";
        public const string ACTIVITY_EndTime ="EndTime";
        public const string ACTIVITY_ExceptDate ="ExceptDate";
        public const string ACTIVITY_Exceptions ="Exceptions";
        public const string ACTIVITY_ExternID ="ExternID";
        public const string ACTIVITY_LeadTimeMins ="LeadTimeMins";
        public const string ACTIVITY_Location ="Location";
        public const string ACTIVITY_Priority ="Priority";
        public const string ACTIVITY_Public ="Public";
        public const string ACTIVITY_Regarding ="Regarding";
        public const string ACTIVITY_Recurring ="Recurring";
        public const string ACTIVITY_Frequency ="Frequency";
        public const string ACTIVITY_DOW ="DOW";
        public const string ACTIVITY_WOM ="WOM";
        public const string ACTIVITY_DOM ="DOM";
        public const string ACTIVITY_MOY ="MOY";
        public const string ACTIVITY_ScheduledFor ="ScheduledFor";
        public const string ACTIVITY_ScheduledBy ="ScheduledBy";
        public const string ACTIVITY_ContactList  = "ContactList";
        public const string ACTIVITY_Color = "Color";


        //Notes XML fields
        public const string NOTESHISTORY_Attachment="Attachment";
        /// <summary>
        /// Notes reuse the activity strings for Regarding, Details, StartTime, DurationMins and
        /// ContactList, so both record kinds use identical attribute names.
        /// </summary>
        public const string NOTESHISTORY_Regarding="Regarding";
        public const string NOTESHISTORY_Details="Details";
        public const string NOTESHISTORY_DisplayDate="DisplayDate";
        public const string NOTESHISTORY_StartTime="StartTime";
        public const string NOTESHISTORY_Duration="DurationMins";
        public const string NOTESHISTORY_ContactList="ContactList";


        //opportunity fields
        public const string OPPORTUNITY_ContactList = "ContactList";
        public const string OPPORTUNITY_RecordManager = "RecordManager";    
        public const string OPPORTUNITY_Status = "Status";
        public const string OPPORTUNITY_Process = "Process";
        public const string OPPORTUNITY_Stage = "Stage";
        public const string OPPORTUNITY_Probability = "Probability";
        public const string OPPORTUNITY_OpenDate = "OpenDate";
        public const string OPPORTUNITY_ActualCloseDate = "ActualCloseDate";
        public const string OPPORTUNITY_EstimatedCloseDate = "EstimatedCloseDate";
        /// <summary>
        /// The value is "OpportunityProductList", not "ProductList" as the constant name might
        /// suggest.
        /// </summary>
        public const string OPPORTUNITY_ProductList = "OpportunityProductList";


        //Product fields
        public const string OPPORTUNITYPRODUCT_Name = "Name";
        public const string OPPORTUNITYPRODUCT_ItemNumber = "ItemNumber";
        public const string OPPORTUNITYPRODUCT_Quantity = "Quantity";
        public const string OPPORTUNITYPRODUCT_Cost = "Cost";
        public const string OPPORTUNITYPRODUCT_Price = "Price";
        public const string OPPORTUNITYPRODUCT_Discount = "Discount";
        public const string OPPORTUNITYPRODUCT_DiscountPrice = "DiscountPrice";
        public const string OPPORTUNITYPRODUCT_Subtotal = "Subtotal";
        public const string OPPORTUNITYPRODUCT_ProductId = "ProductId";
        public const string OPPORTUNITYPRODUCT_Type = "Type";



        //Email Field
        public const string EMAIL_EmailAddress = "EmailAddress";
        /// <summary>
        /// The value contains an underscore, "PRM_Status", unlike the constant name.
        /// </summary>
        public const string EMAIL_PRMStatus = "PRM_Status";
        public const string EMAIL_Carrier = "Carrier";

        //Navigation Menu fields
        public const string AFN_FirstName = "FirstName";
        public const string AFN_LastName = "LastName";
        public const string AFN_Title = "Title";
        public const string AFN_Ext = "Ext";
        /// <summary>
        /// Email appears under three different names: this one is "PrimaryEmailAddress",
        /// EMAIL_EmailAddress is "EmailAddress", and CF_Email is "Email".
        /// </summary>
        public const string AFN_Email = "PrimaryEmailAddress";
        public const string AFN_Addr1 = "Addr1";
        public const string AFN_Addr2 = "Addr2";
        public const string AFN_Addr3 = "Addr3";
        public const string AFN_City = "City";
        public const string AFN_State = "State";
        public const string AFN_Zip = "Zip";
        public const string AFN_Company = "Company";
        public const string AFN_Country = "Country";
        public const string AFN_Fax = "Fax";
        public const string AFN_IDStatus = "IDStatus";
        public const string AFN_MobilePhone = "MobilePhone";
        public const string AFN_WebSite = "WebSite";
    }

    /// <summary>
    /// Describes one field offered for sync: its database, display, HH and user-defined names,
    /// options, dropdown settings, access level and data type.
    /// </summary>
    public class DTOFieldInfo
    {
        #region Fields
        private int m_RecNo;
        private string m_DbName = "";
        private string m_displayName = "";
        private string m_HHName = "";
        private string m_UserDefinedName = "";
        /// <summary>
        /// The constructor replaces this list with the caller's list. The instance then shares that
        /// reference, so the caller's later changes show here, and a null argument leaves the list
        /// null.
        /// </summary>
        private System.Collections.ArrayList m_optionList = new System.Collections.ArrayList();
        private string m_SampleData = "";
        private string m_dropDownListName = "";
        /// <summary>
        /// Zero means the size has not been computed yet; see DropDownSize.
        /// </summary>
        private int m_dropDownSize = 0;
        private bool m_syncDropDown = false;
        /// <summary>
        /// Stays null until SetFieldStruct is called.
        /// </summary>
        private PELTERIAFieldStruct m_fs = null;
        /// <summary>
        /// Defaults: full access, text type, empty values allowed, and single selection only.
        /// </summary>
        private FieldSecurityAccess m_fieldAccess = FieldSecurityAccess.All;
        private PELTERIADataType m_dataType = PELTERIADataType.Text;
        private bool m_allowEmpty = true;
        private bool m_allowMultiSelect = false;
        #endregion

        public DTOFieldInfo(System.Collections.ArrayList alMappedOptionList)
        {
            m_optionList = alMappedOptionList;
        }

        #region Properties
        public int RecNo
        {
            set { m_RecNo = value; }
            get { return m_RecNo; }
        }
        public string DBName
        {
            set { m_DbName = value; }
            get { return m_DbName; }
        }

        public string DisplayName
        {
            set { m_displayName = value; }
            get { return m_displayName; }
        }

        public string HHName
        {
            set { m_HHName = value; }
            get { return m_HHName; }
        }
        public string SampleData
        {
            set { m_SampleData = value; }
            get { return m_SampleData; }
        }

        public string UserDefinedName
        {
            set { m_UserDefinedName = value; }
            get { return m_UserDefinedName; }
        }

        public string DropDownListName
        {
            set { m_dropDownListName = value; }
            get { return m_dropDownListName; }
        }

        public bool SyncDropDown
        {
            set { m_syncDropDown = value; }
            get { return m_syncDropDown; }
        }

        public PELTERIADataType PELTERIADataType
        {
            set { m_dataType = value; }
            get { return m_dataType; }
        }

        public bool AllowEmpty
        {
            set { m_allowEmpty = value; }
            get { return m_allowEmpty;}
        }
        public bool AllowMultiSelect
        {
            set { m_allowMultiSelect = value; }
            get { return m_allowMultiSelect; }
        }
        /// <summary>
        /// Sums the name lengths of the structure's dropdown items and keeps the total. For
        /// example, items "Yes", "No" and "Maybe" give 3+2+5 = 10, and later reads return 10
        /// without looping. A total of zero is recomputed on every read. Without a structure or
        /// dropdown the result is 0.
        /// </summary>
        public int DropDownSize
        {
            get
            {
                if (m_dropDownSize == 0 &&
                        m_fs != null &&
                        m_fs.DropDown != null)
                {
                    for (int d = 0; d < m_fs.DropDown.ItemCount; d++)
                    {
                        m_dropDownSize += m_fs.DropDown.ListItems[d].ItemName.Length;
                    }
                }
                
                return m_dropDownSize;
            }
        }

        public Norreren.PELTERIA.Shared.FieldSecurityAccess FieldAccess
        {
            get
            {
                return m_fieldAccess;
            }
            set
            {
                m_fieldAccess = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public System.Collections.ArrayList getMappedOptions()
        {
            return m_optionList;
        }

        public PELTERIAFieldStruct GetFieldStruct()
        {
            return m_fs;
        }

        /// <summary>
        /// Replacing the structure does not reset a cached non-zero DropDownSize, which keeps the
        /// size computed from the earlier structure.
        /// </summary>
        public void SetFieldStruct(PELTERIAFieldStruct fs)
        {
            m_fs = fs; 
        }

        /// <summary>
        /// Decided by GlobalUtils.IsMapped from the database name alone; no other field is
        /// consulted.
        /// </summary>
        public bool IsMapped
        {
            get
            {
                return GlobalUtils.IsMapped(m_DbName);
            }
        }

        #endregion
    }
}
