using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.ConfigurationManager.MUP
{
    /// <summary>
    /// SMTP server and sender used for the alert e-mails.
    /// </summary>
    public class EMailSettings
    {
        public string SmtpServer = "";
        public string SmtpPort = "";
        public string EmailUsername = "";
        public Password EmailPassword = new Password("");
        public string SentFromName = "";
        public string SentFromEMail = "";
        public SMTPAuthenticationMode AuthenticationMode = SMTPAuthenticationMode.Anonymous;

        public EMailSettings()
        {
        }

        public EMailSettings(string smtpServer, string smtpPort, string userName, string password, string fromName, string fromEMail, SMTPAuthenticationMode authenticationMode)
        {
            SmtpServer = smtpServer;
            SmtpPort = smtpPort;
            EmailUsername = userName;
            EmailPassword = new Password(password);
            SentFromName = fromName;
            SentFromEMail = fromEMail;
            AuthenticationMode = authenticationMode;
        }
    }
}
