/*
 * Carries proxy connection settings as public fields. One constructor gives an all-off default and
 * the other takes every value, wrapping the plain password string in a Password object.
 */
using System.Windows.Forms;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.ConfigurationManager.MUP
{
    public class ProxySettings
    {
        public bool Enabled;
        public string Address;
        /// <summary>
        /// The port is kept as the text given, with no parsing or range check here.
        /// </summary>
        public string Port;
        public bool AuthorizationRequired;
        public string ProxyUserName;
        public Password ProxyPassword;
        public HttpProtocolVersion ProtocolVersion;
        public ProxySettings() 
        {

            // Defaults are proxy off, no authorization, empty address, port and user name, and
            // HTTP 1.0.
            Enabled = false;
            Address = "";
            Port = "";
            AuthorizationRequired = false;
            ProxyUserName = "";
            ProxyPassword = new Password("");
            ProtocolVersion = HttpProtocolVersion.Version10;
        }

        public ProxySettings(bool isEnabled, string address, string port, bool isAuthorizationRequired, string userName, string pwd, HttpProtocolVersion ver)
        {

            Enabled = isEnabled;
            Address = address;
            Port = port;
            AuthorizationRequired = isAuthorizationRequired;
            ProxyUserName = userName;
            ProxyPassword = new Password(pwd);
            ProtocolVersion = ver;
        }


    }
}
