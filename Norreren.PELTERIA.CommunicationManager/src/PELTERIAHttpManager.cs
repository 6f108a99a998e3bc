using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

using Norreren.Logging;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.ConfigurationManager.MUP;

namespace Norreren.PELTERIA.CommunicationManager
{
    /// <summary>
    /// HTTP client of the PELTERIA server. Every call is a POST of an XML body to the server URL
    /// (which ends with '/') followed by the action name, with the PELTERIA user's credentials as
    /// HTTP Basic authentication. 401, 402 and 403 answers become AuthorizationFailedException,
    /// SubscriptionExpiredException and ForbiddenException; any other failure becomes
    /// PELTERIACommunicationException.
    /// </summary>
    public class PELTERIAHttpManager
    {
        private static ILogger log = LogManager.GetLogger("SyncEngine");

        private static ProxySettings m_proxySetting;

        public static ProxySettings ProxySetting
        {
            get { return m_proxySetting; }
            set { m_proxySetting = value; }
        }

        public bool SendConfigDataToMWare(string url, string userName, string password, string xmlData)
        {
            return Convert.ToBoolean(Post(url, "SendConfigData", userName, password, xmlData).Trim());
        }

        public void SendDataToMWare(string url, string userName, string password, string xmlData)
        {
            Post(url, "SendData", userName, password, xmlData);
        }

        public string ReceiveDataFromMWare(string url, string userName, string password, string xmlData)
        {
            return Post(url, "ReceiveData", userName, password, xmlData);
        }

        public DTOAccountStatusResponse AccountStatusRequest(string url, string userName, string password)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Post(url, "AccountStatus", userName, password, null));
            XmlElement root = doc.DocumentElement;

            DTOAccountStatusResponse response = new DTOAccountStatusResponse();
            response.PELTERIAAccountTypeName = GlobalUtils.GetAccountTypeName(root["PELTERIAAccountTypeName"].InnerText);
            response.PELTERIAPlusType = (PELTERIAPlusType)Enum.Parse(typeof(PELTERIAPlusType), root["PELTERIAPlusType"].InnerText, true);
            response.SecurityPurchased = GlobalUtils.GetSecurityPurchased(root["SecurityPurchased"].InnerText);
            response.IsAccountExistOnServer = Convert.ToBoolean(root["IsAccountExistOnServer"].InnerText);
            response.IsMobileDisabled = Convert.ToBoolean(root["IsMobileDisabled"].InnerText);
            return response;
        }

        public bool TestLoginRequest(string url, string userName, string password)
        {
            return Convert.ToBoolean(Post(url, "TestLogin", userName, password, null).Trim());
        }

        public bool ResetPasswordRequest(string url, string userName, string oldPassword, string newPassword)
        {
            return Convert.ToBoolean(Post(url, "ResetPassword", userName, oldPassword, newPassword).Trim());
        }

        private string Post(string url, string action, string userName, string password, string body)
        {
            log.Debug(string.Format("POST {0}{1} user:{2}", url, action, userName));
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + action);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Headers["Authorization"] = "Basic "
                    + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
                if (m_proxySetting != null)
                {
                    WebProxy proxy = new WebProxy(m_proxySetting.Address + ":" + m_proxySetting.Port);
                    if (m_proxySetting.AuthorizationRequired)
                    {
                        proxy.Credentials = new NetworkCredential(m_proxySetting.ProxyUserName,
                                                                  m_proxySetting.ProxyPassword.getDecryptedText());
                    }
                    request.Proxy = proxy;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body == null ? "" : body);
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                int status = response == null ? 0 : (int)response.StatusCode;
                if (status == 401)
                {
                    throw new AuthorizationFailedException(ex.Message);
                }
                if (status == 402)
                {
                    throw new SubscriptionExpiredException(ex.Message);
                }
                if (status == 403)
                {
                    throw new ForbiddenException(ex.Message);
                }
                throw new PELTERIACommunicationException(ex.Message);
            }
        }
    }
}
