using System;

namespace Norreren.PELTERIA.ConfigurationManager.MUP
{
    /// <summary>
    /// Whether an alert kind is mailed, and to whom.
    /// </summary>
    public class EMailAlerts
    {
        public bool SendAlerts;
        public string[] SendToList = new string[0];
    }

    public class EMailErrorAlerts : EMailAlerts
    {
        public bool AttachLogFiles;
        public int MaxLogFilesSize;
    }

    /// <summary>
    /// A status alert goes out every SendStatusFrequency days, from the hour TimeToSendStatus on.
    /// </summary>
    public class EMailStatusAlerts : EMailAlerts
    {
        public int SendStatusFrequency = 1;
        public int TimeToSendStatus;
        public DateTime LastTimeStatusAlertSent;
    }

    public class EMailUpgradeAlerts : EMailAlerts
    {
    }
}
