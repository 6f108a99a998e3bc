/*
 * Turns sync notifications into updates of the main form. UpdateSyncStatus and UpdateSyncFinished
 * marshal each UIMessage onto the UI thread, where it becomes a localized line in the sync log,
 * status-bar text, and changes to the LastSyncResult and SyncStatus cells of the user accounts
 * table. SyncStarted clears the log and marks the controller as syncing, and
 * UpdateSyncFinishedInvoked clears that mark in its finally block. The resting SyncStatus rule is
 * written out in four methods, so a change to it must be made in each. The file also handles the
 * grid's context menu, the statistics login page and sync cancellation.
 */
#region Imports

using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.ConnectionManagement;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.WinUI.ColumnStyles;
using Norreren.Logging;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

#endregion


namespace Norreren.PELTERIA.WinUI.Forms
{
    public partial class MainForm : BaseForm
    {
        /// <summary>
        /// Static, so it is shared by every MainForm instance; all tracing in this file goes to the
        /// logger named "MUP".
        /// </summary>
        public static ILogger log = LogManager.GetLogger("MUP");

        #region Sync methods

        /// <summary>
        /// Matches the single UIMessage parameter of UpdateSyncStatusInvoked, so that method can be
        /// passed to Control.Invoke and run on the UI thread.
        /// </summary>
        private delegate void DelegateUpdateFormSyncStatus(UIMessage uiMessage);

        /// <summary>
        /// Same shape as the delegate above, used to marshal UpdateSyncFinishedInvoked onto the UI
        /// thread.
        /// </summary>
        private delegate void DelegateUpdateFormSyncFinished(UIMessage uiMessage);

        /// <summary>
        /// Adds a message to the sync log and groups lines per user. The text is split into blocks
        /// by blank lines (two NewLines in a row). A message with a user name is inserted at the
        /// end of the first block, counted from the first blank line, that contains that name.
        /// Example: with text "S\r\n\r\nalice x\r\n\r\nbob" and user "alice", the first separator
        /// is at 1, the next at 12, "alice" is found at 5, and the message is inserted at 14, right
        /// after "alice x\r\n".
        /// </summary>
        private void UpdateSyncDisplay(String message, String user)
        {
            // Only its length is used. That length is 4, the step from one separator to where the
            // search for the next begins, which equals two Environment.NewLine values on Windows.
            const string psx = "\r\n\r\n";

            // Index of the first blank line in the log, or -1 when there is none yet; text before
            // it is never searched for a user name.
            int startIndx = Position(tbSyncDisplay.Text, 0);

            // Messages containing the literal "User:", messages with no user, and logs that have
            // no separator yet are all appended at the end instead of being placed in a user's
            // block.
            if (message.IndexOf("User:") >= 0 || user == "" || user == null || startIndx < 0)
            {
                tbSyncDisplay.AppendText(message);

                return;
            }

            // Walks the blocks from separator to separator; when the user is not found in one
            // block, the next separator becomes the new starting point.
            while (startIndx >= 0)
            {
                int posStart = startIndx;

                // Starting 4 characters past the current separator keeps the search from finding
                // that same separator again.
                startIndx = Position(tbSyncDisplay.Text, posStart + psx.Length);

                // No later separator means the message goes at the end of the log. Because
                // startIndx is now negative, the continue ends the loop. A user whose name appears
                // only in the last block therefore also gets an append, which puts the message at
                // the end of that block.
                if (startIndx < 0)
                {
                    tbSyncDisplay.AppendText(message);
                    continue;
                }

                // IndexOf with a start index returns a position in the whole text, so any hit
                // after index 0 counts. The test is a plain substring match, so the name found
                // anywhere in the block, even inside a longer word, selects that block.
                if (tbSyncDisplay.Text.IndexOf(user, posStart, startIndx - posStart) > 0)
                {
                    // Cuts right after the first NewLine of the closing separator. The message
                    // lands at the end of the user's block, and the blank line that follows stays
                    // in place as long as the message itself ends with NewLine.
                    String outText = tbSyncDisplay.Text.Substring(0, startIndx + Environment.NewLine.Length);
                    outText += message;
                    outText += tbSyncDisplay.Text.Substring(startIndx + Environment.NewLine.Length,
                                                            tbSyncDisplay.Text.Length -
                                                            (startIndx + Environment.NewLine.Length));
                    tbSyncDisplay.Text = outText;
                    // Stops at the first matching block, so each message is placed once.
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the index of the next blank line (two NewLines) at or after StartPos, or -1 when
        /// there is none.
        /// </summary>
        private int Position(String text, int StartPos)
        {
            return text.IndexOf(Environment.NewLine + Environment.NewLine, StartPos);
        }

        /// <summary>
        /// Copies a user's end-of-sync summary into that user's grid row: the last sync and last
        /// data received times, four sent/received counts, and a recomputed SyncStatus that
        /// replaces SyncInProcess. Does nothing when no row matches the summary's database and user
        /// names.
        /// </summary>
        private void UpdateUserSyncInfo(UIMessage uiMessage)
        {
            var summary = uiMessage.SyncSummary;
            
            log.Debug(string.Format("\tDatabaseName: {0}, UserName: {1}", summary.DatabaseName, summary.UserName));

            var currentRow = FilterTableByDBUser(summary.DatabaseName, summary.UserName);

            if (currentRow == null)
            {
                return;
            }
            
            currentRow.BeginEdit();

            // An unset date is shown as the localized "not set" text, so these cells hold either a
            // DateTime or a string.
            if (GlobalUtils.IsDateSet(summary.LastTimeSync))
            {
                currentRow["LastTimeSynced"] = summary.LastTimeSync;
            }
            else
            {
                currentRow["LastTimeSynced"] = WinUIUtils.getResourceString("text.notset");
            }

            if (GlobalUtils.IsDateSet(summary.LastTimeDataReceived))
            {
                currentRow["LastTimeDataReceived"] = summary.LastTimeDataReceived;
            }
            else
            {
                currentRow["LastTimeDataReceived"] = WinUIUtils.getResourceString("text.notset");
            }

            log.Debug("Contacts sent: " + summary.ContactCount);
            log.Debug("Contacts received: " + summary.ContactReceivedCount);
            // Each count cell reads sent/received; for example, ContactCount 12 and
            // ContactReceivedCount 3 give "12/3".
            currentRow["ContactsNo"] = summary.ContactCount + "/" + summary.ContactReceivedCount;
            currentRow["ActivitiesNo"] = summary.ActivityCount + "/" + summary.ActivityReceivedCount;
            currentRow["NHNo"] = summary.NoteHistoryCount + "/" + summary.NoteHistoryReceivedCount;
            currentRow["OpportunitiesNo"] = summary.OpportunityCount + "/" + summary.OpportunityReceivedCount;

            // The PELTERIAUserName cell must hold a string, because the cast throws on DBNull. A
            // matching user selects one of four statuses from SecurityPurchased combined with
            // SyncON.
            PELTERIAUser pelteriaUser = GetSelectedUser((string) currentRow["PELTERIAUserName"]);

            if (pelteriaUser != null)
            {
                if (pelteriaUser.SecurityPurchased)
                {
                    currentRow["SyncStatus"] = pelteriaUser.SyncON ? (int) UserSyncStatus.SecurtityPurchased : (int) UserSyncStatus.SecurtityPurchasedNotSelected;
                }
                else
                {
                    currentRow["SyncStatus"] = pelteriaUser.SyncON ? (int)UserSyncStatus.SyncOn : (int)UserSyncStatus.SyncOff;
                }
            }
            else
            {
                // With no matching user, the status shows only whether the controller holds a
                // cache for the row's database.
                string sDBName = (string) currentRow["DBName"];

                DTODBCache dbCache = m_mainController.GetDBCache(sDBName);

                currentRow.BeginEdit();

                if (dbCache == null)
                {
                    currentRow["SyncStatus"] = (int)UserSyncStatus.DBCacheNotBuilt;
                }
                else
                {
                    currentRow["SyncStatus"] = (int)UserSyncStatus.DBCacheBuilt;
                }

                currentRow.EndEdit();
            }
            
            currentRow.EndEdit();
        }

        /// <summary>
        /// Gives every row of the accounts table its resting SyncStatus again, using the same
        /// four-way rule as UpdateUserSyncInfo, so no row keeps the SyncInProcess value set during
        /// the run. UpdateSyncFinishedInvoked calls it for a run that finishes with problems and
        /// for a failed database connection. Returns at once when the table has no rows.
        /// </summary>
        private void ResetSyncIconForAllUsersWhenSyncFails()
        {
            var rows = m_userAccountsTable.Select();

            if (rows == null || rows.Length == 0)
            {
                return;
            }

            DataRow row = null;

            for (int i = 0; i < rows.Length; i++)
            {
                row = rows[i];

                row.BeginEdit();

                // Same user-based choice as in UpdateUserSyncInfo, applied to each row in turn.
                PELTERIAUser pelteriaUser = GetSelectedUser((string) row["PELTERIAUserName"]);

                if (pelteriaUser != null)
                {
                    if (pelteriaUser.SecurityPurchased)
                    {
                        row["SyncStatus"] = pelteriaUser.SyncON ? (int)UserSyncStatus.SecurtityPurchased : (int)UserSyncStatus.SecurtityPurchasedNotSelected;
                    }
                    else
                    {
                        row["SyncStatus"] = pelteriaUser.SyncON ? (int)UserSyncStatus.SyncOn : (int)UserSyncStatus.SyncOff;
                    }
                }
                else
                {
                    // Fallback for rows without a matching user: the status depends only on
                    // whether a cache exists for the row's database.
                    string sDBName = (string)row["DBName"];

                    DTODBCache dbCache = m_mainController.GetDBCache(sDBName);

                    row.BeginEdit();

                    if (dbCache == null)
                    {
                        row["SyncStatus"] = (int)UserSyncStatus.DBCacheNotBuilt;
                    }
                    else
                    {
                        row["SyncStatus"] = (int)UserSyncStatus.DBCacheBuilt;
                    }

                    row.EndEdit();
                }

                row.EndEdit();
            }
        }

        /// <summary>
        /// Writes a localized result text into LastSyncResult of the single row for the summary's
        /// database and user; when no row matches, nothing changes.
        /// </summary>
        private void UpdateUserLastSyncResult(UIMessage uiMessage, string message)
        {
            log.Debug("updateSynchronizationDataGridStatusColumn");
            
            var summary = uiMessage.SyncSummary;

            var currentRow = FilterTableByDBUser(summary.DatabaseName, summary.UserName);

            if (currentRow == null)
            {
                return;
            }
            
            currentRow.BeginEdit();

            currentRow["LastSyncResult"] = message;

            currentRow.EndEdit();

            log.Debug("/updateSynchronizationDataGridStatusColumn");
        }

        /// <summary>
        /// Database-wide counterpart of UpdateUserLastSyncResult: every row of the summary's
        /// database gets the same result text. UpdateSyncStatusInvoked uses it when a whole
        /// database fails.
        /// </summary>
        private void UpdateDBLastSyncResult(UIMessage uiMessage, string message)
        {
            log.Debug("updateSynchronizationDataGridStatusColumn");

            var summary = uiMessage.SyncSummary;
            
            log.Debug(string.Format("\tDatabaseName: {0}, UserName: {1}", summary.DatabaseName, summary.UserName));

            // A null result from FilterTableByDB is treated as no rows.
            var rows = FilterTableByDB(summary.DatabaseName);

            if (rows == null)
            {
                return;
            }

            foreach (var row in rows)
            {
                row.BeginEdit();
                row["LastSyncResult"] = message;
                row.EndEdit();
            }
            
            log.Debug("/updateSynchronizationDataGridStatusColumn");
        }

        /// <summary>
        /// Sets the two status-bar panels for the start of a run and for its three end outcomes.
        /// For an end outcome, the next run time comes from the controller, based on the summary's
        /// LastTimeSync, and is formatted into a localized template. Any other notification,
        /// including SyncInProcess, which UpdateSyncStatusInvoked also passes here, leaves both
        /// panels unchanged.
        /// </summary>
        private void UpdateStatusBar(UIMessage uiMessage)
        {
            string sbText = "";
            string nextExecTimeText = "";

            try
            {
                switch (uiMessage.Notification)
                {
                    case ProcessingType.SyncStarted:

                        sbText = WinUIUtils.getResourceString("statusbar.sync.inprogress");
                        // While a run is in progress, no next schedule is shown.
                        sbpNextSyncSchedule.Text = "";
                        sbpSyncStatus.Text = sbText;

                        break;

                    case ProcessingType.SyncFinished:

                        sbText = WinUIUtils.getResourceString("statusbar.sync.finished");
                        sbpSyncStatus.Text = sbText;

                        // This needs a non-null SyncSummary; a null one throws here and is handled
                        // by the catch below.
                        DateTime nextExecTyme = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);

                        nextExecTimeText = String.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"),
                                                         nextExecTyme);

                        sbpNextSyncSchedule.Text = nextExecTimeText;

                        break;

                    case ProcessingType.SyncFailed:

                        sbText = WinUIUtils.getResourceString("statusbar.sync.failed");
                        sbpSyncStatus.Text = sbText;

                        nextExecTyme = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);

                        nextExecTimeText = String.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"),
                                                         nextExecTyme);

                        sbpNextSyncSchedule.Text = nextExecTimeText;
                        
                        break;

                    case ProcessingType.SyncFinishedWithProblems:
                        sbText = WinUIUtils.getResourceString("statusbar.sync.finished.withproblems");
                        sbpSyncStatus.Text = sbText;

                        nextExecTyme = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);

                        nextExecTimeText = String.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"),
                                                         nextExecTyme);

                        sbpNextSyncSchedule.Text = nextExecTimeText;
                        
                        break;
                }
            }
            catch (Exception exception)
            {
                // The error is logged and shown in a message box but not rethrown, so the caller
                // carries on with the rest of the notification handling.
                log.Error("UpdateStatusBar Error: " + exception.Message, exception);

                GlobalUtils.Message("UpdateStatusBar Error: " + exception.Message, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Forces one row's SyncStatus to the given value; the step notifications use it to show
        /// SyncInProcess. The resting value is set again later by UpdateUserSyncInfo,
        /// UpdateColumnStatus, UpdateDBColumnStatus or ResetSyncIconForAllUsersWhenSyncFails.
        /// </summary>
        private void SetUserSyncStatus(string dbName, string dbUserName, UserSyncStatus status)
        {
            var currentRow = FilterTableByDBUser(dbName, dbUserName);

            if (currentRow == null)
            {
                return;
            }

            currentRow.BeginEdit();

            currentRow["SyncStatus"] = (int) status;

            currentRow.EndEdit();
        }
        
        /// <summary>
        /// Recomputes the resting SyncStatus of the one row matched by the summary, after
        /// SyncFailedForUser or SyncFailed, replacing the SyncInProcess value the step
        /// notifications set.
        /// </summary>
        private void UpdateColumnStatus(UIMessage uiMessage)
        {
            log.Debug("updateSynchronizationIconDataGridStatusColumn");

            var summary = uiMessage.SyncSummary;
            
            var currentRow = FilterTableByDBUser(summary.DatabaseName, summary.UserName);
            
            if (currentRow == null)
            {
                return;
            }

            currentRow.BeginEdit();

            // Same user-based status rule as in UpdateUserSyncInfo.
            PELTERIAUser pelteriaUser = GetSelectedUser((string) currentRow["PELTERIAUserName"]);

            if (pelteriaUser != null)
            {
                if (pelteriaUser.SecurityPurchased)
                {
                    currentRow["SyncStatus"] = pelteriaUser.SyncON ? (int)UserSyncStatus.SecurtityPurchased : (int)UserSyncStatus.SecurtityPurchasedNotSelected;
                }
                else
                {
                    currentRow["SyncStatus"] = pelteriaUser.SyncON ? (int)UserSyncStatus.SyncOn : (int)UserSyncStatus.SyncOff;
                }
            }
            else
            {
                string sDBName = (string) currentRow["DBName"];

                DTODBCache dbCache = m_mainController.GetDBCache(sDBName);

                currentRow.BeginEdit();

                if (dbCache == null)
                {
                    currentRow["SyncStatus"] = (int)UserSyncStatus.DBCacheNotBuilt;
                }
                else
                {
                    currentRow["SyncStatus"] = (int)UserSyncStatus.DBCacheBuilt;
                }

                currentRow.EndEdit();
            }

            currentRow.EndEdit();

            log.Debug("/updateSynchronizationIconDataGridStatusColumn");
        }

        /// <summary>
        /// Recomputes the resting SyncStatus for every row of the summary's database, so after
        /// SyncFailedForDatabase each of that database's rows gets its resting status back.
        /// </summary>
        private void UpdateDBColumnStatus(UIMessage uiMessage)
        {
            log.Debug("updateSynchronizationIconDataGridStatusColumn");

            var summary = uiMessage.SyncSummary;
            
            var rows = FilterTableByDB(summary.DatabaseName);

            if (rows == null)
            {
                return;
            }
            
            foreach (var row in rows)
            {
                row.BeginEdit();

                // Each row is looked up by its own user name, so rows of one database can end with
                // different statuses.
                var actPELTERIAUser = GetSelectedUser((string) row["PELTERIAUserName"]);
                
                if (actPELTERIAUser != null)
                {
                    if (actPELTERIAUser.SecurityPurchased)
                    {
                        row["SyncStatus"] = actPELTERIAUser.SyncON ? (int)UserSyncStatus.SecurtityPurchased : (int)UserSyncStatus.SecurtityPurchasedNotSelected;
                    }
                    else
                    {
                        row["SyncStatus"] = actPELTERIAUser.SyncON ? (int)UserSyncStatus.SyncOn : (int)UserSyncStatus.SyncOff;
                    }
                }
                else
                {
                    string sDBName = (string) row["DBName"];

                    DTODBCache dbCache = m_mainController.GetDBCache(sDBName);

                    row.BeginEdit();

                    if (dbCache == null)
                    {
                        row["SyncStatus"] = (int)UserSyncStatus.DBCacheNotBuilt;
                    }
                    else
                    {
                        row["SyncStatus"] = (int)UserSyncStatus.DBCacheBuilt;
                    }
                    
                    row.EndEdit();
                }

                row.EndEdit();
            }

            log.Debug("/updateSynchronizationIconDataGridStatusColumn");
        }

        /// <summary>
        /// Entry point for progress notifications and can be called from a worker thread.
        /// Control.Invoke runs UpdateSyncStatusInvoked on the form's UI thread and blocks the
        /// caller until it returns; an exception thrown there is raised again in the caller.
        /// </summary>
        public void UpdateSyncStatus(UIMessage uiMessage)
        {
            object[] args = new object[] { uiMessage };

            DelegateUpdateFormSyncStatus updateDelegate = new DelegateUpdateFormSyncStatus(UpdateSyncStatusInvoked);

            Invoke(updateDelegate, args);
        }

        /// <summary>
        /// End-of-run counterpart of UpdateSyncStatus. It runs UpdateSyncFinishedInvoked the same
        /// way, and that method's finally block clears the sync-in-process mark that SyncStarted
        /// set.
        /// </summary>
        public void UpdateSyncFinished(UIMessage uiMessage)
        {
            object[] args = new object[] { uiMessage };

            DelegateUpdateFormSyncFinished updateDelegate = new DelegateUpdateFormSyncFinished(UpdateSyncFinishedInvoked);

            Invoke(updateDelegate, args);
        }

        /// <summary>
        /// Turns one progress notification into a log message plus grid updates, then places the
        /// message through UpdateSyncDisplay. Messages that open a section (user start, failures,
        /// run end) begin with NewLine; together with the NewLine ending the previous message, this
        /// forms the blank line UpdateSyncDisplay uses as a block separator. Step messages are
        /// indented and end with NewLine, so they read as lines of the current block.
        /// </summary>
        private void UpdateSyncStatusInvoked(UIMessage uiMessage)
        {
            string message = "";
            SyncSummary syncSummaryDTO = null;
            string syncModeName = "";
            string indentation = "      ";
            string userStatusMessage = "";

            // Several cases below read this summary without a null check, so those notifications
            // need a SyncSummary; only some step cases test for null before touching the grid.
            syncSummaryDTO = uiMessage.SyncSummary;

            switch (uiMessage.Notification)
            {
                case ProcessingType.SyncStarted:
                    message = string.Format(WinUIUtils.getResourceString("syncstatus.sync.started"),
                                            (syncSummaryDTO.SyncStartTime).ToString()) + Environment.NewLine;

                    // Clearing before UpdateSyncDisplay runs makes the start line the first text
                    // of a fresh log for each run.
                    tbSyncDisplay.Clear();

                    UpdateStatusBar(uiMessage);
                    // Paired with SetSyncInProcess(false) in the finally block of
                    // UpdateSyncFinishedInvoked.
                    m_mainController.SetSyncInProcess(true);
                    log.Debug("\tUpdateSyncStatusControls - SyncStarted");
                    break;

                case ProcessingType.SyncFinished:
                    message = String.Format(WinUIUtils.getResourceString("syncstatus.sync.finished"),
                                            syncSummaryDTO.LastTimeSync.ToString()) + Environment.NewLine;
                    // The leading NewLine, after the NewLine that ends the previous message,
                    // leaves a blank line before the finish text.
                    message = Environment.NewLine + message;

                    UpdateStatusBar(uiMessage);
                    log.Debug("\tUpdateSyncStatusControls - SyncFinished");
                    break;

                case ProcessingType.UserSyncStarted:
                    syncModeName = GetSyncMode(syncSummaryDTO);

                    message = String.Format(WinUIUtils.getResourceString("syncstatus.usersync.started"),
                                            syncSummaryDTO.UserName,
                                            syncSummaryDTO.DatabaseName,
                                            syncModeName,
                                            syncSummaryDTO.UserSyncStartTime) +
                              Environment.NewLine;

                    // The leading NewLine opens a new block for this user, which later step
                    // messages carrying the same user name are inserted into; the row is marked
                    // SyncInProcess at the same time.
                    message = Environment.NewLine + message;

                    SetUserSyncStatus(syncSummaryDTO.DatabaseName, syncSummaryDTO.UserName, UserSyncStatus.SyncInProcess);
                    log.Debug("\tUpdateSyncStatusControls - UserSyncStarted");
                    break;

                case ProcessingType.UserSyncEnded:
                    syncModeName = GetSyncMode(syncSummaryDTO);

                    message = String.Format(WinUIUtils.getResourceString("syncstatus.usersync.ended"),
                                            syncModeName,
                                            syncSummaryDTO.LastTimeSync) +
                              Environment.NewLine;

                    message = indentation + message;

                    // UpdateUserSyncInfo fills in the counts and times and replaces SyncInProcess
                    // with the resting status; LastSyncResult then gets the localized finished
                    // text.
                    UpdateUserSyncInfo(uiMessage);

                    userStatusMessage = WinUIUtils.getResourceString("syncstatus.column.status.finished");

                    UpdateUserLastSyncResult(uiMessage, userStatusMessage);

                    log.Debug("\tUpdateSyncStatusControls - UserSyncEnded");

                    break;

                case ProcessingType.SyncModeChanged:
                    // The mode name comes from GetSyncMode, so an unknown mode shows as an empty
                    // value in the template.
                    syncModeName = GetSyncMode(syncSummaryDTO);

                    message = String.Format(WinUIUtils.getResourceString("syncstatus.syncmode.changed"), syncModeName) +
                              Environment.NewLine;

                    message = indentation + message;
                    log.Debug("\tUpdateSyncStatusControls - SyncModeChanged");
                    break;

                case ProcessingType.ConfigurationDataIsSent:
                    message = WinUIUtils.getResourceString("syncstatus.configurationdata.sent") + Environment.NewLine;
                    message = indentation + message;

                    // This and the other step cases mark the row SyncInProcess again, so the
                    // status stays in progress through every step of that user's sync.
                    if (syncSummaryDTO != null)
                    {
                        SetUserSyncStatus(syncSummaryDTO.DatabaseName, syncSummaryDTO.UserName, UserSyncStatus.SyncInProcess);
                    }

                    log.Debug("UpdateSyncStatusControls - ConfigurationDataIsSent");

                    break;

                case ProcessingType.DataIsRetrieved:
                    message = WinUIUtils.getResourceString("syncstatus.data.retrieved") + Environment.NewLine;
                    message = indentation + message;

                    if (syncSummaryDTO != null)
                    {
                        SetUserSyncStatus(syncSummaryDTO.DatabaseName, syncSummaryDTO.UserName, UserSyncStatus.SyncInProcess);
                    }
                    
                    log.Debug("\tUpdateSyncStatusControls - DataIsRetrieved");
                    break;

                case ProcessingType.DataIsProcessed:
                    message = WinUIUtils.getResourceString("syncstatus.data.processed") + Environment.NewLine;
                    message = indentation + message;
                    log.Debug("\tUpdateSyncStatusControls - DataIsProcessed");
                    break;

                case ProcessingType.DataIsRetrievedFromBB:

                    // With secondary contacts enabled, the template takes a fifth value, the
                    // secondary contact count. Both templates take the received counts in the
                    // order contacts, activities, note history, opportunities.
                    if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
                    {
                        message = String.Format(WinUIUtils.getResourceString("syncstatus.data.retrievedfrombb.withsecondary"),
                                                syncSummaryDTO.ContactReceivedCount,
                                                syncSummaryDTO.ActivityReceivedCount,
                                                syncSummaryDTO.NoteHistoryReceivedCount,
                                                syncSummaryDTO.OpportunityReceivedCount,
                                                syncSummaryDTO.SecondaryContactReceivedCount) +
                                  Environment.NewLine;
                    }
                    else
                    {
                        message = String.Format(WinUIUtils.getResourceString("syncstatus.data.retrievedfrombb"),
                                                syncSummaryDTO.ContactReceivedCount,
                                                syncSummaryDTO.ActivityReceivedCount,
                                                syncSummaryDTO.NoteHistoryReceivedCount,
                                                syncSummaryDTO.OpportunityReceivedCount) +
                              Environment.NewLine;
                    }

                    message = indentation + message;

                    if (syncSummaryDTO != null)
                    {
                        SetUserSyncStatus(syncSummaryDTO.DatabaseName, syncSummaryDTO.UserName, UserSyncStatus.SyncInProcess);
                    }
                    
                    log.Debug("\tUpdateSyncStatusControls - DataIsRetrievedFromBB");
                    break;

                case ProcessingType.DataUpdatesAreAppliedToACT:
                    message = WinUIUtils.getResourceString("syncstatus.dataupdates.appliedtoact") + Environment.NewLine;
                    message = indentation + message;

                    if (syncSummaryDTO != null)
                    {
                        SetUserSyncStatus(syncSummaryDTO.DatabaseName, syncSummaryDTO.UserName, UserSyncStatus.SyncInProcess);
                    }
                    
                    log.Debug("\tUpdateSyncStatusControls - DataUpdatesAreAppliedToACT");
                    break;

                case ProcessingType.DataIsErased:
                    message = WinUIUtils.getResourceString("syncstatus.data.erased") + Environment.NewLine;
                    message = indentation + message;
                    log.Debug("\tUpdateSyncStatusControls - DataIsErased");
                    break;

                case ProcessingType.DataIsSent:

                    // Same split as for received data, but with the sent counts.
                    if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
                    {
                        message = String.Format(WinUIUtils.getResourceString("syncstatus.data.sent.withsecondary"),
                                                syncSummaryDTO.ContactCount,
                                                syncSummaryDTO.ActivityCount,
                                                syncSummaryDTO.NoteHistoryCount,
                                                syncSummaryDTO.OpportunityCount,
                                                syncSummaryDTO.SecondaryContactCount) +
                                  Environment.NewLine;
                    }
                    else
                    {
                        message = String.Format(WinUIUtils.getResourceString("syncstatus.data.sent"),
                                                syncSummaryDTO.ContactCount,
                                                syncSummaryDTO.ActivityCount,
                                                syncSummaryDTO.NoteHistoryCount,
                                                syncSummaryDTO.OpportunityCount) +
                              Environment.NewLine;
                    }

                    message = indentation + message;
                    
                    if (syncSummaryDTO != null)
                    {
                        SetUserSyncStatus(syncSummaryDTO.DatabaseName, syncSummaryDTO.UserName, UserSyncStatus.SyncInProcess);
                    }
                    
                    log.Debug("\tUpdateSyncStatusControls - DataIsSent");
                    break;

                case ProcessingType.SyncFailedForUser:
                    // A user failure logs the formatted error, writes the failed text into that
                    // user's row only, and gives the row back its resting status.
                    message = String.Format(WinUIUtils.getResourceString("syncstatus.usersync.failed"),
                                            uiMessage.FormattedErrorDescription) +
                              Environment.NewLine;

                    message = Environment.NewLine + message;

                    userStatusMessage = WinUIUtils.getResourceString("syncstatus.column.status.failed");

                    UpdateUserLastSyncResult(uiMessage, userStatusMessage);

                    UpdateColumnStatus(uiMessage);
                    
                    log.Debug("\tUpdateSyncStatusControls - SyncFailedForUser");
                    break;

                case ProcessingType.SyncFailedForDatabase:

                    // A database failure applies the failed text and the resting status to every
                    // row of that database.
                    message = String.Format(WinUIUtils.getResourceString("syncstatus.databasesync.failed"),
                                            syncSummaryDTO.DatabaseName,
                                            uiMessage.FormattedErrorDescription) +
                              Environment.NewLine;

                    message = Environment.NewLine + message;

                    userStatusMessage = WinUIUtils.getResourceString("syncstatus.column.status.failed");

                    UpdateDBLastSyncResult(uiMessage, userStatusMessage);
                    
                    UpdateDBColumnStatus(uiMessage);
                    
                    log.Debug("\tUpdateSyncStatusControls - SyncFailedForDatabase");
                    break;

                case ProcessingType.SyncFailed:
                    // A run failure touches only the row matched by the summary's database and
                    // user names; other rows keep their statuses here.
                    message = String.Format(WinUIUtils.getResourceString("syncstatus.sync.failed"),
                                            uiMessage.FormattedErrorDescription) +
                              Environment.NewLine;

                    message = Environment.NewLine + message;
                    
                    userStatusMessage = WinUIUtils.getResourceString("syncstatus.column.status.failed");

                    UpdateUserLastSyncResult(uiMessage, userStatusMessage);
                    
                    UpdateColumnStatus(uiMessage);
                    break;

                case ProcessingType.SyncFinishedWithProblems:
                    // Only logged here; for this notification the status bar and the reset of
                    // every row's status are handled in UpdateSyncFinishedInvoked.
                    message = String.Format(WinUIUtils.getResourceString("syncstatus.sync.finished.withproblems"),
                                            uiMessage.FormattedErrorDescription) +
                              Environment.NewLine;

                    message = Environment.NewLine + message;
                    break;

                case ProcessingType.SyncInProcess:
                    message = WinUIUtils.getResourceString("syncstatus.sync.inprocess") + Environment.NewLine;
                    message = indentation + message;
                    // UpdateStatusBar has no SyncInProcess case, so this call leaves the panels
                    // unchanged.
                    UpdateStatusBar(uiMessage);

                    if (syncSummaryDTO != null)
                    {
                        SetUserSyncStatus(syncSummaryDTO.DatabaseName, syncSummaryDTO.UserName, UserSyncStatus.SyncInProcess);
                    }
                    
                    log.Debug("UpdateSyncStatusControls - SyncInProcess");

                    break;
            }
            
            // The user name picks the block to insert into, and null means append. A notification
            // not matched above leaves message empty, so the log text ends up unchanged.
            UpdateSyncDisplay(message, syncSummaryDTO != null ? syncSummaryDTO.UserName : null);

            log.Debug("/UpdateSyncStatusControls ended");
        }

        /// <summary>
        /// Maps the summary's sync mode to its localized name. At most one of the three checks can
        /// match a single value; any other mode gives an empty string.
        /// </summary>
        private string GetSyncMode(SyncSummary syncSummary)
        {
            string mode = "";

            if (SyncMode.SendUpdates == syncSummary.SyncMode)
            {
                mode = WinUIUtils.getResourceString("syncmode.send.updates");
            }

            if (SyncMode.SendAllDatabase == syncSummary.SyncMode)
            {
                mode = WinUIUtils.getResourceString("syncmode.send.alldata");
            }

            if (SyncMode.EraseData == syncSummary.SyncMode)
            {
                mode = WinUIUtils.getResourceString("syncmode.erasedata");
            }

            return mode;
        }

        /// <summary>
        /// Closes a run on the UI thread. It reloads the configuration, calls DisableXPControls and
        /// resets the user labels when no database is configured, then sets the status bar for the
        /// outcome. Exceptions are logged and shown rather than rethrown, and the finally block
        /// clears the controller's sync-in-process mark in every case.
        /// </summary>
        private void UpdateSyncFinishedInvoked(UIMessage uiMessage)
        {
            string message = "";
            string nextExecTimeText = "";

            try
            {
                // Reloading comes first, so the DBSettingsList check below reads the reloaded
                // list.
                m_mainController.ReloadConfigurationManager();

                // An empty list means no database is configured, so both user labels show the
                // localized "not set" text.
                if (m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
                {
                    DisableXPControls();

                    llblPELTERIAUserInfo.Text = WinUIUtils.getResourceString("text.notset");
                    llblDBUserInfo.Text = WinUIUtils.getResourceString("text.notset");
                }

                switch (uiMessage.Notification)
                {
                    case ProcessingType.SyncFinished:
                        message = WinUIUtils.getResourceString("statusbar.sync.finished");
                        sbpSyncStatus.Text = message;

                        DateTime nextExecTyme =
                            m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);

                        nextExecTimeText = String.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"),
                                                         nextExecTyme);

                        sbpNextSyncSchedule.Text = nextExecTimeText;

                        break;

                    case ProcessingType.SyncFailed:
                        message = WinUIUtils.getResourceString("statusbar.sync.failed");
                        sbpSyncStatus.Text = message;

                        nextExecTyme = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);

                        nextExecTimeText = String.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"),
                                                         nextExecTyme);
                        sbpNextSyncSchedule.Text = nextExecTimeText;
                        break;

                    // Finishing with problems, and a failed database connection below, also reset
                    // every row's status through ResetSyncIconForAllUsersWhenSyncFails;
                    // SyncFinished and SyncFailed leave the rows as the per-user notifications set
                    // them.
                    case ProcessingType.SyncFinishedWithProblems:
                        message = WinUIUtils.getResourceString("statusbar.sync.finished.withproblems");
                        sbpSyncStatus.Text = message;

                        nextExecTyme = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);

                        nextExecTimeText = String.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"),
                                                         nextExecTyme);
                        sbpNextSyncSchedule.Text = nextExecTimeText;
                        
                        ResetSyncIconForAllUsersWhenSyncFails();
                        break;

                    // A connection failure also warns the user with a modal message box, shown
                    // before the statuses are reset.
                    case ProcessingType.DatabaseConnectionFailed:
                        message = WinUIUtils.getResourceString("statusbar.sync.failed");
                        sbpSyncStatus.Text = message;

                        nextExecTyme = m_mainController.GetNextScheduledSync(uiMessage.SyncSummary.LastTimeSync);

                        nextExecTimeText = String.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"),
                                                         nextExecTyme);
                        sbpNextSyncSchedule.Text = nextExecTimeText;

                        GlobalUtils.Message(WinUIUtils.getResourceString("error.sync.communication.failed"),
                                            MessageBoxIcon.Warning);
                        ResetSyncIconForAllUsersWhenSyncFails();

                        break;
                }
            }
            catch (Exception exception)
            {
                log.Error("UpdateSyncFinished Error: " + exception.Message, exception);

                GlobalUtils.Message(WinUIUtils.getResourceString("warn.update.error") + exception.Message, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs even when the code above throws, so the mark set on SyncStarted is cleared
                // after an error too.
                m_mainController.SetSyncInProcess(false);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Marks the controller's data as saved whenever the configuration reports a save.
        /// </summary>
        private void OnConfigurationSaved(object sender, ConfigurationSavedArgs e)
        {
            m_mainController.SetDataSaved();
        }

        private void OnUserAccounts_MouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip depends on the grid cell under the pointer, so it is refreshed on every
            // move.
            DisplayDataGridToolTip(dgUserAccounts, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Rebuilds the connection panel's text and icon from the controller on each connection
        /// state change; the event arguments are not read.
        /// </summary>
        private void OnDetectInternetConnectionEventHandler(object sender, ConnectionStateChangedEventArgs args)
        {
            sbpConnectionStatus.Text = m_mainController.GetConnectionStatus();
            sbpConnectionStatus.Icon = m_mainController.GetConnectionIcon();
        }

        #endregion

        #region Command Handling Methods

        //Handles the mouse right click and starts a contex menu
        private void OnUserAccounts_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // HitTest gives row -1 outside the data rows, so clicks on headers or empty space
                // open no menu.
                DataGrid.HitTestInfo hitTestInfo = dgUserAccounts.HitTest(e.X, e.Y);

                int prevRowIndex = hitTestInfo.Row;

                if (prevRowIndex >= 0) //Right click done on a row
                {
                    // The clicked row becomes the current one, so that the menu commands act on it.
                    rowIndex = prevRowIndex;
                    dgUserAccounts.CurrentRowIndex = prevRowIndex;

                    contextMenuStripRightClick.Show(dgUserAccounts, e.Location);
                    contextMenuStripRightClick.Show(Cursor.Position);
                }
            }
        }

        /// <summary>
        /// Opens the modal database details window for the selected user. It passes the
        /// controller's dirty flag, the form's stored sync summary, the controller itself, the user
        /// name and that user's database settings. Warns and returns when no user is selected.
        /// </summary>
        private void SyncDataInfo()
        {
            log.Info("OnCommandSyncDataInfo");

            m_selectedPELTERIAUser = GetSelectedUser();

            if (m_selectedPELTERIAUser == null)
            {
                GlobalUtils.Message(WinUIUtils.getResourceString("warn.actuser.doesnot.exist"));

                return;
            }

            DBDetailsForm dbWindow = new DBDetailsForm(m_mainController.IsDataDirty,
                                                       m_syncSummaryDTO,
                                                       m_mainController,
                                                       m_selectedPELTERIAUser.PELTERIAUserName,
                                                       GetDBSettingsForSelectedUser());

            dbWindow.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // once the dialog returns.
            dbWindow.Dispose();

            log.Info("/OnCommandSyncDataInfo");
        }

        /// <summary>
        /// Opens the statistics login page for the current row's user in Internet Explorer, posting
        /// the user name and decrypted password as a form. The password is looked up in the
        /// configuration by user name. A missing current row returns silently, while a missing name
        /// or password shows a warning.
        /// </summary>
        private void DisplayUserStatistics()
        {
            log.Info("OnCommandUserStatistics");

            string userName = "";
            string pelteriaPassword = "";

            DataRow currentRow = GetCurrentRow();

            if (currentRow == null)
            {
                return;
            }

            userName = (string) currentRow["PELTERIAUserName"];

            // The break leaves only the inner loop, so the scan goes on through later databases;
            // when the same name is configured under several databases, the last match found
            // supplies the password.
            for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
            {
                HHCDBSettings dbSettings = m_mainController.ConfigurationManager.DBSettingsList[i];

                for (int j = 0; j < dbSettings.UserList.Length; j++)
                {
                    PELTERIAUser user = dbSettings.UserList[j];

                    if (user.PELTERIAUserName.Equals(userName))
                    {
                        pelteriaPassword = user.PELTERIAPassword.getDecryptedText();
                        break;
                    }
                }
            }

            if (userName == "" || pelteriaPassword == "") //User doesn't exist
            {
                GlobalUtils.Message(WinUIUtils.getResourceString("warn.pelteria.login") + userName, MessageBoxIcon.Warning);

                return;
            }

            // Navigate2 takes all its arguments by ref as object, which is why these locals are
            // objects. An empty string is passed for both the flags and the target frame.
            object opt = "";

            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP) m_mainController.ConfigurationManager.AppSettings;

            // PELTERIAServer is joined straight to the path, so it has to end with "/".
            object URL = appSettings.PELTERIAServer + "servlet/SubscriberLoginServlet";

            log.Debug("URL: " + URL);

            object Headers = "Content-Type: application/x-www-form-urlencoded\n\r";
            // Both values are percent-escaped, so characters such as & or = cannot split or add
            // form fields.
            string FormData = "Username=" + Uri.EscapeDataString(userName) + "&Password=" + Uri.EscapeDataString(pelteriaPassword);
            UTF8Encoding encoding = new UTF8Encoding();
            // Passing post data makes Navigate2 send a POST request with these UTF-8 bytes as the
            // body.
            object PostData = encoding.GetBytes(FormData);

            // Starts a new Internet Explorer instance through its COM automation interface and
            // makes it visible before navigating.
            SHDocVw.InternetExplorer browser = new SHDocVw.InternetExplorerClass();

            browser.Visible = true;
            browser.Navigate2(ref URL, ref opt, ref opt, ref PostData, ref Headers);

            log.Info("/OnCommandUserStatistics");
        }

        #endregion

        #region Tool strip menu item methods

        private void SyncDataInfoToolStipMenuItem_Click(object sender, EventArgs e)
        {
            SyncDataInfo();
        }

        private void CancelSyncToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string message = "Do you really want to cancel the sync process? Some data may be lost.";

            // Cancellation is offered only when the SyncInProcess registry value reads 1.
            // Convert.ToInt16 turns a missing (null) value into 0, which shows the not-in-process
            // message instead.
            object retVal = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "SyncInProcess");

            int syncInProcess = Convert.ToInt16(retVal);

            if (syncInProcess == 1)
            {
                // Only a Yes answer reaches the controller's CancelSync; No leaves the run going.
                DialogResult dlgResult = GlobalUtils.Dialog(message, MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Warning);

                if (dlgResult == DialogResult.Yes)
                {
                    m_mainController.CancelSync();
                }
            }
            else
            {
                GlobalUtils.Message("Syncing is not in process.");
            }
        }

        private void UserStatisticsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DisplayUserStatistics();
        }

        #endregion
    }
}
