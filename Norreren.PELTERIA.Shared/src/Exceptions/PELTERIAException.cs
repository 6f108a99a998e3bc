using System;

namespace Norreren.PELTERIA.Shared.Exceptions
{
    /// <summary>
    /// Base of the PELTERIA exceptions: carries the database and user the error belongs to and the
    /// SyncError already recorded for it (IsAddedToErrorList), so a handler does not report it twice.
    /// </summary>
    public class PELTERIAException : ApplicationException
    {
        public string DBName;
        public string DBUserName;
        public SyncError SyncError;
        public bool IsAddedToErrorList;

        public PELTERIAException(string message)
            : base(message)
        {
        }

        public PELTERIAException(string message, string dbUserName, string dbName)
            : base(message)
        {
            this.DBUserName = dbUserName;
            this.DBName = dbName;
        }
    }

    public class InvalidPasswordException : PELTERIAException
    {
        public InvalidPasswordException(string message) : base(message) { }
    }

    public class ConfigDataValueNotFoundException : PELTERIAException
    {
        public ConfigDataValueNotFoundException(string message) : base(message) { }
    }

    public class ConfigDataValueInvalidException : PELTERIAException
    {
        public ConfigDataValueInvalidException(string message) : base(message) { }
    }

    public class FieldMappingLoadingFailedException : PELTERIAException
    {
        public FieldMappingLoadingFailedException(string message) : base(message) { }
    }

    public class InvalidConfigurationException : PELTERIAException
    {
        public InvalidConfigurationException(string message) : base(message) { }
    }

    public class ConfigurationLoadingFailedException : PELTERIAException
    {
        public ConfigurationLoadingFailedException(string message) : base(message) { }
    }

    public class ConfigurationFileNotFoundException : PELTERIAException
    {
        public ConfigurationFileNotFoundException(string message) : base(message) { }
    }

    public class SyncingCancelException : PELTERIAException
    {
        public SyncingCancelException(string message) : base(message) { }
    }

    public class ConfigDataMaxSizeExceededException : PELTERIAException
    {
        public ConfigDataMaxSizeExceededException(string message) : base(message) { }
    }

    public class DBLogonFailedException : PELTERIAException
    {
        public DBLogonFailedException(string message, string dbUserName, string dbName, SyncError syncError, bool isAddedToErrorList)
            : base(message, dbUserName, dbName)
        {
            this.SyncError = syncError;
            this.IsAddedToErrorList = isAddedToErrorList;
        }
    }

    /// <summary>
    /// data1 = the number of contacts found, data2 = the limit.
    /// </summary>
    public class MaxContactsLimitExceededException : PELTERIAException
    {
        public int data1;
        public int data2;

        public MaxContactsLimitExceededException(string message, string dbUserName, string dbName, int contactsNo, int maxContactsNo)
            : base(message, dbUserName, dbName)
        {
            this.data1 = contactsNo;
            this.data2 = maxContactsNo;
        }
    }
}
