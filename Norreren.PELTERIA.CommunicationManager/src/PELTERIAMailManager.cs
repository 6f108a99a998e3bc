using System;
using System.Net;
using System.Net.Mail;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.ConfigurationManager.MUP;

namespace Norreren.PELTERIA.CommunicationManager
{
	/// <summary>
	/// Sends the MUP e-mail alerts (update, status, error) and the settings test message through the
	/// SMTP server of the MUP e-mail settings. Errors are thrown to the caller.
	/// </summary>
	public class PELTERIAMailManager
	{
		public static void SendUpdateAlert(string message, EMailSettings emailSettings, EMailAlerts alerts)
		{
			SendAlert("Handheld Contact update alert", message, emailSettings, alerts);
		}

		public static void SendStatusAlert(string message, EMailSettings emailSettings, EMailAlerts alerts)
		{
			SendAlert("Handheld Contact status alert", message, emailSettings, alerts);
		}

		public static void SendErrorAlert(string message, EMailSettings emailSettings, EMailAlerts alerts)
		{
			SendAlert("Handheld Contact error alert", message, emailSettings, alerts);
		}

		/// <summary>
		/// Sends a test message to the sender's own address.
		/// </summary>
		public static void TestMailServer(EMailSettings emailSettings)
		{
			MailMessage mail = CreateMessage("Handheld Contact test message",
				"This message was sent to test the e-mail settings of Handheld Contact.", emailSettings);
			mail.To.Add(emailSettings.SentFromEMail);
			Send(mail, emailSettings);
		}

		private static void SendAlert(string subject, string message, EMailSettings emailSettings, EMailAlerts alerts)
		{
			MailMessage mail = CreateMessage(subject, message, emailSettings);
			foreach (string address in alerts.SendToList)
			{
				mail.To.Add(address);
			}
			Send(mail, emailSettings);
		}

		private static MailMessage CreateMessage(string subject, string message, EMailSettings emailSettings)
		{
			MailMessage mail = new MailMessage();
			mail.From = new MailAddress(emailSettings.SentFromEMail, emailSettings.SentFromName);
			mail.Subject = subject;
			mail.Body = message;
			return mail;
		}

		private static void Send(MailMessage mail, EMailSettings emailSettings)
		{
			SmtpClient client = new SmtpClient(emailSettings.SmtpServer, Convert.ToInt32(emailSettings.SmtpPort));
			if (emailSettings.AuthenticationMode != SMTPAuthenticationMode.Anonymous)
			{
				client.Credentials = new NetworkCredential(emailSettings.EmailUsername,
					emailSettings.EmailPassword.getDecryptedText());
			}
			client.Send(mail);
			mail.Dispose();
		}
	}
}
