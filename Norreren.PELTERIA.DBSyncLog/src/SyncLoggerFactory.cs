using System;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;
using Norreren.PELTERIA.Shared;


namespace Norreren.PELTERIA.DBSyncLog
{
    /// <summary>
    /// This is a Factory Class. 
    /// It returns a SyncLogger Object based on the Config Settings.
    /// </summary>

    public sealed class SyncLoggerFactory
    {
        /// <summary>
        /// The constructor is private, so callers can only get a logger through CreateSyncLogger.
        /// </summary>
        private SyncLoggerFactory()
        { 
        }

        public static SyncLogger CreateSyncLogger()
        {
            // The match is exact and case-sensitive, so "fb" or "FB " falls through to the
            // exception. A null setting throws NullReferenceException before any match.
            string syncLogType = ConfigDataValues.SyncLogType;

            // Read the Sync Log Type from Config

            if (syncLogType.Equals("FB"))
            {
                //FireBird is the Sync Log DB.
                return new FbSyncLogger();
            }

            else if (syncLogType.Equals("MSSQL"))
            {
                //Ms Sql Server is the Sync Log DB.
                return new MSSqlSyncLogger();
            }
            else
            {
                // Any value other than FB or MSSQL fails here, so a new log store needs its own
                // branch.
                throw new Exception("Unknown synclogger type.");
            }
        }

    }
}
