using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.ConfigurationManager.MUP
{
    /// <summary>
    /// How often the service looks for contacts deleted in the database.
    /// </summary>
    public enum CheckForDeleted
    {
        None,
        HourBessed,
        Daily,
        Weekly,
        Monthly,
        Never
    }

    /// <summary>
    /// Application settings of the Management User Plugin: admin password, proxy, sync schedule,
    /// e-mail alerts and device security. settings.pelteria holds them as its AppSettings element.
    /// </summary>
    public class PELTERIAAppSettingsMUP : PELTERIAAppSettings
    {
        public bool UsePassword { get; set; }
        public bool RememberPassword { get; set; }
        public Password MUPPassword { get; set; } = new Password("");
        public string MUPEmail { get; set; } = "";
        public CheckForDeleted CheckForDeletedFrequency { get; set; } = CheckForDeleted.None;
        public ProxySettings Proxy { get; set; } = new ProxySettings();
        public MUPSyncSchedule SyncSchedule { get; set; } = new MUPSyncSchedule();
        public EMailSettings EmailSettings { get; set; } = new EMailSettings();
        public EMailErrorAlerts ErrorAlerts { get; set; } = new EMailErrorAlerts();
        public EMailStatusAlerts StatusAlerts { get; set; } = new EMailStatusAlerts();
        public EMailUpgradeAlerts UpgradeAlerts { get; set; } = new EMailUpgradeAlerts();
        public bool IsAdminSecurityChanged { get; set; }
        public bool SendEmailWhenEnabled { get; set; }
        public bool SendEmailWhenDisabled { get; set; }
        public PELTERIASecurity PELTERIASecurity { get; set; } = new PELTERIASecurity();

        /// <summary>Seconds the console waits between stopping and starting the service.</summary>
        public int RestartServiceAfter { get; set; }
    }
}
