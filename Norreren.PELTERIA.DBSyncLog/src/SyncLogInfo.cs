/*
 * Wraps an array of ContactIDHolder entries in one public field, which stays null until a caller
 * assigns it.
 */
using Norreren.Logging;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;
using Norreren.PELTERIA.Shared;
using System.Data.OleDb;

namespace Norreren.PELTERIA.DBSyncLog
{
    public class SyncLogInfo
    {
        public ContactIDHolder[] contactIDHolder;

        public SyncLogInfo()
        {
               
        }
     
    }//END OF CLASS
}
