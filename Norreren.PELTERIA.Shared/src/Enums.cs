using System.Xml.Serialization;

namespace Norreren.PELTERIA.Shared
{
    /// <summary>The type of a mapped field's data.</summary>
    public enum PELTERIADataType
    {
        Label,
        [XmlEnum("Character")]
        String,
        Character = String,
        STRING = String,
        TYPE_STRING = String,
        Text,
        Memo,
        MEMO = Memo,
        [XmlEnum("Number")]
        NUMBER,
        Int = NUMBER,
        SmallInt = NUMBER,
        Number = NUMBER,
        TinyInt = NUMBER,
        Employees = NUMBER,
        Decimal,
        DECIMAL = Decimal,
        Float = Decimal,
        Currency,
        CURRENCY = Currency,
        Money = Currency,
        AnnualRevenue = Currency,
        [XmlEnum("Date")]
        DATE,
        Date = DATE,
        AnnualEvent = DATE,
        DateTime,
        DATETIME = DateTime,
        [XmlEnum("Time")]
        TIME,
        Time = TIME,
        TIMESTAMP,
        [XmlEnum("YesNo")]
        BOOLEAN,
        YesNo = BOOLEAN,
        Bit = BOOLEAN,
        CheckBox = BOOLEAN,
        Email,
        EMAIL = Email,
        [XmlEnum("Phone")]
        PHONE,
        Phone = PHONE,
        PhoneNumber = PHONE,
        [XmlEnum("Url")]
        URL,
        Url = URL,
        Picture,
        Image = Picture,
        Calculated,
        InitialCaps,
        [XmlEnum("Lowercase")]
        LowerCase,
        [XmlEnum("Uppercase")]
        UpperCase,
        RecordId,
        EntityRecordId,
        LookUP
    }

    /// <summary>A user's access to a mapped field.</summary>
    public enum FieldSecurityAccess
    {
        [XmlEnum("FullAccess")]
        All,
        Grant = All,
        FullAccess = All,
        READ_WRITE = All,
        Read_Write = All,
        ReadOnly,
        READ_ONLY = ReadOnly,
        [XmlEnum("Deny")]
        None,
        Deny = None,
        DENY = None,
        No_Access = None,
        NOT_ACCESSIBILE = None
    }

    /// <summary>The PELTERIA Plus option bought for an account.</summary>
    public enum PELTERIAPlusType
    {
        None,
        none = None,
        ACT,
        Outlook,
        ENGLISH,
        SiberPELTERIAPlus,
        [XmlEnum("plus1")]
        PELTERIAPlus15,
        PELTERIAPlus15K = PELTERIAPlus15,
        plus1 = PELTERIAPlus15,
        [XmlEnum("plus2")]
        PELTERIAPlus30,
        plus2 = PELTERIAPlus30,
        PELTERIAPlus30K = PELTERIAPlus30
    }

    /// <summary>How serious a sync error is.</summary>
    public enum SyncErrorSeverity
    {
        Unknown,
        INFORMATION,
        Warning,
        Partial,
        [XmlEnum("Medium")]
        MODERATE,
        Medium = MODERATE,
        [XmlEnum("High")]
        SEVERITY_HIGH,
        MAJOR = SEVERITY_HIGH,
        High = SEVERITY_HIGH,
        [XmlEnum("Error")]
        ERROR,
        Error = ERROR,
        Critical
    }

    /// <summary>What a sync error did to the sync.</summary>
    public enum SyncingStatus
    {
        [XmlEnum("Continuous")]
        Continuum,
        Continuous = Continuum,
        Interruption,
        Offline,
        SaveConfigurationChanges,
        WARNING_NOT_SYNCING,
        ItemError,
        WithError,
        COMPLETED_WITH_ERRORS = WithError,
        [XmlEnum("Error")]
        ERROR,
        ERROR_SYNCING = ERROR,
        Error = ERROR,
        SYNCERROR = ERROR,
        Failed,
        FAILED = Failed
    }

    /// <summary>The kind of sync a run does.</summary>
    public enum SyncMode
    {
        [XmlEnum("SyncNow")]
        SendUpdates,
        SyncNow = SendUpdates,
        SendAllData,
        SendAllDatabase = SendAllData,
        ReviewData,
        [XmlEnum("EraseAllData")]
        EraseData,
        EraseAllData = EraseData,
        Start,
        SyncWithMWServ
    }

    /// <summary>The layout of the progress window.</summary>
    public enum LayoutType
    {
        OneLabel,
        TwoLabels,
        NormalProgressBar
    }

    /// <summary>How many notes to sync per contact (EnumValue of ResourceUtils.createNoNToSyncList).</summary>
    public enum NumberNToSync
    {
        [XmlEnum("None")]
        ZERO,
        NO_N = ZERO,
        None = ZERO,
        zeroOption = ZERO,
        _2,
        _5,
        _10,
        _25,
        _50,
        _100,
        _500,
        _1000,
        AllRecords
    }

    /// <summary>How many histories to sync per contact (EnumValue of ResourceUtils.createNoHToSyncList).</summary>
    public enum NumberHToSync
    {
        [XmlEnum("None")]
        ZERO,
        NO_H = ZERO,
        None = ZERO,
        zeroOption = ZERO,
        _2,
        _5,
        _10,
        _25,
        _50,
        _100,
        _500,
        _1000,
        _ALL
    }

    /// <summary>Activities that start before ... are synced (ResourceUtils.createActivityStartingList).</summary>
    public enum SyncStartBefore
    {
        AnyStartDate,
        Yesterday,
        LastWeek,
        LastMonth,
        ThisDay,
        Average
    }

    /// <summary>Activities that end after ... are synced (ResourceUtils.createActivityEndingList).</summary>
    public enum SyncEndAfter
    {
        AnyEndDate,
        Yesterday,
        LastWeek,
        LastMonth,
        Tomorrow,
        NextWeek,
        NextMonth,
        ThisDay,
        Average
    }

    /// <summary>
    /// Whose activities are synced (ResourceUtils.createScheduledForList). "All users involved" (All)
    /// is the gateway's UserAndRecipient: organizer, user attendees and the scheduling contact;
    /// "Organizer only" (Single) is its Organizer query and CorporateUser organizer test.
    /// </summary>
    public enum SyncActivitiesFor
    {
        [XmlEnum("All")]
        UserAndRecipient,
        All = UserAndRecipient,
        [XmlEnum("Single")]
        Single,
        CorporateUser = Single,
        Organizer = Single
    }

    /// <summary>How the SMTP server is logged on to (ResourceUtils.createSMTPAuthenticationModesList).</summary>
    public enum SMTPAuthenticationMode
    {
        Anonymous,
        Login,
        Cleartext
    }

    /// <summary>The drawing of TimelessProgressBar.</summary>
    public enum ElementStyle
    {
        Dash
    }

    /// <summary>
    /// The sync status column of the console's user grid; the numbers index the column's images
    /// (0 off, 1 on, 2 animated, 15 not active, 16 login invalid, 17 secure off, 18 secure on).
    /// </summary>
    public enum UserSyncStatus
    {
        SyncOff = 0,
        SyncOn = 1,
        SyncInProcess = 2,
        DBCacheBuilt = 15,
        DBCacheNotBuilt = 16,
        SecurtityPurchasedNotSelected = 17,
        SecurtityPurchased = 18
    }
}
