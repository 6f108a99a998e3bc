/*
 * Builds and emails a status report, then records that it was sent. SendStatusAlert stops unless
 * the configuration manager says alerts are scheduled. It fills a header template with the
 * previous send time, the current time and the sync logger's status, mails the result, then resets
 * that status and saves the new send time. Any exception is logged and swallowed, so callers never
 * see a failure.
 */
using System;
using System.Timers;
using Norreren.Logging;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.DBSyncLog;

namespace Norreren.PELTERIA.SyncEngine
{
    public class PELTERIAStatusAlertTimer : IDisposable
    {
        private static ILogger log = LogManager.GetLogger("SyncEngine");
        private SyncLogger m_syncLogger;

        public PELTERIAStatusAlertTimer()
        { }

        public static void SendStatusAlert(SyncLogger syncLogger)
        {
            log.Info("SendStatusAlert");
            try
            {
                // If the settings are not the MUP type, the cast throws and the catch below ends
                // the call without sending.
                PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)SyncInitializer.SyncManager.configMgr.AppSettings;

                if (!SyncInitializer.SyncManager.configMgr.IsMUPStatusAlertScheduled())
                {
                    log.Debug("\tMUP is not scheduled for sending status alerts - abort");
                    return;
                }

                string resMessage = ResourceMgr.getResourceString("status.alerts.header");
                string resLastSent = appSettings.StatusAlerts.LastTimeStatusAlertSent.ToString();
                string resCreated = DateTime.Now.ToString();
                string resSyncStatus = syncLogger.GetSyncStatus(ConfigurationMgr.IsSyncSecondaryContactsEnabled());

                // Placeholders {0} to {2} in the header receive, in order, the last send time, the
                // creation time and the sync status.
                string message = string.Format(resMessage, resLastSent, resCreated, resSyncStatus);
                PELTERIAMailManager.SendStatusAlert(message, appSettings.EmailSettings, appSettings.StatusAlerts);

                // These steps run only after the mail call returns, so a send that throws leaves
                // the status and the last send time unchanged for the next attempt.
                syncLogger.ResetSyncStatus(ConfigurationMgr.IsSyncSecondaryContactsEnabled());
                appSettings.StatusAlerts.LastTimeStatusAlertSent = DateTime.Now;
                log.Debug("LastTimeStatusAlertSent: " + appSettings.StatusAlerts.LastTimeStatusAlertSent.ToString());

                SyncInitializer.SyncManager.configMgr.SaveConfigurationFromSE(false, false, PELTERIAPlusType.ENGLISH, false);           

                log.Info("/SendStatusAlert");
            }
            catch (Exception ex)
            {
                log.Error("Status alert error", ex);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the logger, because the finalizer passes false.
            if (disposing)
            {
                if (m_syncLogger != null)
                    m_syncLogger.Dispose();
            }
        }

        ~PELTERIAStatusAlertTimer()
        {
            Dispose(false);
        }

        #endregion
    }
}
