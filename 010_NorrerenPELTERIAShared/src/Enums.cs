namespace Norreren.PELTERIA.Shared
{
    /// <summary>The type of a mapped field's data.</summary>
    public enum PELTERIADataType
    {
        Label,
        STRING,
        String = STRING,
        TYPE_STRING = STRING,
        Character = STRING,
        Text,
        Memo,
        MEMO = Memo,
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
        DATE,
        Date = DATE,
        AnnualEvent = DATE,
        DateTime,
        DATETIME = DateTime,
        TIME,
        Time = TIME,
        TIMESTAMP,
        BOOLEAN,
        YesNo = BOOLEAN,
        Bit = BOOLEAN,
        CheckBox = BOOLEAN,
        Email,
        EMAIL = Email,
        PHONE,
        Phone = PHONE,
        PhoneNumber = PHONE,
        URL,
        Url = URL,
        Picture,
        Image = Picture,
        Calculated,
        InitialCaps,
        LowerCase,
        UpperCase,
        RecordId,
        EntityRecordId,
        LookUP
    }

    /// <summary>A user's access to a mapped field.</summary>
    public enum FieldSecurityAccess
    {
        All,
        Grant = All,
        FullAccess = All,
        READ_WRITE = All,
        Read_Write = All,
        ReadOnly,
        READ_ONLY = ReadOnly,
        Deny,
        None = Deny,
        DENY = Deny,
        No_Access = Deny,
        NOT_ACCESSIBILE = Deny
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
        PELTERIAPlus15,
        PELTERIAPlus15K = PELTERIAPlus15,
        plus1 = PELTERIAPlus15,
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
        MODERATE,
        Medium = MODERATE,
        SEVERITY_HIGH,
        MAJOR = SEVERITY_HIGH,
        High = SEVERITY_HIGH,
        ERROR,
        Error = ERROR,
        Critical
    }

    /// <summary>What a sync error did to the sync.</summary>
    public enum SyncingStatus
    {
        Continuum,
        Continuous = Continuum,
        Interruption,
        Offline,
        SaveConfigurationChanges,
        WARNING_NOT_SYNCING,
        ItemError,
        WithError,
        COMPLETED_WITH_ERRORS = WithError,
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
        SendUpdates,
        SyncNow = SendUpdates,
        SendAllData,
        SendAllDatabase = SendAllData,
        ReviewData,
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

    /// <summary>Whose activities are synced (ResourceUtils.createScheduledForList).</summary>
    public enum SyncActivitiesFor
    {
        All,
        UserAndRecipient = All,
        Single,
        Organizer = Single,
        CorporateUser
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
