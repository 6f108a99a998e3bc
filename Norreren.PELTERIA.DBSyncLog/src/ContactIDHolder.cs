/*
 * Plain data holder pairing one contact GUID with arrays of activity and nhistory GUIDs, all in
 * public fields.
 */
using System;
using Norreren.Logging;
using Norreren.PELTERIA.DBSyncLog;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;
using Norreren.PELTERIA.Shared;
using System.Data.OleDb;

namespace Norreren.PELTERIA.DBSyncLog
{
    public class ContactIDHolder
    {
        public String contactGUID;
        public String[] activityGUIDs;
        public String[] nhistoryGUIDs;

        /// <summary>
        /// Leaves every field null until assigned.
        /// </summary>
        public ContactIDHolder()
        {
    
        }
    }//END OF CLASS
}
