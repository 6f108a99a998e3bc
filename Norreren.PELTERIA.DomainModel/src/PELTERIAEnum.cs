using System;

namespace Norreren.PELTERIA.DomainModel
{
    /// <summary>
    /// Contains and defines enumerated types.
    /// </summary>
    public enum ACTHistoryTypes
    {
        /// <summary>
        /// Values are explicit, so inserting or reordering members does not shift existing numbers.
        /// Library is pinned at Int32.MaxValue, apart from every other type.
        /// </summary>
        Library = Int32.MaxValue,
        CallAttempted = 0,
        CallCompleted = 1,
        CallReceived = 2,
        FieldChanged = 3,
        Access = 4,
        LetterSent = 5,
        MeetingHeld = 6,
        MeetingNotHeld = 7,
        ToDoDone = 8,
        ToDoNotDone = 9,
        Timer = 10,
        CallErased = 11,
        ContactDeleted = 12,
        ContactUpdated = 13,
        ActivityUpdated = 14,
        ActivityDeleted = 15,
        EmailSent = 16,
        CallLeftMessage = 17,
        // Coordination History Records 
        PersonalActivityCompleted = 24, 
        PersonalActivityNotCompleted = 25, 
        PersonalActivityPostponed = 26, 
        PersonalActivityCancelled = 27, 
        VacationCompleted = 32, 
        VacationNotCompleted = 33, 
        VacationCancelled = 34, 
        PersonalActivityErased = 37, 
        VacationErased = 39, 

        FaxSent=50,
        SentSync = 51,
        ReceivedSync = 52,
        ReplaceFieldsLog=53,
        ToDoErased = 54,
        MeetingErased = 55,
        Error=56,
        OpportunityWon = 57,
        OpportunityLost=58,
        OpportunityNew=59,
        OpportunityInactive=60,
        OpportunityStage=61,
        Quote=62,
        EmailNotSent=63,
        FaxNotSent=64,
        DataMoved = 65,
        OpportunityOpened =66,
        ContactLinked = 67,
        ContactUnlinked = 68,

        //Note History Types
        Attachment = 101,
        EMail = 102,
        LibraryDocumentAttached = 103,

        //PELTERIA App Specific
        Completed = 1000,
        NotCompleted = 1001,
        Erased = 1002

    }

    /// <summary>
    /// Values are implicit, 0 through 5. Reordering or inserting members changes the numbers of the
    /// members that follow.
    /// </summary>
    public enum PELTERIANodeType
    {
        Database,
        User,
        Profile,
        Process,
        Stage,
        Product,
        ROOT_NODE_TYPE,
        // The console's tree names: a database node lists the database's profiles.
        DATABASE_NODE_TYPE = Database,
        ProfileList = Database,
        PROFILE_NODE_TYPE = Profile
    }

    /// <summary>
    /// Log-on state of a database user.
    /// </summary>
    public enum UserStatus
    {
        Enabled,
        Disabled,
        NotDefined
    }

    /// <summary>
    /// Request the console leaves for the engine's next sync of a user. Synchronize is the plain
    /// request; the console and the engine use several names for the same requests.
    /// </summary>
    public enum SyncModeUIRequest
    {
        NoSync = 0,
        SingleSync = 1,
        DoubleSyncContacts = 2,
        DoubleSyncContactsActivities = 3,
        Synchronize = 4,
        SendAllData = 5,
        EraseAllData = 6,
        NormalSync = Synchronize,
        SyncEnd = Synchronize,
        SendAll = SendAllData,
        UpdateHoH = EraseAllData
    }

    /// <summary>
    /// Mode the program runs in. MUP is 0, the value a missing PELTERIAMode registry value reads as.
    /// </summary>
    public enum PELTERIAPluginMode
    {
        MUP = 0,
        SUP = 1,
        MaxFocus = 2,
        Standalone = 3,
        PELTERIA = 4,
        HandheldPlus = 5,
        ProviderPlugin = 6
    }

}
