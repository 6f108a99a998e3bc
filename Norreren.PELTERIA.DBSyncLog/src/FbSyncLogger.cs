/*
 * Stores and queries a sync log for handheld users in an embedded Firebird file. Each
 * caller-supplied GUID is turned into an integer key by joining Databases, Users and Contacts, and
 * the child tables are then read or written under that key. Connect must run first: it creates the
 * file from a schema script when it is missing, opens the connection, and builds the shared
 * command and batch buffers that every other member works through. Single-sync methods run one
 * parameterised statement per item. The send-all-data methods stage child items in hashtables,
 * buffer literal insert statements and send them as execute blocks once the final contact is
 * reported. Deletes walk the key chain from the top and remove dependent rows before their
 * parents, and the status methods read and overwrite per-user sent, received and sync counters and
 * format them into a localised report.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;

using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.Shared;
using Norreren.Logging;

using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;

namespace Norreren.PELTERIA.DBSyncLog
{
    /// <summary>
    /// Keeps, in an embedded Firebird database, which contacts, activities, notes, opportunities,
    /// opportunity products and secondary contacts each handheld user has synchronised from each
    /// CRM database, along with per-user sent and received counters. The tables form a chain:
    /// Databases (dbid) to Users (uid) to Contacts (cid) to Activities, NHistories,
    /// SalesOpportunities and SecondaryContact. Exceptions hang off Activities and
    /// OpportunityProducts hang off SalesOpportunities. Lookups that find no row return -1 rather
    /// than throwing.
    /// </summary>
    public class FbSyncLogger : SyncLogger
    {

        /// <summary>
        /// Static, so every instance of this class writes to the same "DBSyncLog" logger. Many
        /// methods bracket their work with a plain debug message and a matching one that starts
        /// with "/".
        /// </summary>
        private static ILogger log = LogManager.GetLogger("DBSyncLog");

        /// <summary>
        /// Opened by Connect and closed by Disconnect or Dispose. The shared command and the
        /// private command in InsertActivityGUIDs both run on this connection, so any member that
        /// executes SQL needs Connect to have run first.
        /// </summary>
        private FbConnection connection;

        /// <summary>
        /// One command object is shared by almost every method. Each method therefore clears the
        /// parameters and sets its own CommandText just before executing. Any lookup a method calls
        /// (IsContactGUIDExist, GetDBKey and so on) overwrites that state, so lookups must run
        /// before the method binds its own statement.
        /// </summary>
        private FbCommand myCommand;
        /// <summary>
        /// Nothing in this class assigns this field, so commands built from it are not enlisted in
        /// an explicit transaction.
        /// </summary>
        private FbTransaction myTransaction;
        /// <summary>
        /// Per-table buffers of semicolon-separated insert statements for the send-all-data path.
        /// Each buffer is flushed as one "execute block" once it passes about 20300 characters, or
        /// when the caller marks the last item. Connect recreates them empty.
        /// </summary>
        private StringBuilder builder, builderA, builderNH, builderOpp, builderOppProducts, builderSC;

        /// <summary>
        /// Staging tables for the send-all-data path, keyed by the child item's GUID. They are
        /// drained only when the last contact is inserted, because each child needs its contact row
        /// to exist first. Connect does not reset these tables, so entries persist across calls on
        /// the same instance.
        /// </summary>
        private Hashtable htNH = new Hashtable();
        /// <summary>
        /// Maps an activity GUID to a one-entry inner Hashtable of contact GUID to cleared flag.
        /// AddActivitiesToHashtable fills it, and the first loop of the islast branch in
        /// InsertContactGUIDForSendAllData drains it.
        /// </summary>
        private Hashtable htActivities = new Hashtable();
        /// <summary>
        /// Maps an opportunity GUID to its contact GUID. It is drained before the product table so
        /// that each staged product can find the soid of its opportunity.
        /// </summary>
        private Hashtable htOpportunities = new Hashtable();
        /// <summary>
        /// Maps a product GUID to the staged entry that holds the contact GUID and opportunity GUID
        /// given to AddOpportunityProductsToHashtable.
        /// </summary>
        private Hashtable htOpportunityProducts = new Hashtable();
        /// <summary>
        /// Maps a secondary-contact GUID to its contact GUID. It is the last table drained in the
        /// islast branch.
        /// </summary>
        private Hashtable htSecondaryContacts = new Hashtable();

        /// <summary>
        /// Nothing is opened here. The ConnectionString property builds the connection string on
        /// demand, and the database is only touched once Connect runs.
        /// </summary>
        public FbSyncLogger()
        {
        }

        /// <summary>
        /// The order of setup matters. The file check and schema creation come before Open, and the
        /// shared command can only be built once a connection exists.
        /// </summary>
        public override void Connect()
        {
            log.Debug("Connecting...");
            // A fresh install has no sync log yet: it is created from the shipped schema script.
            if (!File.Exists(new FbConnectionStringBuilder(this.ConnectionString).Database))
            {
                // Receives the same connection string, so the new file is created at exactly the
                // path that the Open below uses next.
                CreateDatabase(this.ConnectionString);
            }
            // If Open throws, myCommand and the buffers keep whatever values an earlier Connect
            // left in them.
            connection = new FbConnection(this.ConnectionString);
            connection.Open();

            // myTransaction is still null here, so statements run under the provider's default
            // transaction handling.
            myCommand = new FbCommand("", connection, myTransaction);
            // All six buffers are replaced, so batch text left unflushed from an earlier
            // connection is dropped rather than sent on this one.
            builder = new StringBuilder();
            builderA = new StringBuilder();
            builderNH = new StringBuilder();
            builderOpp = new StringBuilder();
            builderOppProducts = new StringBuilder();
            builderSC = new StringBuilder();
            log.Debug("/Connected.");
        }

        /// <summary>
        /// Creates the database file and runs PELTERIASyncLog.sql from the install directory on it.
        /// </summary>
        private void CreateDatabase(String connectionString)
        {
            log.Info("Creating the sync log database from PELTERIASyncLog.sql");
            // In FirebirdClient's CreateDatabase the arguments after the connection string are the
            // page size in bytes (8192), forced writes (true) and overwrite of an existing file
            // (false).
            FbConnection.CreateDatabase(connectionString, 8192, true, false);
            // The script path is the install directory string followed directly by the file name.
            // No separator is inserted here, so the directory value has to supply its own.
            FbScript script = new FbScript(File.ReadAllText(Norreren.PELTERIA.Shared.GlobalUtils.getInstallDir() + "PELTERIASyncLog.sql"));
            // Parse must run before AppendSqlStatements, because the batch takes the individual
            // statements that Parse split out of the script text.
            script.Parse();
            // The schema runs on its own short-lived connection, which the using block disposes.
            // The class's main connection is only created after CreateDatabase returns.
            using (FbConnection schemaConnection = new FbConnection(connectionString))
            {
                FbBatchExecution batch = new FbBatchExecution(schemaConnection);
                batch.AppendSqlStatements(script);
                // An error here propagates out of Connect after the file already exists. The next
                // Connect then finds the file and does not run the script again.
                batch.Execute();
            }
        }

        /// <summary>
        /// Only the connection is closed here. myCommand and the buffers stay in their fields until
        /// the next Connect replaces them, and buffered batch text that was never flushed is not
        /// written.
        /// </summary>
        public override void Disconnect()
        {
            log.Debug("Disconnecting from fdb.");
            connection.Close();
            // Clearing every pool makes the embedded database file release its connections.
            // Without it, pooled connections could keep the file open after Close.
            FbConnection.ClearAllPools();

            log.Debug("/Disconnected");
        }

        /// <summary>
        /// Only logs; no database transaction is started or ended by this pair of methods.
        /// </summary>
        public override void StartTransaction()
        {
            log.Debug("Begin transaction.");
        }

        public override void EndTransaction()
        {
            log.Debug("End transaction.");
        }

        /// <summary>
        /// Adds the SECONDARYCONTACTSENT and SECONDARYCONTACTRECEIVED integer columns to Users.
        /// setUserSyncStatus and getDBUsersSyncStatus refer to those columns only when
        /// syncSecondaryContacts is true, so this must have run before either is called with the
        /// flag set.
        /// </summary>
        public override void InserSecondaryContactsColumnsIfNotExist()
        {
            log.Debug("Alter table add new column ");
            // The check and the ALTER are wrapped in an execute block so the column is added only
            // when the system table reports it missing, which lets this run repeatedly. DDL cannot
            // appear directly in PSQL, hence "execute statement". The names are compared exactly
            // as written in the query.
            string commandText = "execute block as begin if (not exists(select 1 from rdb$relation_fields rf where rf.rdb$relation_name='USERS' and rf.rdb$field_name='SECONDARYCONTACTSENT')) then execute statement 'alter table Users add secondarycontactsent integer'; end";
            // This check is made independently of the first block. A database that already has one
            // of the two columns gets only the other one added.
            string commandText1 = "execute block as begin if (not exists(select 1 from rdb$relation_fields rf where rf.rdb$relation_name='USERS' and rf.rdb$field_name='SECONDARYCONTACTRECEIVED')) then execute statement 'alter table Users add secondarycontactreceived integer'; end";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
            myCommand.CommandText = commandText1;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Together with AddPrimaryKeyForContactsTable, this brackets the bulk Contacts delete in
        /// DeleteALLDataForUser.
        /// </summary>
        public override void RemovePrimaryKeyForContactsTable()
        {
            log.Debug("Alter table remove pk");
            // Fails if the constraint does not exist. Callers wrap these drop and add methods in
            // try/catch and only log the failure.
            String commandText = "alter table Contacts drop constraint PK_CONTACTS";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// DeleteALLDataForUser calls this around its Activities delete. PK_ACTIVITIES is the
        /// constraint that AddPrimaryKeyForActivitiesTable later recreates on aid.
        /// </summary>
        public override void RemovePrimaryKeyForActivitiesTable()
        {
            log.Debug("Alter table A remove pk");
            String commandText = "alter table Activities drop constraint PK_ACTIVITIES";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Drops the NHistories key, which AddPrimaryKeyForNHistoriesTable later rebuilds on nhid.
        /// </summary>
        public override void RemovePrimaryKeyForNHistoriesTable()
        {
            log.Debug("Alter table NH remove pk");
            String commandText = "alter table NHistories drop constraint PK_NHISTORIES";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Drops the SalesOpportunities key, which AddPrimaryKeyForOpportunitiesTable later
        /// rebuilds on soid.
        /// </summary>
        public override void RemovePrimaryKeyForOpportunitiesTable()
        {
            log.Debug("Alter table Opp remove pk");
            String commandText = "alter table SalesOpportunities drop constraint PK_SALESOPPORTUNITIES";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        public override void RemovePrimaryKeyForOpportunityProductsTable()
        {
            log.Debug("Alter table OppProduct remove pk");
            // The constraint name is unquoted, so Firebird folds it to upper case. It therefore
            // names the same PK_OPPORTUNITYPRODUCTS constraint that
            // AddPrimaryKeyForOpportunityProductsTable creates.
            String commandText = "alter table OpportunityProducts drop constraint PK_OpportunityProducts";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        public override void AddPrimaryKeyForContactsTable()
        {
            log.Debug("Alter C table add pk");
            // A primary key needs cid to be unique and non-null in every remaining row. If that
            // does not hold, the statement throws, DeleteALLDataForUser only logs a warning, and
            // the table stays without its key.
            String commandText = "alter table Contacts add constraint PK_CONTACTS primary key (cid)";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        public override void AddPrimaryKeyForActivitiesTable()
        {
            log.Debug("Alter A table add pk");
            // Recreates the key on aid after the Activities bulk delete. The same uniqueness and
            // non-null condition applies to the rows that remain.
            String commandText = "alter table Activities add constraint PK_ACTIVITIES primary key (aid)";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        public override void AddPrimaryKeyForNHistoriesTable()
        {
            log.Debug("Alter NH table add pk");
            // Recreates the key on nhid after the NHistories bulk delete.
            String commandText = "alter table NHistories add constraint PK_NHISTORIES primary key (nhid)";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        public override void AddPrimaryKeyForOpportunitiesTable()
        {
            log.Debug("Alter Opp table add pk");
            // Recreates the key on soid after the SalesOpportunities bulk delete.
            String commandText = "alter table SalesOpportunities add constraint PK_SALESOPPORTUNITIES primary key (soid)";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        public override void AddPrimaryKeyForOpportunityProductsTable()
        {
            log.Debug("Alter OppProducts table add pk");
            // Recreates the key on opid after the OpportunityProducts bulk delete.
            String commandText = "alter table OpportunityProducts add constraint PK_OPPORTUNITYPRODUCTS primary key (opid)";
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        // next are defined for SendAllData
        public override void AddNHToHashtable(String nHId, String contactID)
        {
            // A GUID already seen keeps its first contact, and the new contact is silently
            // ignored. A null id makes Hashtable throw ArgumentNullException.
            if (!htNH.ContainsKey(nHId))
            {
                htNH.Add(nHId, contactID);
            }
        }

        // add Opp hashtable
        public override void AddOpportunitiesToHashtable(String oppId, String contactID)
        {
            // Same first-wins rule: an opportunity registered twice stays linked to the contact
            // from its first registration.
            if (!htOpportunities.ContainsKey(oppId))
            {
                htOpportunities.Add(oppId, contactID);
            }
        }
        // add Oppproducts hashtable
        public override void AddOpportunityProductsToHashtable(String oppProductId, String oppID, String contactId)
        {
            // First registration wins here too, including its pairing of opportunity and contact.
            if (!htOpportunityProducts.ContainsKey(oppProductId))
            {
                // Both the opportunity and its contact are kept because the later lookup of the
                // opportunity key needs the contact GUID as well.
                htOpportunityProducts.Add(oppProductId, new PELTERIATempOppProduct(contactId, oppID));
            }
        }


        // defined for SecondaryContacts
        public override void AddSecondaryContactsToHashtable(String scId, String contactID)
        {
            // First-wins, as in the other staging tables. The contact GUID stored here is resolved
            // to a cid only later, when the secondary contact is inserted.
            if (!htSecondaryContacts.ContainsKey(scId))
            {
                htSecondaryContacts.Add(scId, contactID);
            }
        }

        /// <summary>
        /// Each activity maps to a one-entry inner table of contact GUID to cleared flag. The inner
        /// table is built even when the activity GUID is already present and then discarded, so the
        /// first registration wins.
        /// </summary>
        public override void AddActivitiesToHashtable(String aId, String contactID, bool isCleared)
        {
            Hashtable innerHT = new Hashtable();
            innerHT.Add(contactID, isCleared);
            if (!htActivities.ContainsKey(aId))
            {
                htActivities.Add(aId, innerHT);
            }
        }


        
        /// <summary>
        /// Besides inserting the Databases row, this makes sure the secondary-contact ID sequence
        /// and trigger exist. Any failure creating them is taken to mean they already exist and is
        /// only logged. The insert itself is not guarded, so a failing insert throws before either
        /// DDL step runs.
        /// </summary>
        public override void InsertDatabase(String dbName)
        {
            log.Debug("Inserting database: " + dbName);
            // Only dbName is supplied; dbid is not named in the insert.
            String commandText = "insert into Databases (dbName) values (@dbName)";
            // Cleared first because the shared command may still carry parameters from the
            // previous statement.
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar, 100);
            myCommand.Parameters["@dbName"].Value = dbName;
            log.Debug("InsertDatabase: " + commandText);
            // Runs before the sequence and the trigger are attempted, so a failing insert skips
            // both.
            myCommand.ExecuteNonQuery();
            try
            {
                myCommand.CommandText = "create sequence secondarycontacts_scid_gen";
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e2)
            {
                log.Debug("Generator already exist");
            }
            try
            {
                // The trigger fills scid from the sequence only when the insert leaves it null, so
                // an explicit scid is kept.
                myCommand.CommandText = @"create trigger ai_secondarycontact_scid for secondarycontact active before insert position 0 as
                begin
                if (new.scid is null) then
                    new.scid = gen_id(secondarycontacts_scid_gen, 1);
                end ";
                // Position 0 places this trigger ahead of any higher-positioned before-insert
                // triggers on the table. It draws one sequence value for each row that arrives
                // without an scid.
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e2)
            {
                log.Debug("Trigger already exist");
            }
            
        }

        
        /// <summary>
        /// Same sequence and trigger setup as in InsertDatabase, without inserting a Databases row.
        /// dbName is used only for logging.
        /// </summary>
        public override void InsertTriggerAndGeneratorForSecondaryContacts(String dbName)
        {
            log.Debug("Inserting database: " + dbName);
            // Cleared so that the DDL below runs without parameters left over from a previous
            // statement.
            myCommand.Parameters.Clear();
            try
            {
                // Same pattern as in InsertDatabase: a failure is logged as "already exist" and
                // the method carries on to the trigger.
                myCommand.CommandText = "create sequence secondarycontacts_scid_gen";
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e2)
            {
                log.Debug("Generator already exist");
            }
            try
            {
                myCommand.CommandText = @"create trigger ai_secondarycontact_scid for secondarycontact active before insert position 0 as
                begin
                if (new.scid is null) then
                    new.scid = gen_id(secondarycontacts_scid_gen, 1);
                end ";
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e2)
            {
                log.Debug("Trigger already exist");
            }
        }

        public override void InsertDatabases(String[] dbNames)
        {
            log.Debug("Inserting databases");
            // Each name becomes a separate Databases row. An empty array runs no insert at all.
            String commandText = "insert into Databases (dbName) values (@dbName)";
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            // The parameter is declared once and only its value changes per name. A duplicate or
            // failing name throws and stops the loop, leaving the earlier names inserted.
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar, 100);
            for (int i = 0; i < dbNames.Length; i++)
            {
                log.Debug("\tInserting database: " + dbNames[i]);
                myCommand.Parameters["@dbName"].Value = dbNames[i];
                myCommand.ExecuteNonQuery();
            }
            log.Debug("/Inserting databases");
        }



        /// <summary>
        /// Does not check for an existing row with the same GUID, database and handheld user name
        /// before inserting.
        /// </summary>
        public override void InsertUserGUID(String userGUID, String dbName, string pelteriaUserName)
        {
            log.Debug("Inserting userGUID:" + userGUID + " in database:" + dbName);
            long dbID = -1;
            String commandText = "insert into Users (dbid,userGUID,hhcusername) values (@dbid, @userGUID, @pelteriaUserName)";
            // IsDBExist and GetDBKey run the same query. The second call returns the same dbid.
            dbID = IsDBExist(dbName);
            // An unknown database stops the call here with InvalidDBNameException, and no Users
            // row is written.
            if (dbID == -1)
            {
                throw new InvalidDBNameException();
            }

            dbID = GetDBKey(dbName);
            // Must follow the lookups. IsDBExist and GetDBKey put their own text and @dbName
            // parameter on the shared command, and this clear removes them.
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            // Bound without a size, unlike the 100-character @dbName used for Databases inserts.
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            log.Debug("InsertUserGUID: " + commandText);
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts one Users row per GUID, all in one database and under one handheld user name.
        /// </summary>
        public override void InsertUserGUIDs(String[] userGUIDs, String dbName, string pelteriaUserName)
        {
            log.Debug("Inserting userGUIDs in " + dbName);
            long dbID = -1;
            String commandText = "insert into Users (dbid,userGUID,hhcusername) values (@dbid, @userGUID, @pelteriaUserName)";
            dbID = IsDBExist(dbName);
            // As in InsertUserGUID, an unknown database throws before any row is written.
            if (dbID == -1)
            {
                throw new InvalidDBNameException();
            }

            dbID = GetDBKey(dbName);
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            // The dbid and user name are bound once. Every GUID in the array is inserted under the
            // same database and handheld user.
            for (int i = 0; i < userGUIDs.Length; i++)
            {
                log.Debug("\tInserting userGUID:" + userGUIDs[i]);
                myCommand.Parameters["@userGUID"].Value = userGUIDs[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug("/Inserting userGUIDs");
        }

        // Specific methode for insert contacts - all informations (activities, noteHistories)
        // are from one user
        public override void InsertContactGUIDForSendAllData(
            String contactGUID, 
            String userGUID, 
            String dbName, 
            string pelteriaUserName,
            bool islast)
        {
            // Call protocol: callers first register child items through the Add...ToHashtable
            // methods, then call this once per contact with islast set only on the final one. That
            // final call flushes the contacts and drains the staging tables in this order:
            // activities, note histories, opportunities, products, secondary contacts.
            log.Debug("Inserting contact GUID:" + contactGUID);
            long userID = -1;
            String commandText = "insert into Contacts (uid,contactGUID) values (@uid, @contactGUID)";

            // The user must already exist; otherwise the call throws before anything is buffered.
            userID = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);
            // Checked on every contact call, not only the first, so each buffered statement
            // carries a uid that existed when it was buffered.
            if (userID == -1)
            {
                throw new InvalidUserIDException();
            }

            // These parameters are bound but not executed. The statement that actually runs is the
            // literal text built into the buffer below.
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@uid", FbDbType.BigInt);
            myCommand.Parameters["@uid"].Value = userID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            // Batch rule: the first statement has no leading separator, and later ones are
            // prefixed with "; ". Once the buffer reaches 20300 characters, the whole buffer is
            // sent as one execute block and the current contact becomes the first statement of a
            // fresh buffer. Example: 100 contacts at about 110 characters each stay buffered
            // (about 11000 chars) and go out only on the islast flush.
            if (builder.Length == 0)
            {
                // The GUID is embedded as a literal, so escapeSql doubles any single quote inside
                // it.
                builder.Append(" insert into Contacts (uid,contactGUID) values ( " + userID + ", " + "'" + escapeSql(contactGUID) + "'" + ")");
            }
            else if (builder.ToString().Length < (20000 + 300))
            {
                // The length test is made before this contact is appended. A buffer at 20290
                // characters therefore still accepts one more statement, and it is sent on the
                // following call at a little over 20300.
                builder.Append("; insert into Contacts (uid,contactGUID) values ( " + userID + ", " + "'" + escapeSql(contactGUID) + "'" + ")");
            }
            else
            {
                log.Info("Inserting contacts begin");
                // The assembled text looks like "execute block as begin insert ... ( 7, 'A');
                // insert ... ( 7, 'B'); end". The leading space of the first statement and the ";
                // " prefix of each later one supply every separator.
                String cmdStr2 = "execute block as begin";
                cmdStr2 = cmdStr2 + builder.ToString();
                cmdStr2 = cmdStr2 + "; end";
                // The buffer is swapped before executing, so a failing batch is dropped rather
                // than retried.
                builder = new StringBuilder();
                builder.Append(" insert into Contacts (uid,contactGUID) values ( " + userID + ", " + "'" + escapeSql(contactGUID) + "'" + ")");
                try
                {
                    myCommand.CommandText = cmdStr2;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2) 
                {
                    // The GUID logged is the contact of the current call, while the failed block
                    // held the contacts buffered before it.
                    log.Error("Error inserting contact " + contactGUID,  e2);  
                }
                log.Info("Inserting contacts end");
            }

            // When islast is false the call ends after buffering, and the contacts stay in memory
            // until a later call flushes them.
            if (islast)
            {
                log.Debug("Inserting contact GUID - last:" + contactGUID);
                String cmdStr;
                // Flushes whatever is left, including the contact passed in on this call.
                if (builder.ToString().Length > 0)
                {
                    cmdStr = "execute block as begin";
                    log.Info("Inserting contacts begin");
                    cmdStr = cmdStr + builder.ToString();
                    cmdStr = cmdStr + "; end";
                    try
                    {
                        myCommand.CommandText = cmdStr;
                        myCommand.ExecuteNonQuery();
                    }
                    catch (Exception e2)
                    {
                        log.Error("Error1 inserting contact " + contactGUID, e2);
                    }
                }
                log.Info("Inserting contacts end");
                // Activities are here because we can insert only in one table per commandTxt
                // by looping we can insert in different tables
                islast = false;
                // nc counts entries as they are enumerated, and c is the total taken before the
                // loop, so nc == c marks the final entry. Example: with three staged activities,
                // flag becomes true on the third iteration.
                int nc = 0;
                int c = htActivities.Count;
                IDictionaryEnumerator htActivitiesEnum = htActivities.GetEnumerator();
                Hashtable innerHT = new Hashtable();
                IDictionaryEnumerator innerHTenum = null;

                bool flag = false;

                // The child rows below are inserted only after the contact batch has run, because
                // each callee resolves its contact GUID to a cid with a query. Contacts whose
                // batch failed cause their children to be logged as warnings and skipped.
                log.Info("Inserting activities begin");

                // Each inner table holds exactly one contact, so the callee runs once per staged
                // activity.
                while (htActivitiesEnum.MoveNext())
                {
                    nc++;
                    // The last outer entry gets the flag so the callee flushes the remainder of
                    // its buffer. Hashtable order is arbitrary, so "last" means last enumerated,
                    // not last added.
                    if (nc == c)
                    {
                        flag = true;
                    }
                    innerHT = (Hashtable)htActivitiesEnum.Value;
                    innerHTenum = innerHT.GetEnumerator();
                    while (innerHTenum.MoveNext())
                    {
                        // Entries whose contact GUID has no row are warned about and skipped
                        // inside the callee.
                        InsertActivityGUIDForSendAllData(htActivitiesEnum.Key.ToString(),
                                                        (bool)innerHTenum.Value,
                                                        innerHTenum.Key.ToString(),
                                                        userGUID,
                                                        dbName,
                                                        pelteriaUserName,
                                                        flag);
                    }

                }
                log.Info("Inserting activities end");

                // Same last-entry counting as for activities, applied to the note-history table.
                int ncNH = 0;
                int cNH = htNH.Count;
                bool flagNH = false;

                IDictionaryEnumerator htNHenum = htNH.GetEnumerator();

                log.Info("Inserting N/H begin");
                while (htNHenum.MoveNext())
                {
                    ncNH++;
                    if (ncNH == cNH)
                    {
                        flagNH = true;
                    }
                    // The stored value is the contact GUID given to AddNHToHashtable, and the
                    // callee turns it into a cid before buffering.
                    InsertNHistoryGUIDForSendAllData(htNHenum.Key.ToString(),
                                                htNHenum.Value.ToString(),
                                                userGUID,
                                                dbName,
                                                pelteriaUserName,
                                                flagNH);
                }
                log.Info("Inserting N/H end");

                // add Opp
                int ncOpp = 0;
                // Opportunities must be flushed before products, because each product's insert
                // looks up its opportunity's soid.
                int cOpp = htOpportunities.Count;
                bool flagOpp = false;

                IDictionaryEnumerator htOppenum = htOpportunities.GetEnumerator();

                log.Info("Inserting Opportunities begin");
                while (htOppenum.MoveNext())
                {
                    ncOpp++;
                    if (ncOpp == cOpp)
                    {
                        flagOpp = true;
                    }
                    // When flagOpp is set on the last entry, the opportunity buffer is executed
                    // inside this call. Every soid therefore exists before the product loop below
                    // starts.
                    InsertOpportunityGUIDForSendAllData(htOppenum.Key.ToString(),
                                                htOppenum.Value.ToString(),
                                                userGUID,
                                                dbName,
                                                pelteriaUserName,
                                                flagOpp);
                }
                log.Info("Inserting Opportunities end");
                // add oppproduct

                int ncOppProducts = 0;
                // Count of staged products. The loop below uses it to mark the final entry, so the
                // product buffer gets flushed.
                int cOppProducts = htOpportunityProducts.Count;
                bool flagOppProducts = false;

                IDictionaryEnumerator htOppProductsenum = htOpportunityProducts.GetEnumerator();

                log.Info("Inserting Opportunity products begin");
                // Holds the current entry's opportunity GUID and contact GUID between the cast and
                // the call.
                PELTERIATempOppProduct tempOpp = null;
                while (htOppProductsenum.MoveNext())
                {
                    ncOppProducts++;
                    if (ncOppProducts == cOppProducts)
                    {
                        flagOppProducts = true;
                    }
                    // AddOpportunityProductsToHashtable stores only this type, so the cast matches
                    // every value in the table.
                    tempOpp = (PELTERIATempOppProduct)htOppProductsenum.Value;
                    // The stored contact GUID is passed as the last argument because the
                    // opportunity lookup needs it.
                    InsertOpportunityProductGUIDForSendAllData(htOppProductsenum.Key.ToString(),
                                                tempOpp.OpportunityId,
                                                userGUID,
                                                dbName,
                                                pelteriaUserName,
                                                flagOppProducts,
                                                tempOpp.ContactId);
                }
                log.Info("Inserting Opportunities end");
                // adding secondary contacts

                int ncSC = 0;
                // Secondary contacts are written last; they only depend on the contact rows.
                int cSC = htSecondaryContacts.Count;
                bool flagSC = false;

                IDictionaryEnumerator htSCEnum = htSecondaryContacts.GetEnumerator();

                log.Info("Inserting Secondary contacts begin");
                while (htSCEnum.MoveNext())
                {
                    ncSC++;
                    if (ncSC == cSC)
                    {
                        flagSC = true;
                    }
                    // The value is the contact GUID. The before-insert trigger supplies scid for
                    // every buffered row, because the insert names only cid and the GUID.
                    InsertSecondaryContactsGUIDForSendAllData(htSCEnum.Key.ToString(),
                                                htSCEnum.Value.ToString(),
                                                userGUID,
                                                dbName,
                                                pelteriaUserName,
                                                flagSC);
                }
                log.Info("Inserting Secondary contacts end");


            }
        }

        /// <summary>
        /// Unbatched bulk insert: one statement per GUID with the uid bound once. A failing GUID
        /// throws and leaves earlier GUIDs inserted.
        /// </summary>
        public override void InsertContactGUIDs(String[] contactGUIDs, String userGUID, String dbName, string pelteriaUserName)
        {
            log.Debug("Inserting " + contactGUIDs.Length + " contactGUIDs");
            long userID = -1;
            String commandText = "insert into Contacts (uid,contactGUID) values (@uid, @contactGUID)";

            // The user lookup runs once, and every GUID in the array is inserted under that single
            // uid.
            userID = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);
            if (userID == -1)
            {
                throw new InvalidUserIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@uid", FbDbType.BigInt);
            myCommand.Parameters["@uid"].Value = userID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);

            // An empty array inserts nothing, but only after the user check, so an unknown user
            // still throws even then.
            for (int i = 0; i < contactGUIDs.Length; i++)
            {
                myCommand.Parameters["@contactGUID"].Value = contactGUIDs[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug("/Inserting " + contactGUIDs.Length + " contactGUIDs");
        }

        // Used for singleSync
        public override void InsertContactGUID(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            log.Debug("Inserting contact GUID:" + contactGUID);
            long userID = -1;
            String commandText = "insert into Contacts (uid,contactGUID) values (@uid, @contactGUID)";

            // Throws InvalidUserIDException when the user/database/handheld-user combination is
            // unknown.
            userID = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);
            if (userID == -1)
            {
                throw new InvalidUserIDException();
            }

            // Cleared after the user lookup, which left its three parameters on the shared
            // command.
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@uid", FbDbType.BigInt);
            myCommand.Parameters["@uid"].Value = userID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            // One row per call, executed at once rather than buffered as in the send-all-data
            // path.
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Batched counterpart of InsertActivityGUID. It follows the same buffer and flush rules as
        /// the contact path. A missing contact is logged as a warning and skipped instead of
        /// throwing.
        /// </summary>
        public override void InsertActivityGUIDForSendAllData(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool islast)
        {
            // An empty activity GUID is ignored and nothing is recorded.
            if (activityGUID == "")
            {
                // A skipped empty GUID still honours the last flag, so the batch built by earlier
                // calls is sent even when the final staged activity has no GUID.
                if (islast) flushBatch(builderA, "Error1 inserting activity for contact: " + contactGUID);
                return;
            }
            log.Debug("Inserting activityGUID " + activityGUID);
            long contactID = -1;
            String commandText = "insert into Activities (cid,activityGUID, isCleared) values (@cid, @activityGUID, @isCleared)";

            // The lookup must come before the parameter binding below, because it replaces the
            // shared command's text and parameters.
            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            // The cleared flag is written unquoted as 1 or 0 into the literal statement text.
            String isClearedStr = getClearedAsString(isCleared);
            if (contactID == -1)
            {
                log.Warn("Invalid contactID - InsertActivityGUIDForSendAllData: " + contactGUID);
                // As with the empty GUID, the final call still flushes what earlier calls
                // buffered, even though this activity is skipped.
                if (islast) flushBatch(builderA, "Error1 inserting activity for contact: " + contactGUID);
                return;
            }
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            myCommand.Parameters.Add("@isCleared", FbDbType.Char,1);
            myCommand.Parameters["@isCleared"].Value = isClearedStr;
            // Same accumulate-or-flush pattern as for contacts, applied to builderA.
            if (builderA.Length == 0)
            {
                // Example: contact 12, GUID X and cleared true are written as " insert into
                // Activities (cid,activityGUID,isCleared) values ( 12, 'X', 1)".
                builderA.Append(" insert into Activities (cid,activityGUID,isCleared) values ( " + contactID + ", " + "'" + escapeSql(activityGUID) + "', " + isClearedStr + ")");
            }
            else if (builderA.ToString().Length < (20000 + 300))
            {
                builderA.Append("; insert into Activities (cid,activityGUID,isCleared) values ( " + contactID + ", " + "'" + escapeSql(activityGUID) + "', " + isClearedStr + ")");
            }
            else
            {
                String cmdStr2 = "execute block as begin";
                cmdStr2 = cmdStr2 + builderA.ToString();
                cmdStr2 = cmdStr2 + "; end";
                // The full buffer has already been captured in cmdStr2. The current activity then
                // seeds the fresh buffer.
                builderA = new StringBuilder();
                builderA.Append(" insert into Activities (cid,activityGUID,isCleared) values ( " + contactID + ", " + "'" + escapeSql(activityGUID) + "', " + isClearedStr + ")");
                try
                {
                    myCommand.CommandText = cmdStr2;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error inserting activity for contact: " + contactGUID, e2);
                }
            }

            // Only the caller's islast triggers the final flush. Rows still buffered when no call
            // is marked last are never written.
            if (islast && builderA.ToString().Length > 0)
            {
                // Runs after any size-triggered flush above, so on the last call it sends only
                // what remains, which is at least the current activity.
                String cmdStr = "execute block as begin";
                cmdStr = cmdStr + builderA.ToString();
                cmdStr = cmdStr + "; end";
                try
                {
                    myCommand.CommandText = cmdStr;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error1 inserting activity for contact: " + contactGUID,e2);
                }
            }
        }

        // used in singlesync

        public override void InsertActivityGUID(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            // An empty GUID returns quietly here, whereas an unknown contact below throws
            // InvalidContactIDException.
            if (activityGUID == "")
            {
                return;
            }
            log.Debug("Inserting activityGUID " + activityGUID);
            long contactID = -1;
            String commandText = "insert into Activities (cid,activityGUID, isCleared) values (@cid, @activityGUID, @isCleared)";

            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            // Computed before the contact check, but it is only used for the @isCleared parameter
            // bound after it.
            String isClearedStr = getClearedAsString(isCleared);

            if (contactID == -1)
            {
                throw new InvalidContactIDException();
            }

            // Cleared after the lookup, which left its own four parameters on the command.
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            myCommand.Parameters.Add("@isCleared", FbDbType.Char, 1);
            myCommand.Parameters["@isCleared"].Value = isClearedStr;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// A missing contact or an empty activity GUID returns silently without updating anything.
        /// </summary>
        public override void UpdateActivityClearGUID(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug(String.Format("Updating Clear field for activity {0}", activityGUID));
            // if activityGUID == ""  we are getting wrong activityGUID from AS - skip changes
            if (activityGUID == "")
            {
                return;
            }
            // Resolved through the user GUID, handheld user name and database, so only that user's
            // contact is considered.
            long contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                return;
            }
            String cIS = getClearedAsString(isCleared);

            // cIS is only ever "1" or "0", so it is concatenated into the statement rather than
            // bound.
            String updateCmd = "update Activities set IsCleared = " + cIS + " where (Activities.activityGUID = @activityGUID) AND (Activities.cid = @cID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = updateCmd;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            // If no activity under this cid matches, zero rows are updated and no error is raised.
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Encodes the cleared flag as the CHAR(1) values "1" and "0" stored in
        /// Activities.isCleared.
        /// </summary>
        private String getClearedAsString(bool isCleared)
        {
            // true gives "1" and false gives "0". getClearedAsBool maps these values back when
            // rows are read.
            if (isCleared)
                return "1";
            return "0";
        }
        /// <summary>
        /// Anything other than exactly "1" reads as not cleared.
        /// </summary>
        private Boolean getClearedAsBool(String strCleared)
        {
            if (strCleared == "1")
                return true;
            return false;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal. Null is returned
        /// unchanged and then concatenates as an empty string.
        /// </summary>
        private String escapeSql(String value)
        {
            if (value == null)
                return value;
            // Example: a value written as O'B becomes O''B, which Firebird reads back inside the
            // quotes as O'B.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Sends a buffer as one execute block from the early-return paths. The buffer itself is
        /// not emptied here, and a failure is logged with the caller's message instead of being
        /// thrown.
        /// </summary>
        private void flushBatch(StringBuilder batch, String errorMessage)
        {
            // An empty buffer sends nothing, so callers can invoke this whether or not rows are
            // pending.
            if (batch.Length == 0)
                return;
            try
            {
                // Cleared because the block text has no placeholders, while the preceding lookup
                // left its parameters attached.
                myCommand.Parameters.Clear();
                myCommand.CommandText = "execute block as begin" + batch.ToString() + "; end";
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e2)
            {
                log.Error(errorMessage, e2);
            }
        }

        // Used for singleSync
        public override void InsertActivityGUIDs(String[] activityGUIDs, bool[] isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            // Single-sync bulk insert of activities for one contact. Every row shares the
            // contact's cid, which is bound once on the private command.
            log.Debug("Inserting " + activityGUIDs.Length + " activityGUIDs");
            long contactID = -1;
            String commandText = "insert into Activities (cid,activityGUID, isCleared) values (@cid, @activityGUID, @isCleared)";

            // Uses its own command on the connection rather than the shared one, so the contact
            // lookup below does not disturb its parameters.
            FbCommand command = new FbCommand(commandText, connection);
            // Added before the lookup, so only its value needs filling once the cid is known.
            command.Parameters.Add("@cid", FbDbType.BigInt);

            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                // An unknown contact throws before any activity is inserted.
                throw new InvalidContactIDException();
            }
            command.Parameters["@cid"].Value = contactID;

            command.Parameters.Add("@activityGUID", FbDbType.VarChar);
            command.Parameters.Add("@isCleared", FbDbType.Char, 1);
            // isCleared must be at least as long as activityGUIDs; the two arrays are read in
            // parallel by index.
            for (int i = 0; i < activityGUIDs.Length; i++)
            {
                command.Parameters["@activityGUID"].Value = activityGUIDs[i];
                String cl = getClearedAsString(isCleared[i]);
                command.Parameters["@isCleared"].Value = cl;
                // A failure here stops the loop, leaving the activities already inserted by this
                // call in place.
                command.ExecuteNonQuery();
            }

            log.Debug("/Inserting " + activityGUIDs.Length + " activityGUIDs");
        }

        /// <summary>
        /// Batched note-history insert. It uses the same buffer and flush rules as the activity
        /// path, and unknown contacts are warned about and skipped.
        /// </summary>
        public override void InsertNHistoryGUIDForSendAllData(String nHistoryGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast)
        {
            // Unlike the activity path, an empty GUID is not filtered here and is buffered like
            // any other value.
            log.Debug("Inserting noteHistoryGUID " + nHistoryGUID);
            long contactID = -1;
            String commandText = "insert into NHistories (cid,nhistoryGUID) values (@cid, @nHistoryGUID)";

            // Runs before the binding below, because the lookup replaces the command's text and
            // parameters.
            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                log.Warn("Invalid ContactID - InsertNHistoryGUIDForSendAllData: " + contactGUID);
                // Keeps the final flush even when the last staged note history belongs to an
                // unknown contact.
                if (isLast) flushBatch(builderNH, "Error1 inserting history for contact: " + contactGUID);
                return;
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@nHistoryGUID", FbDbType.VarChar);
            myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUID;

            // Same accumulate-or-flush rules as for contacts and activities, applied to builderNH.
            if (builderNH.Length == 0)
            {
                // Example: contact 12 and note GUID N give " insert into NHistories
                // (cid,nhistoryGUID) values ( 12, 'N')".
                builderNH.Append(" insert into NHistories (cid,nhistoryGUID) values ( " + contactID + ", " + "'" + escapeSql(nHistoryGUID) + "'" + ")");
            }
            else if (builderNH.ToString().Length < (20000 + 300))
            {
                builderNH.Append("; insert into NHistories (cid,nhistoryGUID) values ( " + contactID + ", " + "'" + escapeSql(nHistoryGUID) + "'" + ")");
            }
            else
            {
                String cmdStr2 = "execute block as begin";
                cmdStr2 = cmdStr2 + builderNH.ToString();
                cmdStr2 = cmdStr2 + "; end";
                // The full buffer has been captured in cmdStr2 first, and the new buffer starts
                // with the current note history.
                builderNH = new StringBuilder();
                builderNH.Append(" insert into NHistories (cid,nhistoryGUID) values ( " + contactID + ", " + "'" + escapeSql(nHistoryGUID) + "'" + ")");

                try
                {
                    myCommand.CommandText = cmdStr2;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error inserting history for contact: " + contactGUID, e2);
                }
            }
            // Sends whatever remains, including the current row, but only on the call that the
            // drain loop marks as last.
            if (isLast && builderNH.ToString().Length > 0)
            {
                String cmdStr = "execute block as begin";
                cmdStr = cmdStr + builderNH.ToString();
                cmdStr = cmdStr + "; end";
                try
                {
                    myCommand.CommandText = cmdStr;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error1 inserting history for contact: " + contactGUID, e2);
                }
            }
        }

        // used in singlesync
        public override void InsertNHistoryGUID(String nHistoryGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {

            // Single-sync insert. An unknown contact returns without inserting or throwing, unlike
            // the opportunity and secondary-contact counterparts, which throw
            // InvalidContactIDException.
            log.Debug("Inserting noteHistoryGUID");
            long contactID = -1;
            String commandText = "insert into NHistories (cid,nhistoryGUID) values (@cid, @nHistoryGUID)";

            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                return;
            }

            // Cleared after the lookup, which bound four parameters of its own.
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@nHistoryGUID", FbDbType.VarChar);
            myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUID;
            myCommand.ExecuteNonQuery();
        }

        public override void InsertNHistoryGUIDs(String[] nHistoryGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            // All GUIDs go under one contact. An unknown contact throws before any insert, and a
            // failing GUID stops the loop with the earlier rows kept.
            log.Debug("Inserting " + nHistoryGUIDs.Length + " noteHistoryGUIDs");
            long contactID = -1;
            String commandText = "insert into NHistories (cid,nhistoryGUID) values (@cid, @nHistoryGUID)";

            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                throw new InvalidContactIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@nHistoryGUID", FbDbType.VarChar);
            for (int i = 0; i < nHistoryGUIDs.Length; i++)
            {
                myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUIDs[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug("/Inserting " + nHistoryGUIDs.Length + " noteHistoryGUIDs");
        }

        
        // add Opp
        public override void InsertOpportunityGUIDForSendAllData(String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast)
        {
            // Batched opportunity insert, using the same buffer, flush and skip rules as the
            // note-history path but applied to builderOpp.
            log.Debug("Inserting oppGUID " + salesOppGUID);
            long contactID = -1;
            String commandText = "insert into SalesOpportunities (cid,salesOppGUID) values (@cid, @salesOppGUID)";

            // Must run before the parameter binding, because it overwrites the shared command.
            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                log.Warn("Invalid ContactID - InsertOpportunityGUIDForSendAllData: " + contactGUID);
                // The final call still flushes, so the products drained afterwards can find the
                // opportunities that earlier calls buffered.
                if (isLast) flushBatch(builderOpp, "Error1 inserting opportunity for contact: " + contactGUID);
                return;
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            myCommand.Parameters["@salesOppGUID"].Value = salesOppGUID;

            if (builderOpp.Length == 0)
            {
                // Example: contact 12 and opportunity GUID S give " insert into SalesOpportunities
                // (cid,salesOppGUID) values ( 12, 'S')".
                builderOpp.Append(" insert into SalesOpportunities (cid,salesOppGUID) values ( " + contactID + ", " + "'" + escapeSql(salesOppGUID) + "'" + ")");
            }
            else if (builderOpp.ToString().Length < (20000 + 300))
            {
                builderOpp.Append("; insert into SalesOpportunities (cid,salesOppGUID) values ( " + contactID + ", " + "'" + escapeSql(salesOppGUID) + "'" + ")");
            }
            else
            {
                String cmdStr2 = "execute block as begin";
                cmdStr2 = cmdStr2 + builderOpp.ToString();
                cmdStr2 = cmdStr2 + "; end";
                // The captured buffer goes out in cmdStr2, and the current opportunity starts the
                // new buffer.
                builderOpp = new StringBuilder();
                builderOpp.Append(" insert into SalesOpportunities (cid,salesOppGUID) values ( " + contactID + ", " + "'" + escapeSql(salesOppGUID) + "'" + ")");

                try
                {
                    myCommand.CommandText = cmdStr2;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error inserting opportunity for contact: " + contactGUID, e2);
                }
            }
            // Products look up their soid straight after the drain loop, so this final flush must
            // have run by then.
            if (isLast && builderOpp.ToString().Length > 0)
            {
                String cmdStr = "execute block as begin";
                cmdStr = cmdStr + builderOpp.ToString();
                cmdStr = cmdStr + "; end";
                try
                {
                    myCommand.CommandText = cmdStr;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error1 inserting opportunity for contact: " + contactGUID, e2);
                }
            }
        }

        // used in singlesync
        public override void InsertOpportunityGUID(String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {

            log.Debug("Inserting opportunityGUID");
            long contactID = -1;
            String commandText = "insert into SalesOpportunities (cid,salesOppGUID) values (@cid, @salesOppGUID)";

            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                // An unknown contact throws InvalidContactIDException, and nothing is inserted.
                throw new InvalidContactIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            myCommand.Parameters["@salesOppGUID"].Value = salesOppGUID;
            myCommand.ExecuteNonQuery();
        }

        public override void InsertOpportunityGUIDs(String[] salesOppGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            // All opportunities go under one contact's cid. An empty array inserts nothing, and a
            // failing GUID stops the loop after the earlier rows have been written.
            log.Debug("Inserting " + salesOppGUIDs.Length + " salesOppGUIDs");
            long contactID = -1;
            String commandText = "insert into SalesOpportunities (cid,salesOppGUID) values (@cid, @salesOppGUID)";

            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                throw new InvalidContactIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            for (int i = 0; i < salesOppGUIDs.Length; i++)
            {
                myCommand.Parameters["@salesOppGUID"].Value = salesOppGUIDs[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug("/Inserting " + salesOppGUIDs.Length + " salesOppGUIDs");
        }


        /// <summary>
        /// The opportunity is resolved by its GUID, contact GUID and handheld user name only. When
        /// it is missing, InvalidContactIDException is thrown.
        /// </summary>
        public override void InsertOpportunityProductGUID(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {

            log.Debug("Inserting opportunityGUID");
            long soID = -1;
            String commandText = "insert into OpportunityProducts (soid,oppProductGUID) values (@soid, @oppProductGUID)";

            // The resolved soid ties the product to the opportunity row; the product row itself
            // holds no contact or user key.
            soID = IsOpportunityGUIDExist(salesOppGUID, contactGUID, userGUID, dbName, pelteriaUserName);
            if (soID == -1)
            {
                throw new InvalidContactIDException();
            }

            // Cleared after the lookup, which bound three parameters of its own.
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@soid", FbDbType.BigInt);
            myCommand.Parameters["@soid"].Value = soID;
            myCommand.Parameters.Add("@oppProductGUID", FbDbType.VarChar);
            myCommand.Parameters["@oppProductGUID"].Value = oppProductGUID;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Batched product insert. Products are attached to soid, so an opportunity that was not
        /// yet flushed, or whose batch failed, causes a warning and the product is skipped.
        /// </summary>
        public override void InsertOpportunityProductGUIDForSendAllData(String oppProductGUID, String salesOppGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast, String contactId)
        {
            log.Debug("Inserting oppproductGUID " + oppProductGUID);
            long soID = -1;
            String commandText = "insert into OpportunityProducts (soid,oppProductGUID) values (@soid, @oppProductGUID)";

            // contactId comes from the staged product entry and fills the lookup's contact GUID
            // argument.
            soID = IsOpportunityGUIDExist(salesOppGUID, contactId, userGUID, dbName, pelteriaUserName);
            if (soID == -1)
            {
                log.Warn("Invalid OpportunityID - InsertOpportunityProductGUIDForSendAllData: " + salesOppGUID);
                // Keeps the final flush for products that earlier calls buffered, even when the
                // last staged product is skipped.
                if (isLast) flushBatch(builderOppProducts, "Error1 inserting opportunity products for opportunity: " + salesOppGUID);
                return;
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@soid", FbDbType.BigInt);
            myCommand.Parameters["@soid"].Value = soID;
            myCommand.Parameters.Add("@oppProductGUID", FbDbType.VarChar);
            myCommand.Parameters["@oppProductGUID"].Value = oppProductGUID;

            // Same accumulate-or-flush pattern, applied to builderOppProducts.
            if (builderOppProducts.Length == 0)
            {
                // Example: soid 5 and product GUID P give " insert into OpportunityProducts
                // (soid,oppProductGUID) values ( 5, 'P')".
                builderOppProducts.Append(" insert into OpportunityProducts (soid,oppProductGUID) values ( " + soID + ", " + "'" + escapeSql(oppProductGUID) + "'" + ")");
            }
            else if (builderOppProducts.ToString().Length < (20000 + 300))
            {
                builderOppProducts.Append("; insert into OpportunityProducts (soid,oppProductGUID) values ( " + soID + ", " + "'" + escapeSql(oppProductGUID) + "'" + ")");
            }
            else
            {
                String cmdStr2 = "execute block as begin";
                cmdStr2 = cmdStr2 + builderOppProducts.ToString();
                cmdStr2 = cmdStr2 + "; end";
                // The full buffer has been captured in cmdStr2, and the current product starts the
                // fresh buffer.
                builderOppProducts = new StringBuilder();
                builderOppProducts.Append(" insert into OpportunityProducts (soid,oppProductGUID) values ( " + soID + ", " + "'" + escapeSql(oppProductGUID) + "'" + ")");

                try
                {
                    myCommand.CommandText = cmdStr2;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error inserting opportunity products for opportunity: " + salesOppGUID, e2);
                }
            }
            // Products are the last level of the opportunity chain, so nothing later in the drain
            // depends on this flush.
            if (isLast && builderOppProducts.ToString().Length > 0)
            {
                String cmdStr = "execute block as begin";
                cmdStr = cmdStr + builderOppProducts.ToString();
                cmdStr = cmdStr + "; end";
                try
                {
                    myCommand.CommandText = cmdStr;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error1 inserting opportunity products for opportunity: " + salesOppGUID, e2);
                }
            }
        }

        // inserting secondary contacts
        public override void InsertSecondaryContactsGUIDForSendAllData(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast)
        {
            // Batched secondary-contact insert, following the same rules as the other child paths
            // but applied to builderSC.
            log.Debug("Inserting secondaryContactsGUID " + secondaryContactGUID);
            long contactID = -1;
            String commandText = "insert into SecondaryContact (cid,secondaryContactGUID) values (@cid, @secondaryContactGUID)";

            // Runs before the binding, because it replaces the shared command's state.
            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                log.Warn("Invalid ContactID - InsertScGUIDForSendAllData: " + contactGUID);
                // The final flush is kept even when the last staged secondary contact has no
                // contact row.
                if (isLast) flushBatch(builderSC, "Error1 inserting secondary contact for contact: " + contactGUID);
                return;
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@secondaryContactGUID", FbDbType.VarChar);
            myCommand.Parameters["@secondaryContactGUID"].Value = secondaryContactGUID;

            if (builderSC.Length == 0)
            {
                // scid is not named, so the before-insert trigger set up by InsertDatabase fills
                // it from the sequence for every row in the block.
                builderSC.Append(" insert into SecondaryContact (cid,secondaryContactGUID) values ( " + contactID + ", " + "'" + escapeSql(secondaryContactGUID) + "'" + ")");
            }
            else if (builderSC.ToString().Length < (20000 + 300))
            {
                builderSC.Append("; insert into SecondaryContact (cid,secondaryContactGUID) values ( " + contactID + ", " + "'" + escapeSql(secondaryContactGUID) + "'" + ")");
            }
            else
            {
                String cmdStr2 = "execute block as begin";
                cmdStr2 = cmdStr2 + builderSC.ToString();
                cmdStr2 = cmdStr2 + "; end";
                builderSC = new StringBuilder();
                builderSC.Append(" insert into SecondaryContact (cid,secondaryContactGUID) values ( " + contactID + ", " + "'" + escapeSql(secondaryContactGUID) + "'" + ")");

                try
                {
                    myCommand.CommandText = cmdStr2;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error inserting secondary contact for contact: " + contactGUID, e2);
                }
            }
            // This is called last in the drain, so this flush ends the send-all-data pass.
            if (isLast && builderSC.ToString().Length > 0)
            {
                String cmdStr = "execute block as begin";
                cmdStr = cmdStr + builderSC.ToString();
                cmdStr = cmdStr + "; end";
                try
                {
                    myCommand.CommandText = cmdStr;
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception e2)
                {
                    log.Error("Error1 inserting secondary contact for contact: " + contactGUID, e2);
                }
            }
        }

        // used in singlesync
        public override void InsertSecondaryContactGUID(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {

            log.Debug("Inserting SecondaryContactGUID");
            long contactID = -1;
            // As in the batched path, scid is left out of the insert and comes from the trigger.
            String commandText = "insert into SecondaryContact (cid,secondaryContactGUID) values (@cid, @secondaryContactGUID)";

            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                // An unknown contact throws, and no row is written.
                throw new InvalidContactIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@secondaryContactGUID", FbDbType.VarChar);
            myCommand.Parameters["@secondaryContactGUID"].Value = secondaryContactGUID;
            myCommand.ExecuteNonQuery();
        }

        public override void InsertSecondaryContactGUIDs(String[] secondaryContactGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            // All rows share one contact's cid. An unknown contact throws before the loop, and a
            // failing GUID stops the loop with the earlier rows kept.
            log.Debug("Inserting " + secondaryContactGUIDs.Length + " secondaryContactGUIDs");
            long contactID = -1;
            String commandText = "insert into SecondaryContact (cid,secondaryContactGUID) values (@cid, @secondaryContactGUID)";

            contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                throw new InvalidContactIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = contactID;
            myCommand.Parameters.Add("@secondaryContactGUID", FbDbType.VarChar);
            for (int i = 0; i < secondaryContactGUIDs.Length; i++)
            {
                myCommand.Parameters["@secondaryContactGUID"].Value = secondaryContactGUIDs[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug("/Inserting " + secondaryContactGUIDs.Length + " secondaryContactGUIDs");
        }

        /// <summary>
        /// The cleared flag read by the lookup is not used; the overload is called only to get aid.
        /// An unknown activity throws InvalidActivityIDException.
        /// </summary>
        public override void InsertException(DateTime exceptionDate, String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Inserting activity exception:" + activityGUID + " - date:" + exceptionDate);
            bool isCleared = false;
            long activityID = -1;
            // aid links the exception date to its activity row; no contact or user key is stored
            // with it.
            String commandText = "insert into Exceptions ( aid, exceptionDate ) values (@aid, @exceptionDate)";

            activityID = IsActivityGUIDExist(activityGUID, contactGUID, userGUID, dbName, ref isCleared, pelteriaUserName);
            if (activityID == -1)
            {
                throw new InvalidActivityIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@aid", FbDbType.BigInt);
            myCommand.Parameters["@aid"].Value = activityID;
            // Bound as a timestamp, so the time of day in exceptionDate is stored along with the
            // date.
            myCommand.Parameters.Add("@exceptionDate", FbDbType.TimeStamp);
            myCommand.Parameters["@exceptionDate"].Value = exceptionDate;
            myCommand.ExecuteNonQuery();
        }

        public override void InsertExceptions(ArrayList exceptionDates, String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            // Bulk form of InsertException: the activity is resolved once, and every date in the
            // list is inserted under its aid.
            log.Debug("Inserting " + exceptionDates.Count + " activity exceptions");
            bool isCleared = false;
            long activityID = -1;
            String commandText = "insert into Exceptions ( aid, exceptionDate ) values (@aid, @exceptionDate)";

            activityID = IsActivityGUIDExist(activityGUID, contactGUID, userGUID, dbName, ref isCleared, pelteriaUserName);
            if (activityID == -1)
            {
                throw new InvalidActivityIDException();
            }

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@aid", FbDbType.BigInt);
            myCommand.Parameters["@aid"].Value = activityID;
            myCommand.Parameters.Add("@exceptionDate", FbDbType.TimeStamp);
            // An empty list inserts nothing, although an unknown activity still throws first.
            for (int i = 0; i < exceptionDates.Count; i++)
            {
                myCommand.Parameters["@exceptionDate"].Value = exceptionDates[i];
                myCommand.ExecuteNonQuery();
            }

            log.Debug("/Inserting " + exceptionDates.Count + " activity exceptions");
        }

        /// <summary>
        /// Removes every logged item for one user in one database, children before parents:
        /// exceptions, activities, notes, opportunity products, opportunities, secondary contacts,
        /// then contacts. The Users row itself is not deleted here. Secondary contacts are deleted
        /// regardless of syncSecondaryContacts.
        /// </summary>
        public override void DeleteALLDataForUser(String userGUID, String dbName, bool deleteUserGUID, bool syncSecondaryContacts, string pelteriaUserName)
        {
            log.Debug("Deleting all data for User");

            //******** REMOVE Exceptions
            String deleteCmd = "DELETE FROM Exceptions WHERE Exceptions.aid in (SELECT AID FROM Activities inner join Contacts on Activities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

            // Each statement in this method binds the same three values again, because the shared
            // command's parameters are cleared before each one.
            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            // Runs first, because the exceptions are found through their activities, and those are
            // deleted next.
            myCommand.ExecuteNonQuery();
            // The primary key is dropped before the bulk delete and re-added after it. Either step
            // failing is only logged, so the delete still runs.
            try
            {
                RemovePrimaryKeyForActivitiesTable();
            }
            catch (Exception e1)
            {
                log.Warn("Delete all data - Activities - remove pk: " + e1.Message);
            }
            //******** REMOVE Activities
            deleteCmd = "DELETE FROM Activities WHERE Activities.aid in (SELECT AID FROM Activities inner join Contacts on Activities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            // The subquery joins Activities through Contacts and Users, so the user's contacts
            // must still exist when it runs.
            myCommand.ExecuteNonQuery();
            try
            {
                AddPrimaryKeyForActivitiesTable();
            }
            catch (Exception e2)
            {
                log.Warn("Delete all data - Activities - add pk: " + e2.Message);
            }
            //******** REMOVE NoteHistories
            try
            {
                // Same drop, delete and re-add sequence as for Activities, here applied to
                // NHistories.
                RemovePrimaryKeyForNHistoriesTable();
            }
            catch (Exception e1)
            {
                log.Warn("Delete all data - NH - remove pk: " + e1.Message);
            }
            // Matched on cid through Contacts, so this must run while the user's contacts still
            // exist.
            deleteCmd = "DELETE FROM NHistories WHERE CID in (SELECT CID FROM Contacts  inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            myCommand.ExecuteNonQuery();
            try
            {
                AddPrimaryKeyForNHistoriesTable();
            }
            catch (Exception e2)
            {
                log.Warn("Delete all data - NH - add pk: " + e2.Message);
            }
            
            try
            {
                // The products get the same key drop before their delete and key re-add after it.
                RemovePrimaryKeyForOpportunityProductsTable();
            }
            catch (Exception e1)
            {
                log.Warn("Delete all data - Opp products - remove pk: " + e1.Message);
            }
            // The subquery selects the user's opportunity IDs, so it must run while the opportunities
            // still exist.
            deleteCmd = "DELETE FROM OpportunityProducts WHERE OpportunityProducts.soid in (SELECT SOID FROM SalesOpportunities inner join Contacts on SalesOpportunities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            myCommand.ExecuteNonQuery();
            try
            {
                AddPrimaryKeyForOpportunityProductsTable();
            }
            catch (Exception e2)
            {
                log.Warn("Delete all data - Opp product - add pk: " + e2.Message);
            }
            //******** REMOVE Opportunity
            try
            {
                RemovePrimaryKeyForOpportunitiesTable();
            }
            catch (Exception e1)
            {
                log.Warn("Delete all data - Opp - remove pk: " + e1.Message);
            }
            // Runs after the product delete above, whose subquery needed these opportunities to
            // still exist.
            deleteCmd = "DELETE FROM SalesOpportunities WHERE CID in (SELECT CID FROM Contacts  inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            myCommand.ExecuteNonQuery();
            try
            {
                AddPrimaryKeyForOpportunitiesTable();
            }
            catch (Exception e2)
            {
                log.Warn("Delete all data - Opp - add pk: " + e2.Message);
            }


            // No primary key is dropped or re-added around this delete, unlike the other tables in
            // this method.
            deleteCmd = "DELETE FROM SecondaryContact WHERE CID in (SELECT CID FROM Contacts  inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";
            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            myCommand.ExecuteNonQuery();
            //******** REMOVE Contacts
            try
            {
                RemovePrimaryKeyForContactsTable();
            }
            catch (Exception e1)
            {
                log.Warn("Delete all data - Contacts - remove pk: " + e1.Message);
            }
            // Contacts go last; every earlier subquery finds its rows by joining through Contacts.
            deleteCmd = "DELETE FROM Contacts WHERE UID in (SELECT UID FROM Users  inner join Databases on Users.dbid = Databases.dbid where (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))";

            myCommand.Parameters.Clear();
            myCommand.CommandText = deleteCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            // The subquery selects uid values directly from Users joined to Databases, so this
            // delete does not depend on any child table.
            myCommand.ExecuteNonQuery();
            try
            {
                AddPrimaryKeyForContactsTable();
            }
            catch (Exception e2)
            {
                log.Warn("Delete all data - Contacts - add pk: " + e2.Message);
            }
            
            log.Debug("/Deleting all data for User");
        }

        /// <summary>
        /// Deletes one contact and everything beneath it, in dependency order. Exceptions and
        /// products are found through their parents, so they are removed before the activities and
        /// opportunities they hang off. Each helper returns quietly when any key along the chain is
        /// missing.
        /// </summary>
        public override void DeleteAllDataForContact(String contactGUID, String userGUID, String dbName, bool syncSecondaryContacts, string pelteriaUserName)
        {
            log.Debug("Deleting all data for contact");
            DeleteAllExceptions(contactGUID, userGUID, dbName, pelteriaUserName);
            DeleteAllActivityGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);
            // Note histories have no child rows, so they only need to be removed before the
            // contact row.
            DeleteAllNHistoryGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);
            DeleteAllOpportunityProductsGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);
            DeleteAllOpportunityGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);
            // Without the flag, the secondary-contact rows of this contact stay in place and
            // DeleteContactGUID still runs.
            if (syncSecondaryContacts)
            {
                DeleteAllSecondaryContactGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);
            }
            // Runs last, after every child table has been cleared for this contact's cid.
            DeleteContactGUID(contactGUID, userGUID, dbName, pelteriaUserName);
            log.Debug("/Deleting all data for contact");
        }

        public override void DeleteDatabase(String dbName)
        {
            log.Debug("Deleting database: " + dbName);
            // Throws for an unknown name. Users, contacts and other rows under the database are
            // not removed here.
            if (IsDBExist(dbName) == -1)
            {
                throw new InvalidDBNameException();
            }

            // Matches by name, the same key that IsDBExist checked above.
            String commandText = "delete from Databases where dbName = @dbName";
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Empties Databases in one statement with no existence check. Users and the tables below
        /// them are not touched here.
        /// </summary>
        public override void DeleteAllDatabases()
        {
            log.Debug("Deleting all databases");
            String commandText = "delete from Databases";
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Unknown database or user returns silently. Child rows are not removed here.
        /// </summary>
        public override void DeleteUserGUID(String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting userGuid:" + userGUID + " from database:" + dbName);
            // The database is resolved first, so the user delete can be restricted to its dbid.
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            String commandText = "delete from Users where (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Users.dbid = @dbID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbID", FbDbType.BigInt);
            myCommand.Parameters["@dbID"].Value = dbID;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every Users row of one database in one statement. Contacts and other dependent
        /// rows are not deleted here, and an unknown name returns quietly.
        /// </summary>
        public override void DeleteUserGUIDs(String dbName)
        {
            log.Debug("Deleting all userGuids from database:" + dbName);
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            String commandText = "delete from Users where (Users.dbid = @dbID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbID", FbDbType.BigInt);
            myCommand.Parameters["@dbID"].Value = dbID;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Walks the database, user and contact keys in turn, and any missing link returns without
        /// deleting. Dependent rows are left to the caller; DeleteAllDataForContact removes them
        /// before calling this.
        /// </summary>
        public override void DeleteContactGUID(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting contact " + contactGUID);
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }

            // The uid condition leaves another user's contact with the same GUID untouched.
            String commandText = "delete from Contacts where (Contacts.contactGUID = @contactGUID) AND (Contacts.uID = @uID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@uID", FbDbType.BigInt);
            myCommand.Parameters["@uID"].Value = userID;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Exceptions attached to the activity are not removed here. DeleteExceptions does that,
        /// and it needs the activity row to still exist to find the aid.
        /// </summary>
        public override void DeleteActivityGUID(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting activity " + activityGUID);
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }

            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }

            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            // Restricted to this contact's cid, so an activity with the same GUID under another
            // contact is left alone.
            String commandText = "delete from Activities where (Activities.activityGUID = @activityGUID) AND (Activities.cid = @cID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Same three-step key walk as DeleteActivityGUID, ending in the delete of one note history
        /// under the resolved contact.
        /// </summary>
        public override void DeleteNHistoryGUID(String nHistoryGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting noteHistory " + nHistoryGUID);
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            String commandText = "delete from NHistories where (NHistories.nhistoryGUID = @nHistoryGUID) AND (NHistories.cID = @cID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@nHistoryGUID", FbDbType.VarChar);
            myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUID;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// The products of the opportunity are not removed here. DeleteOpportunityProducts needs
        /// this row to resolve soid, so it has to run first.
        /// </summary>
        public override void DeleteOpportunityGUID(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting opportunity " + salesOppGUID);
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            String commandText = "delete from SalesOpportunities where (SalesOpportunities.salesOppGUID = @salesOppGUID) AND (SalesOpportunities.cID = @cID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            myCommand.Parameters["@salesOppGUID"].Value = salesOppGUID;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Walks four keys down to the opportunity's soid, and the delete is limited to that soid.
        /// </summary>
        public override void DeleteOpportunityProductGUID(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting opportunity product " + oppProductGUID);
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }
            // Scoped by cid, so an opportunity GUID reused under another contact is not matched.
            long soID = GetOpportunityKey(salesOppGUID, contactID);
            if (soID == -1)
            {
                return;
            }

            String commandText = "delete from OpportunityProducts where (OpportunityProducts.oppProductGUID = @oppProductGUID) AND (OpportunityProducts.soid = @soID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@oppProductGUID", FbDbType.VarChar);
            myCommand.Parameters["@oppProductGUID"].Value = oppProductGUID;
            myCommand.Parameters.Add("@soID", FbDbType.BigInt);
            myCommand.Parameters["@soID"].Value = soID;
            myCommand.ExecuteNonQuery();
        }


        // methods for Secondary contacts
        public override void DeleteSecondaryContactGUID(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            // Same key walk as the other single deletes, limited to one secondary-contact GUID
            // under the resolved contact.
            log.Debug("Deleting SecondaryContact " + secondaryContactGUID);
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            String commandText = "delete from SecondaryContact where (SecondaryContact.secondaryContactGUID = @secondaryContactGUID) AND (SecondaryContact.cID = @cID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@secondaryContactGUID", FbDbType.VarChar);
            myCommand.Parameters["@secondaryContactGUID"].Value = secondaryContactGUID;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            myCommand.ExecuteNonQuery();
        }


        /// <summary>
        /// Removes every exception date of one activity, reached through the database, user,
        /// contact and activity keys. Any missing key returns quietly.
        /// </summary>
        public override void DeleteExceptions(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting exceptions for activity");
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            // Uses the cid-scoped overload, so the activity must belong to the resolved contact.
            long activityID = GetActivityKey(activityGUID, contactID);
            if (activityID == -1)
            {
                return;
            }

            String commandText = "delete from Exceptions where (Exceptions.aid = @aID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@aID", FbDbType.BigInt);
            myCommand.Parameters["@aID"].Value = activityID;
            // The number of rows deleted is logged; zero is a normal outcome.
            int count = myCommand.ExecuteNonQuery();
            log.Debug("/Deleting " + count + " exceptions for activity");
        }

        // used for fast sync
        private void DeleteAllActivityGUIDs(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            // Removes every activity of one contact in one statement. DeleteAllDataForContact runs
            // DeleteAllExceptions before this, because that method reaches exceptions through
            // these activity rows.
            log.Debug("Deleting activities for contact");
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            String commandText = "delete from Activities where (Activities.cid = @cID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            myCommand.ExecuteNonQuery();
        }
        /// <summary>
        /// The activity keys are looked up by GUID within this contact, so each GUID maps to this
        /// contact's aid.
        /// </summary>
        private void DeleteAllExceptions(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting activities for contact");

            // Read before any key lookup. The list already covers only this contact under the
            // given user, handheld user name and database.
            String[] activityGUIDs = GetActivityGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);
            // Nested lookups: for an unknown database, GetDBKey gives -1, GetUserKey finds no user
            // with dbid -1 and gives -1, and GetContactKey with uid -1 gives -1. Every
            // GetActivityKey in the loop then returns -1, and nothing is deleted.
            long contactID = GetContactKey(contactGUID, GetUserKey(userGUID, GetDBKey(dbName), pelteriaUserName));
            long activityID;
            String commandText = "delete from Exceptions where (Exceptions.aid = @aID) ";
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            // An empty GUID list deletes nothing.
            for (int i = 0; i < activityGUIDs.Length; i++)
            {
                // The lookup replaces CommandText and parameters, so both are rebuilt on every
                // iteration.
                activityID = GetActivityKey(activityGUIDs[i], contactID);
                if (activityID == -1)
                {
                    continue;
                }
                myCommand.Parameters.Clear();
                myCommand.CommandText = commandText;
                myCommand.Parameters.Add("@aID", FbDbType.BigInt);
                myCommand.Parameters["@aID"].Value = activityID;
                myCommand.ExecuteNonQuery();
            }
            
        }
        /// <summary>
        /// Removes every note history of one contact in one statement, after the usual key walk.
        /// </summary>
        private void DeleteAllNHistoryGUIDs(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting noteHistories for contact");
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            String commandText = "delete from NHistories where (NHistories.cid = @cID) ";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every opportunity of one contact. DeleteAllDataForContact runs the product
        /// cleanup before this, so products can still be reached through soid.
        /// </summary>
        private void DeleteAllOpportunityGUIDs(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting opps for contact");
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            String commandText = "delete from SalesOpportunities where (SalesOpportunities.cid = @cID) ";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            myCommand.ExecuteNonQuery();
        }

        private void DeleteAllOpportunityProductsGUIDs(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting opportunity products for contact");

            // Opportunity keys are found by GUID within this contact, before any opportunities
            // are deleted.
            String[] oppGUIDs = GetOpportunityGUIDs(contactGUID, userGUID, dbName, pelteriaUserName);
            // Same nested resolution as in DeleteAllExceptions: a missing database or user carries
            // -1 down to the contact key, and each GetOpportunityKey then returns -1 and the entry
            // is skipped.
            long contactID = GetContactKey(contactGUID, GetUserKey(userGUID, GetDBKey(dbName), pelteriaUserName));
            long soID;
            String commandText = "delete from OpportunityProducts where (OpportunityProducts.soid = @soID) ";
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            for (int i = 0; i < oppGUIDs.Length; i++)
            {
                // As in the exception loop, the lookup rewrites the shared command, so the delete
                // text and @soID are rebound on each pass.
                soID = GetOpportunityKey(oppGUIDs[i], contactID);
                if (soID == -1)
                {
                    continue;
                }
                myCommand.Parameters.Clear();
                myCommand.CommandText = commandText;
                myCommand.Parameters.Add("@soID", FbDbType.BigInt);
                myCommand.Parameters["@soID"].Value = soID;
                myCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every secondary contact of one contact. DeleteAllDataForContact calls this only
        /// when syncSecondaryContacts is true.
        /// </summary>
        private void DeleteAllSecondaryContactGUIDs(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting SecondaryContacts for contact");
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }

            String commandText = "delete from SecondaryContact where (SecondaryContact.cid = @cID) ";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@cID", FbDbType.BigInt);
            myCommand.Parameters["@cID"].Value = contactID;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Clears all products of one opportunity, reached through the usual key walk down to soid.
        /// </summary>
        public override void DeleteOpportunityProducts(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            log.Debug("Deleting opportunity products for opportunity");
            long dbID = GetDBKey(dbName);
            if (dbID == -1)
            {
                return;
            }
            long userID = GetUserKey(userGUID, dbID, pelteriaUserName);
            if (userID == -1)
            {
                return;
            }
            long contactID = GetContactKey(contactGUID, userID);
            if (contactID == -1)
            {
                return;
            }
            long soID = GetOpportunityKey(salesOppGUID, contactID);
            if (soID == -1)
            {
                return;
            }

            String commandText = "delete from OpportunityProducts where (OpportunityProducts.soid = @soID)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@soID", FbDbType.BigInt);
            myCommand.Parameters["@soID"].Value = soID;
            int count = myCommand.ExecuteNonQuery();
            log.Debug("/Deleting " + count + " opportunity products for opportunity");
        }

        /// <summary>
        /// Returns the dbid, or -1 when no row matches; ExecuteScalar yields null for an empty
        /// result.
        /// </summary>
        public override long IsDBExist(String dbName)
        {
            long dbid = -1;
            log.Debug("looking for database:" + dbName);
            
            String commandText = "select dbid from Databases where dbName = @dbName";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            // ExecuteScalar reads the first column of the first row, so if a name appears twice
            // the first dbid returned wins.
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                dbid = -1;

            }
            else
            {
                // Convert.ToInt64 accepts the boxed value whatever integer type the provider
                // returns for dbid.
                dbid = Convert.ToInt64(result);
            }
            return dbid;
        }

        /// <summary>
        /// Matches on user GUID, handheld user name and database name together, so the same GUID
        /// under another handheld user or database is a different user. Returns -1 when not found.
        /// </summary>
        public override long IsUserGUIDExist(String userGUID, String dbName, String pelteriaUserName)
        {
            long userid = -1;
            String commandText = "select uid from Users inner join Databases on Users.dbid = Databases.dbid where (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname= @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            // Only the first matching uid is used, and the three conditions narrow the match to
            // one handheld user in one database.
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                userid = -1;

            }
            else
            {
                userid = Convert.ToInt64(result);
            }
            return userid;
        }

        /// <summary>
        /// Returns the first matching cid, or -1. Callers in the batched path treat -1 as "skip
        /// with a warning"; single-sync callers throw.
        /// </summary>
        public override long IsContactGUIDExist(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long contactid = -1;
            String commandText = "select cid from Contacts inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Contacts.contactGUID = @contactGUID) AND (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname= @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                contactid = -1;
            }
            else
            {
                contactid = Convert.ToInt64(result);
            }
            return contactid;

        }

        /// <summary>
        /// Uses the same five-condition join as the ref overload, but reads only aid through
        /// ExecuteScalar. Returns -1 when no row matches.
        /// </summary>
        public override long IsActivityGUIDExist(String activityGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            long activityid = -1;
            String commandText = "select aid from Activities inner join Contacts on Activities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Activities.activityGUID = @activityGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                activityid = -1;

            }
            else
            {
                activityid = Convert.ToInt64(result);
            }
            return activityid;
        }

        /// <summary>
        /// Also returns the stored cleared flag through isCleared. That flag is left untouched when
        /// no row is found and -1 is returned.
        /// </summary>
        public override long IsActivityGUIDExist(String activityGUID, String contactGUID, String userGUID, String dbName, ref bool isCleared, String pelteriaUserName)
        {
            long activityid = -1;
            FbDataReader dr;
            String commandText = "select aid, isCleared from Activities inner join Contacts on Activities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Activities.activityGUID = @activityGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            // The reader is closed before returning because the shared command cannot run another
            // statement while it is open.
            dr = myCommand.ExecuteReader(CommandBehavior.Default);
            // Only the first row is read, and any further matches are discarded when the reader
            // closes.
            if (dr.Read())
            {
                activityid = dr.GetInt64(0);
                // isCleared is stored as text, so it is read with GetString and converted by
                // getClearedAsBool.
                isCleared = getClearedAsBool(dr.GetString(1));
            }
            dr.Close();

            return activityid;
        }

        /// <summary>
        /// Scoped by contact GUID and handheld user name only, not by user GUID or database.
        /// </summary>
        public override long IsNHistoryGUIDExist(String nHistoryGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long nHistoryid = -1;
            String commandText = "select nhid from NHistories inner join Contacts on NHistories.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid where (NHistories.nhistoryGUID = @nHistoryGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.hhcusername = @pelteriaUserName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@nHistoryGUID", FbDbType.VarChar);
            myCommand.Parameters["@nHistoryGUID"].Value = nHistoryGUID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            // Returns the first nhid found, or -1 when there is none.
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                nHistoryid = -1;

            }
            else
            {
                nHistoryid = Convert.ToInt64(result);
            }
            return nHistoryid;
        }


        /// <summary>
        /// Scoped by opportunity GUID, contact GUID and handheld user name only. Any matching
        /// contact under that handheld user qualifies.
        /// </summary>
        public override long IsOpportunityGUIDExist(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long soid = -1;
            String commandText = "select soid from SalesOpportunities inner join Contacts on SalesOpportunities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid where (SalesOpportunities.salesOppGUID = @salesOppGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.hhcusername = @pelteriaUserName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            myCommand.Parameters["@salesOppGUID"].Value = salesOppGUID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            // The two product-insert methods take their soid from here, so these three conditions
            // decide which opportunity a product is attached to.
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                soid = -1;

            }
            else
            {
                soid = Convert.ToInt64(result);
            }
            return soid;
        }

        /// <summary>
        /// Returns the opid of a product under the named opportunity, contact and handheld user, or
        /// -1. The user GUID and database name are not among the conditions.
        /// </summary>
        public override long IsOpportunityProductGUIDExist(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long soid = -1;
            String commandText = "select opid from OpportunityProducts inner join SalesOpportunities on OpportunityProducts.soid = SalesOpportunities.soid inner join Contacts on SalesOpportunities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid where (OpportunityProducts.oppProductGUID = @oppProductGUID) AND (SalesOpportunities.salesOppGUID = @salesOppGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.hhcusername = @pelteriaUserName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@oppProductGUID", FbDbType.VarChar);
            myCommand.Parameters["@oppProductGUID"].Value = oppProductGUID;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            myCommand.Parameters["@salesOppGUID"].Value = salesOppGUID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                soid = -1;

            }
            else
            {
                soid = Convert.ToInt64(result);
            }
            return soid;
        }

        // isSecondaryContactExist
        public override long IsSecondaryContactGUIDExist(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long soid = -1;
            String commandText = "select scid from SecondaryContact inner join Contacts on SecondaryContact.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid where (SecondaryContact.secondaryContactGUID = @secondaryContactGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.hhcusername = @pelteriaUserName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@secondaryContactGUID", FbDbType.VarChar);
            myCommand.Parameters["@secondaryContactGUID"].Value = secondaryContactGUID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                soid = -1;

            }
            else
            {
                soid = Convert.ToInt64(result);
            }
            return soid;
        }

        /// <summary>
        /// Lists every contact GUID logged for one user in one database under one handheld user
        /// name. The query has no ORDER BY, so the order is whatever the engine returns.
        /// </summary>
        public override String[] GetContactGUIDs(String userGUID, String dbName, string pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            String commandText = "select contactGUID from Contacts inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                i++;
            }
            dr.Close();

            String[] arr = new String[result.Count];
            // ToArray with typeof(String) returns a String[], zero-length when there are no rows,
            // which replaces the array allocated on the line before.
            arr = (String[])result.ToArray(typeof(String));

            return arr;
        }

        /// <summary>
        /// Activity GUIDs of one contact, scoped by user GUID, handheld user name and database.
        /// DeleteAllExceptions and GetUserSyncLogInfo both read this list.
        /// </summary>
        public override String[] GetActivityGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            String[] arr = null;

            String commandText = "select activityGUID from Activities inner join Contacts on Activities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Contacts.contactGUID = @contactGUID) AND (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                i++;
            }
            dr.Close();

            arr = new String[result.Count];
            arr = (String[])result.ToArray(typeof(String));

            return arr;
        }

        /// <summary>
        /// The returned GUIDs and the isCleared array have the same length and are aligned by
        /// index.
        /// </summary>
        public override String[] GetActivityGUIDs(String contactGUID, String userGUID, String dbName, ref bool[] isCleared, string pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            ArrayList result2 = new ArrayList();
            String[] arr = null;

            String commandText = "select activityGUID, isCleared from Activities inner join Contacts on Activities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Contacts.contactGUID = @contactGUID) AND (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                // Each flag is added in the same iteration as its GUID, which keeps the two lists
                // in step.
                Boolean condX = getClearedAsBool(dr.GetString(1));
                result2.Add(condX);
                i++;
            }
            dr.Close();

            arr = new String[result.Count];
            isCleared = new bool[result.Count];
            arr = (String[])result.ToArray(typeof(String));
            // ToArray(typeof(bool)) unboxes the stored Booleans into a bool[], which replaces the
            // caller's array through the ref parameter.
            isCleared = (bool[])result2.ToArray(typeof(bool));

            return arr;
        }


        /// <summary>
        /// Returns the exception dates of one activity as boxed DateTime values. An unknown
        /// activity yields an empty list rather than an exception.
        /// </summary>
        public override ArrayList GetExceptions(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            String commandText = "select exceptionDate from Exceptions inner join Activities on Exceptions.aid = Activities.aid inner join Contacts on Activities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Activities.activityGUID = @activityGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetDateTime(0));
                i++;
            }
            dr.Close();

            return result;
        }

        /// <summary>
        /// Note-history GUIDs of one contact, scoped the same way as GetActivityGUIDs.
        /// GetUserSyncLogInfo reads this list for each contact.
        /// </summary>
        public override String[] GetNHistoryGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            String commandText = "select nhistoryGUID from NHistories inner join Contacts on NHistories.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Contacts.contactGUID = @contactGUID) AND (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                i++;
            }
            dr.Close();

            String[] arr = new String[result.Count];
            arr = (String[])result.ToArray(typeof(String));

            return arr;
        }

        /// <summary>
        /// Opportunity GUIDs of one contact. DeleteAllOpportunityProductsGUIDs reads this list
        /// before any opportunity is removed.
        /// </summary>
        public override String[] GetOpportunityGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            String commandText = "select salesOppGUID from SalesOpportunities inner join Contacts on SalesOpportunities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Contacts.contactGUID = @contactGUID) AND (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                i++;
            }
            dr.Close();

            String[] arr = new String[result.Count];
            arr = (String[])result.ToArray(typeof(String));

            return arr;
        }

        /// <summary>
        /// Product GUIDs under one opportunity. The conditions name the opportunity GUID, user
        /// GUID, handheld user name and database.
        /// </summary>
        public override String[] GetOpportunityProductsGUIDs(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            String commandText = "select oppProductGUID from OpportunityProducts inner join SalesOpportunities on OpportunityProducts.soid = SalesOpportunities.soid inner join Contacts on SalesOpportunities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (SalesOpportunities.salesOppGUID = @salesOppGUID) AND (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            myCommand.Parameters["@salesOppGUID"].Value = salesOppGUID;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                i++;
            }
            dr.Close();

            String[] arr = new String[result.Count];
            arr = (String[])result.ToArray(typeof(String));

            return arr;
        }

        // get Secondary Contact guids
        public override String[] GetSecondaryContactGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            String commandText = "select secondaryContactGUID from SecondaryContact inner join Contacts on SecondaryContact.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Contacts.contactGUID = @contactGUID) AND (Users.userGUId = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                i++;
            }
            dr.Close();

            String[] arr = new String[result.Count];
            arr = (String[])result.ToArray(typeof(String));

            return arr;
        }

        /// <summary>
        /// Only contacts, activities and note histories are reported. Opportunities and secondary
        /// contacts are not included. Each contact costs two further queries.
        /// </summary>
        public override SyncLogInfo GetUserSyncLogInfo(String userGUID, String dbName, string pelteriaUserName)
        {
            log.Debug("SyncLogInfo for user: " + userGUID);
            SyncLogInfo res = new SyncLogInfo();
            String[] contactGUIDs = this.GetContactGUIDs(userGUID, dbName, pelteriaUserName);
            // Sized from the contact list, so slot i holds the activities and note histories of
            // contactGUIDs[i].
            res.contactIDHolder = new ContactIDHolder[contactGUIDs.Length];
            for (int i = 0; i < contactGUIDs.Length; i++)
            {
                ContactIDHolder h = new ContactIDHolder();
                h.contactGUID = contactGUIDs[i];
                // Each per-contact query runs on the shared command after GetContactGUIDs has
                // closed its reader. Example: 10 contacts mean 21 queries in all.
                String[] activityGUIDs = this.GetActivityGUIDs(contactGUIDs[i], userGUID, dbName, pelteriaUserName);
                h.activityGUIDs = new String[activityGUIDs.Length];
                h.activityGUIDs = activityGUIDs;
                String[] nhistoryGUIDs = this.GetNHistoryGUIDs(contactGUIDs[i], userGUID, dbName, pelteriaUserName);
                h.nhistoryGUIDs = new String[nhistoryGUIDs.Length];
                h.nhistoryGUIDs = nhistoryGUIDs;
                res.contactIDHolder[i] = h;
            }
            log.Debug("/SyncLogInfo - contacts:" + res.contactIDHolder.Length);

            return res;
        }

        /// <summary>
        /// Returns one SyncLogInfo per GUID, in input order, with every user read from the same
        /// database and handheld user name.
        /// </summary>
        public override SyncLogInfo[] GetUsersSyncLogInfo(String[] userGUIDs, String dbName, String pelteriaUserName)
        {
            SyncLogInfo[] res = new SyncLogInfo[userGUIDs.Length];
            for (int i = 0; i < userGUIDs.Length; i++)
            {
                res[i] = this.GetUserSyncLogInfo(userGUIDs[i], dbName, pelteriaUserName);
            }
            return res;
        }


        // Internal methods
        private long GetDBKey(String dbName)
        {
            long dbid = -1;
            // Same query as IsDBExist. The private helpers and the delete paths call this one, and
            // -1 again means no row.
            String commandText = "select dbid from Databases where dbName = @dbName";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbName", FbDbType.VarChar);
            myCommand.Parameters["@dbName"].Value = dbName;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                dbid = -1;
            }
            else
            {
                dbid = Convert.ToInt64(result);
            }
            return dbid;
        }

        /// <summary>
        /// Ignores the database, so with the same user in several databases the first row found
        /// wins.
        /// </summary>
        private long GetUserKey(String userGUID, String pelteriaUserName)
        {
            long uid = -1;
            String commandText = "select uid from Users where userGUID = @userGUID AND hhcusername = @pelteriaUserName";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                uid = -1;
            }
            else
            {
                uid = Convert.ToInt64(result);
            }
            return uid;
        }

        private long GetUserKey(String userGUID, long dbID, String pelteriaUserName)
        {
            long uid = -1;
            // With a dbID of -1, as passed by DeleteAllExceptions for an unknown database, no row
            // matches and -1 comes back.
            String commandText = "select uid from Users where userGUID = @userGUID AND hhcusername = @pelteriaUserName AND dbID = @dbID";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbID", FbDbType.BigInt);
            myCommand.Parameters["@dbID"].Value = dbID;
            myCommand.Parameters.Add("@pelteriaUserName", FbDbType.VarChar);
            myCommand.Parameters["@pelteriaUserName"].Value = pelteriaUserName;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                uid = -1;
            }
            else
            {
                uid = Convert.ToInt64(result);
            }
            return uid;
        }

        /// <summary>
        /// Matches by contact GUID only, across all users.
        /// </summary>
        private long GetContactKey(String contactGUID)
        {
            long cid = -1;
            String commandText = "select cid from Contacts where contactGUID = @contactGUID";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                cid = -1;
            }
            else
            {
                cid = Convert.ToInt64(result);
            }
            return cid;
        }

        private long GetContactKey(String contactGUID, long uid)
        {
            long cid = -1;
            // Scoped to one uid, so the same contact GUID logged for other users is not matched.
            String commandText = "select cid from Contacts where contactGUID = @contactGUID AND uid = @uid";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@contactGUID", FbDbType.VarChar);
            myCommand.Parameters["@contactGUID"].Value = contactGUID;
            myCommand.Parameters.Add("@uid", FbDbType.BigInt);
            myCommand.Parameters["@uid"].Value = uid;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                cid = -1;
            }
            else
            {
                cid = Convert.ToInt64(result);
            }
            return cid;
        }

        private long GetActivityKey(String activityGUID)
        {
            long aid = -1;
            // Matches by activity GUID alone, across every contact, and ExecuteScalar returns the
            // first aid found.
            String commandText = "select aid from Activities where activityGUID = @activityGUID";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                aid = -1;
            }
            else
            {
                aid = Convert.ToInt64(result);
            }
            return aid;
        }

        private long GetActivityKey(String activityGUID, long cid)
        {
            long aid = -1;
            // Scoped to one cid. A cid of -1 matches nothing and yields -1.
            String commandText = "select aid from Activities where activityGUID = @activityGUID AND cid = @cid";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@activityGUID", FbDbType.VarChar);
            myCommand.Parameters["@activityGUID"].Value = activityGUID;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = cid;

            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                aid = -1;
            }
            else
            {
                aid = Convert.ToInt64(result);
            }
            return aid;
        }
        // Get Opp Key
        private long GetOpportunityKey(String salesOppGUID)
        {
            long soid = -1;
            // Matches by opportunity GUID alone, across all contacts, returning the first soid
            // found.
            String commandText = "select soid from SalesOpportunities where salesOppGUID = @salesOppGUID";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            myCommand.Parameters["@salesOppGUID"].Value = salesOppGUID;
            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                soid = -1;
            }
            else
            {
                soid = Convert.ToInt64(result);
            }
            return soid;
        }
        // Get Opp Key
        private long GetOpportunityKey(String salesOppGUID, long cid)
        {
            long soid = -1;
            // Scoped to one contact's cid, which the delete paths pass after resolving that
            // contact.
            String commandText = "select soid from SalesOpportunities where salesOppGUID = @salesOppGUID AND cid = @cid";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@salesOppGUID", FbDbType.VarChar);
            myCommand.Parameters["@salesOppGUID"].Value = salesOppGUID;
            myCommand.Parameters.Add("@cid", FbDbType.BigInt);
            myCommand.Parameters["@cid"].Value = cid;

            object result = myCommand.ExecuteScalar();
            if (result == null)
            {
                soid = -1;
            }
            else
            {
                soid = Convert.ToInt64(result);
            }
            return soid;
        }

        /// <summary>
        /// ServerType=1 selects the embedded Firebird engine. The file is resolved relative to the
        /// install directory. Timeout and pool size come from configuration and are logged.
        /// </summary>
        protected override String createConnectionString(String databaseName)
        {
            String connectionString, fbTimeout, paramDb, paramPool;
            int conTimeout = ConfigDataValues.MaxFbConnectionTimeout;
            fbTimeout = conTimeout.ToString();
            log.Debug("Connection timeout is: " + fbTimeout);
            int poolSize = ConfigDataValues.MaxFbPoolConnectionsNo;
            paramPool = poolSize.ToString();
            log.Debug("MaxPoolSize is: " + paramPool);
            // "Database=" ends the fixed part of the string, so the path appended below becomes
            // its value.
            connectionString = "ServerType=1;User=SYSDBA;Password=masterkey;Dialect=3;Connection timeout=" +
                                fbTimeout +
                                ";MaxPoolSize=" +
                                paramPool +
                                ";Database=";
            // The Database value is the install directory string followed directly by the file
            // name given to this method.
            paramDb = Norreren.PELTERIA.Shared.GlobalUtils.getInstallDir() + databaseName;
            connectionString += paramDb;
            // Options from the setting fbConnectionOptions, e.g. the client library of the embedded engine.
            connectionString += ConfigDataValues.FbConnectionOptions;
            // The options follow the path with no separator added here, so a non-empty options
            // value must begin with a semicolon to be parsed as separate keys.
            return connectionString;
        }

        /// <summary>
        /// Built anew on every read from the current configuration. Connect reads it up to three
        /// times: for the file check, for creation and for opening.
        /// </summary>
        public override String ConnectionString
        {
            get
            {
                return createConnectionString("PELTERIASyncLog.fdb");
            }
        }

        /// <summary>
        /// Same settings as ConnectionString, with the file name "master" under the install
        /// directory.
        /// </summary>
        public override String MasterConnectionString
        {
            get
            {
                return createConnectionString("master");
            }
        }

        /// <summary>
        /// Only the managed path closes the connection. The finalizer passes false and releases
        /// nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (connection != null)
                {
                    // Checked so that a connection already closed by Disconnect is not closed
                    // again, and pools are cleared only when this call closes it.
                    if (connection.State != ConnectionState.Closed)
                    {
                        connection.Close();
                        FbConnection.ClearAllPools();
                    }
                }
                // Set to null after disposal, so a second Dispose(true) skips it.
                if (myCommand != null)
                {
                    myCommand.Dispose();
                    myCommand = null;
                }
            }
        }

        ~FbSyncLogger()
        {
            Dispose(false);
        }

        /// <summary>
        /// The database and user must exist or an exception is thrown. Order matters:
        /// setTotalSyncStatus adds the stored counters onto status, setUserSyncStatus then writes
        /// those sums back, and the sync counter is bumped last.
        /// </summary>
        public override void SetSyncStatus(UserSyncStatusInfo status, bool syncSecondaryContacts, String pelteriaUserName)
        {
            log.Debug("SetSyncStatus");
            if (IsDBExist(status.DatabaseName) == -1)
            {
                throw new InvalidDBNameException();
            }

            if (IsUserGUIDExist(status.UserGUID, status.DatabaseName, pelteriaUserName) == -1)
            {
                throw new InvalidUserIDException();
            }
            // status is modified in place. After the call, the caller's object holds the
            // cumulative totals that were stored.
            setTotalSyncStatus(status);
            setUserSyncStatus(status, syncSecondaryContacts);
            // Bumps NSync, so each SetSyncStatus counts as one sync for this user in this
            // database.
            incrementUserNSyncs(status.UserGUID, status.DatabaseName);
            log.Debug("/SetSyncStatus");
        }

        //Total Sync CODE
        private void setTotalSyncStatus(UserSyncStatusInfo status)
        {
            // Reads the stored totals for this user. Example: stored ContactSent 40 plus
            // ContactSent 5 in status gives 45, which setUserSyncStatus writes.
            String selectCmd = "";
                selectCmd = "select ContactReceived,ContactSent,";
                selectCmd = selectCmd + "ActivityReceived,ActivitySent,";
                selectCmd = selectCmd + "NHReceived,NHSent,";
                selectCmd = selectCmd + "OpportunityReceived,OpportunitySent from Users where (userGUID = @userGUID) AND (dbid = @dbid)";
            // The user row is matched on GUID and dbid only; the handheld user name is not part of
            // this select.
            long dbID = GetDBKey(status.DatabaseName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = selectCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = status.UserGUID;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);

            int nContactReceived = 0, nContactSent = 0,
                nActivityReceived = 0, nActivitySent = 0,
                nNHReceived = 0, nNHSent = 0,
                nOppReceived = 0, nOppSent = 0;


            // The Read result is not checked. SetSyncStatus has already confirmed the user exists.
            // The secondary-contact counters are not accumulated here, so they are written exactly
            // as passed in.
            dr.Read();
            // The eight columns are read by position, in the order the select lists them, with
            // received before sent.
            nContactReceived = dr.GetInt32(0); nContactSent = dr.GetInt32(1);
            nActivityReceived = dr.GetInt32(2); nActivitySent = dr.GetInt32(3);
            nNHReceived = dr.GetInt32(4); nNHSent = dr.GetInt32(5);
            nOppReceived = dr.GetInt32(6); nOppSent = dr.GetInt32(7);
            dr.Close();

            status.ContactSent = status.ContactSent + nContactSent;
            status.ContactReceived = status.ContactReceived + nContactReceived;

            status.ActivitySent = status.ActivitySent + nActivitySent;
            status.ActivityReceived = status.ActivityReceived + nActivityReceived;

            status.NHSent = status.NHSent + nNHSent;
            status.NHReceived = status.NHReceived + nNHReceived;
            status.OpportunitySent = status.OpportunitySent + nOppSent;
            status.OpportunityReceived = status.OpportunityReceived + nOppReceived;
        }

        /// <summary>
        /// Builds one report block per registered database, then puts the grand total of syncs
        /// across all databases in front.
        /// </summary>
        public override String GetSyncStatus(bool syncSecondaryContacts)
        {
            log.Debug("GetSyncStatus");
            String statusString = "";
            long totalNoSyncs = 0;
            UserSyncStatusInfo dbSyncStatus;
            int nUsersSyncing = 0, nUsers = 0;
            long nSync = 0;

            // With no databases registered, only the localised "no database" message is returned.
            if (!IsAnyDatabaseExist())
            {
                statusString = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.NoDatabaseExist");
                return statusString;
            }
            String[] dbNames = GetDBNames();
            for (int i = 0; i < dbNames.Length; i++)
            {
                // Each helper below resolves the database name to a dbid itself, and they use the
                // shared command one after another.
                nUsersSyncing = getDBNUsersSyncing(dbNames[i]);
                nSync = getDBNSyncs(dbNames[i]);
                totalNoSyncs += nSync;
                // The summed counters of every user in this database, including the
                // secondary-contact ones only when the flag is set.
                dbSyncStatus = getDBUsersSyncStatus(dbNames[i], syncSecondaryContacts);
                // Counts users whose NSync is 0. The value is passed to makeStatusString as
                // nUserNotSynced.
                nUsers = getNUsersNotSynced(dbNames[i]);
                statusString = statusString + makeStatusString(dbNames[i],
                                                        nSync,
                                                        nUsersSyncing,
                                                        nUsers,
                                                        dbSyncStatus,
                                                        syncSecondaryContacts);
            }
            // The grand total is prepended after the loop because it is only known once every
            // database is summed.
            statusString = String.Format("\r\n" + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.totalNoSyncs"), totalNoSyncs) + "\r\n" + statusString;
            log.Debug("/GetSyncStatus");
            return statusString;
        }

        public override void ResetSyncStatus(bool syncSecondaryContacts)
        {
            log.Debug("ResetSyncStatus");
            UserSyncStatusInfo status = new UserSyncStatusInfo();
            // Every registered database is reset in turn, each through ResetDBSyncStatus.
            String[] dbNames = GetDBNames();
            for (int i = 0; i < dbNames.Length; i++)
            {
                ResetDBSyncStatus(dbNames[i], syncSecondaryContacts);
            }
            log.Debug("/ResetSyncStatus");
        }

        /// <summary>
        /// Resets a database's counters by writing a freshly constructed status (zero counts) for
        /// every user, then setting NSync to 0. The same status object is reused and only its GUID
        /// and database name change.
        /// </summary>
        public override void ResetDBSyncStatus(String dbName, bool syncSecondaryContacts)
        {
            log.Debug("ResetDBSyncStatus");
            // An unknown database name throws before any user is touched.
            if (IsDBExist(dbName) == -1)
            {
                throw new InvalidUserIDException();
            }

            UserSyncStatusInfo status = new UserSyncStatusInfo();
            // Users are listed by dbid, and an empty list resets nothing.
            String[] userGUIDs = getDBUserGUIDs(dbName);
            for (int i = 0; i < userGUIDs.Length; i++)
            {
                status.UserGUID = userGUIDs[i];
                status.DatabaseName = dbName;
                // Writes zero counters. The secondary-contact columns are zeroed only when
                // syncSecondaryContacts is true.
                setUserSyncStatus(status, syncSecondaryContacts);
                // NSync is zeroed separately, because setUserSyncStatus does not write it.
                resetUserNSync(status.UserGUID, status.DatabaseName);
            }
            log.Debug("/ResetDBSyncStatus");
        }

        private Boolean IsAnyDatabaseExist()
        {
            log.Debug("IsDatabasesExist");

            // count(dbname) counts only non-null names and always returns one row, so the scalar
            // is 0 for an empty table.
            String commandText = "select count(dbname) from Databases";

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            int result = Convert.ToInt32(myCommand.ExecuteScalar());
            if (result > 0)
            {
                return true;
            }
            return false;
        }

        public override String[] GetDBNames()
        {
            log.Debug("\tGetDBNames");
            // There is no ORDER BY, so names come back in whatever order the engine returns rows,
            // and GetSyncStatus reports databases in that order.
            String commandText = "select dbname from Databases";


            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            ArrayList result = new ArrayList();
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                i++;
            }
            dr.Close();

            String[] arr = new String[result.Count];
            arr = (String[])result.ToArray(typeof(String));
            log.Debug("\t/GetDBNames");
            return arr;
        }


        private String[] getDBUserGUIDs(String dbName)
        {
            log.Debug("GetDBUserGUIDs");
            long dbID;
            // The database is resolved to a dbid first. An unknown name gives -1 and therefore an
            // empty array.
            String commandText = "select userGUID from Users where dbid = @dbid";

            dbID = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            ArrayList result = new ArrayList();
            int i = 0;
            while (dr.Read())
            {
                result.Add(dr.GetString(0));
                i++;
            }
            dr.Close();

            String[] arr = new String[result.Count];
            arr = (String[])result.ToArray(typeof(String));
            log.Debug("/GetDBUserGUIDs");
            return arr;
        }

        /// <summary>
        /// Overwrites, not adds, the counters for the user. The secondary-contact columns are
        /// included only when syncSecondaryContacts is set, and the parameter list below must match
        /// the text chosen here.
        /// </summary>
        private void setUserSyncStatus(UserSyncStatusInfo status, bool syncSecondaryContacts)
        {
            log.Info("SetUserSyncStatus");
            String updateCmd = "update Users set ";
            // The two texts differ only in the last two assignments. The tab before "where" is the
            // whitespace that separates the clauses.
            if (syncSecondaryContacts)
            {

                updateCmd = updateCmd + "ContactReceived = @nContactReceived,";
                updateCmd = updateCmd + "ContactSent = @nContactSent,";
                updateCmd = updateCmd + "ActivityReceived = @nActivityReceived,";
                updateCmd = updateCmd + "ActivitySent = @nActivitySent,";
                updateCmd = updateCmd + "NHReceived = @nNHReceived,";
                updateCmd = updateCmd + "NHSent = @nNHSent,";
                updateCmd = updateCmd + "OpportunityReceived = @nOpportunityReceived,";
                updateCmd = updateCmd + "OpportunitySent = @nOpportunitySent,";
                updateCmd = updateCmd + "SecondaryContactReceived = @nSecondaryContactsReceived,";
                updateCmd = updateCmd + "SecondaryContactSent = @nSecondaryContactsSent";
                updateCmd = updateCmd + "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";
            }
            else
            {
                updateCmd = updateCmd + "ContactReceived = @nContactReceived,";
                updateCmd = updateCmd + "ContactSent = @nContactSent,";
                updateCmd = updateCmd + "ActivityReceived = @nActivityReceived,";
                updateCmd = updateCmd + "ActivitySent = @nActivitySent,";
                updateCmd = updateCmd + "NHReceived = @nNHReceived,";
                updateCmd = updateCmd + "NHSent = @nNHSent,";
                updateCmd = updateCmd + "OpportunityReceived = @nOpportunityReceived,";
                updateCmd = updateCmd + "OpportunitySent = @nOpportunitySent";
                updateCmd = updateCmd + "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";
            }
            // Looked up before the clear below, because GetDBKey rebinds the shared command.
            long dbID = GetDBKey(status.DatabaseName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = updateCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = status.UserGUID;

            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;

            myCommand.Parameters.Add("@nContactReceived", FbDbType.Integer);
            myCommand.Parameters["@nContactReceived"].Value = status.ContactReceived;
            myCommand.Parameters.Add("@nContactSent", FbDbType.Integer);
            myCommand.Parameters["@nContactSent"].Value = status.ContactSent;
            myCommand.Parameters.Add("@nActivityReceived", FbDbType.Integer);
            myCommand.Parameters["@nActivityReceived"].Value = status.ActivityReceived;
            myCommand.Parameters.Add("@nActivitySent", FbDbType.Integer);
            myCommand.Parameters["@nActivitySent"].Value = status.ActivitySent;
            myCommand.Parameters.Add("@nNHReceived", FbDbType.Integer);
            myCommand.Parameters["@nNHReceived"].Value = status.NHReceived;
            myCommand.Parameters.Add("@nNHSent", FbDbType.Integer);
            myCommand.Parameters["@nNHSent"].Value = status.NHSent;
            myCommand.Parameters.Add("@nOpportunityReceived", FbDbType.Integer);
            myCommand.Parameters["@nOpportunityReceived"].Value = status.OpportunityReceived;
            myCommand.Parameters.Add("@nOpportunitySent", FbDbType.Integer);
            myCommand.Parameters["@nOpportunitySent"].Value = status.OpportunitySent;
            // These parameters are added only together with the matching text; the other branch's
            // statement has no such placeholders.
            if (syncSecondaryContacts)
            {
                myCommand.Parameters.Add("@nSecondaryContactsReceived", FbDbType.Integer);
                myCommand.Parameters["@nSecondaryContactsReceived"].Value = status.SecondaryContactsReceived;
                myCommand.Parameters.Add("@nSecondaryContactsSent", FbDbType.Integer);
                myCommand.Parameters["@nSecondaryContactsSent"].Value = status.SecondaryContactsSent;
            }
            // Matches on user GUID and dbid only, so every Users row with that pair is updated.
            myCommand.ExecuteNonQuery();

            log.Info("/SetUserSyncStatus");
        }

        /// <summary>
        /// Read-then-write: the current NSync is fetched and the value plus one is stored.
        /// </summary>
        private void incrementUserNSyncs(String userGUID, String dbName)
        {
            long dbID;
            String updateCmd = "update Users set ";
            updateCmd = updateCmd + "NSync = @nSync";
            updateCmd = updateCmd + "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";

            dbID = GetDBKey(dbName);
            // Read before the parameters are bound, because getUserNSyncs runs its own select on
            // the shared command. Example: a stored 4 leads to writing 5.
            int userNSyncs = getUserNSyncs(userGUID, dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = updateCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;

            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            myCommand.Parameters.Add("@nSync", FbDbType.Integer);
            myCommand.Parameters["@nSync"].Value = userNSyncs + 1;
            myCommand.ExecuteNonQuery();
        }

        private void resetUserNSync(String userGUID, String dbName)
        {
            log.Debug("ResetUserNoSync");
            long dbID;
            String updateCmd = "update Users set ";
            // Zero is written as a literal, so only the user GUID and dbid are bound.
            updateCmd = updateCmd + "NSync = 0";
            updateCmd = updateCmd + "\twhere (userGUID = @userGUID) AND (dbid = @dbid)";

            dbID = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = updateCmd;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            myCommand.ExecuteNonQuery();
            log.Debug("/ResetUserNoSync");
        }

        private int getUserNSyncs(String userGUID, String dbName)
        {
            log.Debug("GetUserNoSyncs");
            long dbID;
            String commandText = "select NSync from Users where (userGUID = @userGUID) AND (dbid = @dbid)";

            dbID = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@userGUID", FbDbType.VarChar);
            myCommand.Parameters["@userGUID"].Value = userGUID;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            // The scalar is unboxed straight to int, which expects an integer NSync value in the
            // user's row.
            int result = (int)myCommand.ExecuteScalar();
            log.Debug("/GetUserNoSyncs");
            return result;
        }

        /// <summary>
        /// sum() over no rows returns NULL, which arrives as DBNull and is reported as 0.
        /// </summary>
        private long getDBNSyncs(String dbName)
        {
            log.Debug("\tGetDBNoSyncs");
            long dbID;
            String commandText = "select sum(NSync) from Users where dbid = @dbid";

            dbID = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            object result = (object)myCommand.ExecuteScalar();
            log.Debug("\t/GetDBNoSyncs");
            // Example: users with NSync 2, 0 and 5 give 7. A database with no users gives DBNull,
            // which is returned as 0.
            if (result != DBNull.Value)
            {
                return Convert.ToInt64(result);
            }
            else
            {
                return 0;
            }
        }

        private int getDBNUsersSyncing(String dbName)
        {
            log.Debug("\tGetDBNoUsersSyncing");

            long dbID;
            // Counts users with at least one recorded sync. count always returns a row, so the
            // scalar is never null.
            String commandText = "select count(userGUID) from Users where dbid = @dbid and NSync>0";

            dbID = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            int result = Convert.ToInt32(myCommand.ExecuteScalar());
            log.Debug("\t/GetDBNoUsersSyncing");
            return result;
        }
        /// <summary>
        /// Sums the counters of every user in the database into one status object. The
        /// secondary-contact columns are read only when they were selected.
        /// </summary>
        private UserSyncStatusInfo getDBUsersSyncStatus(String dbName, bool syncSecondaryContacts)
        {
            log.Debug("\tUserSyncStatusInfo");
            long dbID;
            String commandText;
            if (syncSecondaryContacts)
            {
                commandText = "select ContactReceived,ContactSent,";
                commandText = commandText + "ActivityReceived,ActivitySent,";
                commandText = commandText + "NHReceived,NHSent,";
                commandText = commandText + "OpportunityReceived,OpportunitySent,";
                commandText = commandText + "SecondaryContactReceived,SecondaryContactSent from Users where dbid = @dbid";
            }
            else
            {
                commandText = "select ContactReceived,ContactSent,";
                commandText = commandText + "ActivityReceived,ActivitySent,";
                commandText = commandText + "NHReceived,NHSent,";
                commandText = commandText + "OpportunityReceived,OpportunitySent from Users where dbid = @dbid";
            }
            // The dbid is looked up after the text is chosen but before binding, so the lookup's
            // parameters are cleared by the line after.
            dbID = GetDBKey(dbName);
            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;

            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            UserSyncStatusInfo result = new UserSyncStatusInfo();
            int i = 0;
            // Example: two users with ContactSent 3 and 4 give ContactSent 7 in the result.
            while (dr.Read())
            {
                result.ContactReceived = result.ContactReceived + dr.GetInt32(0);
                result.ContactSent = result.ContactSent + dr.GetInt32(1);
                result.ActivityReceived = result.ActivityReceived + dr.GetInt32(2);
                result.ActivitySent = result.ActivitySent + dr.GetInt32(3);
                result.NHReceived = result.NHReceived + dr.GetInt32(4);
                result.NHSent = result.NHSent + dr.GetInt32(5);
                result.OpportunityReceived = result.OpportunityReceived + dr.GetInt32(6);
                result.OpportunitySent = result.OpportunitySent + dr.GetInt32(7);
                // Columns 8 and 9 exist only in the wider select, so the same flag guards the
                // reads.
                if (syncSecondaryContacts)
                {
                    result.SecondaryContactsReceived = result.SecondaryContactsReceived + dr.GetInt32(8);
                    result.SecondaryContactsSent = result.SecondaryContactsSent + dr.GetInt32(9);
                }
                i++;
            }
            dr.Close();

            log.Debug("\t/UserSyncStatusInfo");

            return result;
        }

        private int getNUsersNotSynced(String dbName)
        {
            log.Debug("\tgetUsersNotSynced");
            long dbID;
            // A NULL NSync satisfies neither NSync=0 nor NSync>0, so such a user is counted
            // neither here nor in getDBNUsersSyncing.
            String commandText = "select count(userGUID) from Users where dbid = @dbid and NSync=0";

            dbID = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            int result = Convert.ToInt32(myCommand.ExecuteScalar());
            log.Debug("\t/getUsersNotSynced");
            return result;
        }

        public override String[] getUserGUIDsNotSynced(String dbName)
        {
            log.Debug("getUserGUIDsNotSynced");
            ArrayList users = new ArrayList();
            String[] arr = null;
            long dbID;
            // Same filter as getNUsersNotSynced, but returns the GUIDs instead of the count.
            String commandText = "select userGUID from Users where dbid = @dbid and NSync=0";

            dbID = GetDBKey(dbName);

            myCommand.Parameters.Clear();
            myCommand.CommandText = commandText;
            myCommand.Parameters.Add("@dbid", FbDbType.BigInt);
            myCommand.Parameters["@dbid"].Value = dbID;
            FbDataReader dr = myCommand.ExecuteReader(CommandBehavior.Default);
            int i = 0;
            while (dr.Read())
            {
                users.Add(dr.GetString(0));
                i++;
            }
            dr.Close();
            arr = new String[users.Count];
            arr = (String[])users.ToArray(typeof(String));
            return arr;
        }
        /// <summary>
        /// nUsers is the count of users with at least one sync; nUserNotSynced is the count with
        /// NSync of 0. Each localised format string receives one value, each on a new line.
        /// </summary>
        private String makeStatusString(String dbName,
                                        long nSync,
                                        int nUsers,
                                        int nUserNotSynced,
                                        UserSyncStatusInfo usersStatus, bool syncSecondaryContacts)
        {
            log.Debug("\tMakeStatusString");
            StringBuilder strBlder = new StringBuilder();
            // The heading carries no value. Every later line starts with Environment.NewLine
            // before its format string.
            strBlder.Append(Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.databaseLevelSyncs"));

            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.databaseName"), dbName);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.nSyncs"), nSync);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.nUserSyncing"), nUsers);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.contactReceived"), usersStatus.ContactReceived);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.contactSent"), usersStatus.ContactSent);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.activityReceived"), usersStatus.ActivityReceived);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.activitySent"), usersStatus.ActivitySent);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.nhReceived"), usersStatus.NHReceived);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.nhSent"), usersStatus.NHSent);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.oppReceived"), usersStatus.OpportunityReceived);
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.oppSent"), usersStatus.OpportunitySent);
            // The two secondary-contact lines appear only when those counters were read with the
            // flag set.
            if (syncSecondaryContacts)
            {
                strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.secondaryContactReceived"), usersStatus.SecondaryContactsReceived);
                strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.secondaryContactSent"), usersStatus.SecondaryContactsSent);
            }
            // The trailing newline separates this database's block from the next block that
            // GetSyncStatus appends.
            strBlder.AppendFormat(Environment.NewLine + Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("status.alerts.nUserNotSynced")+ Environment.NewLine, nUserNotSynced);

            log.Debug("\t/MakeStatusString");
            return strBlder.ToString();
        }

    }
}
