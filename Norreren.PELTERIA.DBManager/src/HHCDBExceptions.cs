/*
 * Defines exceptions for a rejected database logon and for a locked database. IsAddedToErrorList
 * and SyncError are public fields that start as false and null, and callers set them after
 * construction.
 */
using System;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DBManager
{
    public class PELTERIAInvalidLogonException : ApplicationException
    {
        public DBCredentials Credentials;
        public bool IsAddedToErrorList;
        public Norreren.PELTERIA.Shared.SyncError SyncError;

        public PELTERIAInvalidLogonException(string msg, DBCredentials dbCredentials)
            : base(msg)
        {
            this.Credentials = dbCredentials;
        }

        /// <summary>
        /// Use this overload when no credentials are at hand. Credentials is then explicitly null.
        /// </summary>
        public PELTERIAInvalidLogonException(string msg)
            : base(msg)
        {
            this.Credentials = null;
        }
    }

    public class PELTERIALockDatabaseException : ApplicationException
    {
        public DBCredentials Credentials;
        public bool IsAddedToErrorList;
        public Norreren.PELTERIA.Shared.SyncError SyncError;

        public PELTERIALockDatabaseException(string msg)
            : base(msg)
        {
        }
    }
}
