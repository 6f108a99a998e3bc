using System;
using System.Collections;
using System.Xml;
using Norreren.Logging;

namespace Norreren.PELTERIA.DBManager.GMSDK
{
    /// <summary>
    /// Builds XML command messages for the CRM API. Login state and session ID are static, so they
    /// are shared across all instances in the process.
    /// </summary>
    public class GMAPIProxy
    {
        private string m_executionResult = "";

        #region constructors
        public GMAPIProxy()
        {

        }
        #endregion

        /// <summary>
        /// Builds a &lt;GMAPI&gt; document whose root "call" attribute holds the command name,
        /// attributes on the root and one &lt;data name="..."&gt; child per data entry. The
        /// document is not sent or returned; the result is always null.
        /// </summary>
        public string Execute(GMCommand command)
        {
            string sName, sValue;

            // Create the XML - the command information is stored in
            // an instance of the GMCommand object, simply loop over
            // the command, attributes and data values, writing the
            // appropriate XML as we go.


            XmlDocument xmlDoc = new XmlDocument();
            XmlElement elRoot;
            xmlDoc.LoadXml("<GMAPI/>");

            elRoot = xmlDoc.DocumentElement;

            // Save the command name in the call attribute on the
            // root node.
            elRoot.SetAttribute("call", command.Name); 

            // -1 means no session, so the SessionID attribute is left off, as in LoadBDE and
            // Login.
            if (command.SessionID != -1)
            {
                elRoot.SetAttribute("SessionID", command.SessionID.ToString());
            }

            // Hashtable order is not defined, so attribute and data order in the XML can vary
            // between runs.
            IDictionaryEnumerator attrib = command.Attributes.GetEnumerator();
            while (attrib.MoveNext())
            {
                sName  = (string)attrib.Key;
                sValue = (string)attrib.Value;
                if (sValue != null && sValue.Length > 0)
                {
                    // Only add valid attributes, ignore all others.
                    elRoot.SetAttribute(sName, sValue);
                }
            }

            IDictionaryEnumerator data = command.Data.GetEnumerator();
            while (data.MoveNext())
            {
                sName = (string)data.Key;
                sValue = (string)data.Value;
                if (sValue != null && sValue.Length > 0)
                {
                    // Only add valid values, ignore all others.
                    helpAddDataNode(sName, sValue, elRoot);
                }
            }

            // Value is applied last: setting InnerText replaces all children, so any data elements
            // added above are removed when Value is non-empty.
            if (command.Value != null && command.Value.Length > 0)
            {
                // set the element's text value.
                elRoot.InnerText = command.Value;
            }

            return null;
        }

        /// <summary>
        /// Appends &lt;data name="sName"&gt;sValue&lt;/data&gt; to elParent; the text is escaped by
        /// XmlElement.
        /// </summary>
        private void helpAddDataNode(string sName, string sValue, XmlElement elParent)
        {
            // Add the data element.
            XmlElement elData = elParent.OwnerDocument.CreateElement("data");

            // Create the name attribute and set its value.
            elData.SetAttribute("name", sName);
         
            // Set the text of the node.
            elData.InnerText = sValue;

            // Append the data element to the parent.
            elParent.AppendChild(elData);
        }

        /// <summary>
        /// Sends LoadBDE the first time and Login after that, chosen by the static IsBDELoaded
        /// flag. Any exception is rethrown as PELTERIAInvalidLogonException carrying the original
        /// message.
        /// </summary>
        public bool LogOn( string sUserName ,  string sUserPassword ,  string sSysDir ,  string sGoldDir ,  string sComDir ,  string sSqlUser , string sSqlPassword)
        {
            bool logged = false;
            
            try
            {
                if (!IsBDELoaded)
                {
                    logged =  LoadBDE(sUserName,sUserPassword,sSysDir,sGoldDir,sComDir,sSqlUser,sSqlPassword);
                }
                else
                {
                    logged = LoginUser( sUserName,  sUserPassword,  sComDir,  sSqlUser,  sSqlPassword);
                }
            }
            catch (Exception ex)
            {
                throw new PELTERIAInvalidLogonException("GoldMine Logon failed! Exception is: " + ex.Message);
            }
            return logged;

        }
        /// <summary>
        /// Builds the GMAPI LoadBDE command which 
        /// inits the BDE engine and performs the first logon for the database.
        /// </summary>
        /// <param name="sUserName"> The GoldMine user name. </param>
        /// <param name="sUserPassword"> The GoldMine user password. </param>
        /// <param name="sSysDir"> GoldMine system directory. </param>
        /// <param name="sGoldDir"> Gold directory. </param>
        /// <param name="sComDir"> commom directory.</param>
        /// <param name="sSqlUser"> SQL user name. </param>
        /// <param name="sSqlPassword"> SQL password. </param>
        private bool LoadBDE( string sUserName ,  string sUserPassword ,  string sSysDir ,  string sGoldDir ,  string sComDir ,  string sSqlUser , string sSqlPassword )
        {
            // Set to true once the command has been executed; exceptions are swallowed and leave
            // it false.
            bool loaded= false;
            try
            {
                gmCommand = new GMCommand("LoadBDE");
                gmCommand.AddCommandData("User", sUserName);
                gmCommand.AddCommandData("Password", sUserPassword);
                gmCommand.AddCommandData("SysDir", sSysDir);
                gmCommand.AddCommandData("GoldDir", sGoldDir);
                gmCommand.AddCommandData("ComDir", sComDir); 
                gmCommand.AddCommandData("SQLUser", sSqlUser);
                gmCommand.AddCommandData("SQLPassword", sSqlPassword);
                // Keeps only the latest result; each command overwrites the one before it.
                m_executionResult = Execute(gmCommand);
                loaded = true;
                
            }
            catch (Exception)
            {
                //handle gracefully
            }

            return loaded;
        }

        /// <summary>
        /// Builds the GMAPI Login command which 
        /// performs the logon of the user.
        /// </summary>
        /// <param name="sUserName"> The GoldMine user name. </param>
        /// <param name="sUserPassword"> The GoldMine user password. </param>
        /// <param name="sComDir"> commom directory.</param>
        /// <param name="sSqlUser"> SQL user name. </param>
        /// <param name="sSqlPassword"> SQL password. </param>
        private bool LoginUser( string sUserName ,  string sUserPassword ,  string sComDir ,  string sSqlUser , string sSqlPassword )
        {
            // Set to true once the command has been executed; stays false if an exception occurs.
            bool logged= false;
            try
            {
                gmCommand = new GMCommand("Login");
                gmCommand.AddCommandData("User", sUserName);
                gmCommand.AddCommandData("Password", sUserPassword);
                gmCommand.AddCommandData("ComDir", sComDir); 
                gmCommand.AddCommandData("SQLUser", sSqlUser);
                gmCommand.AddCommandData("SQLPassword", sSqlPassword);
                m_executionResult = Execute(gmCommand);
                logged = true;
                
            }
            catch (Exception)
            {
                //handle gracefully
            }

            return logged;
        }

        /// <summary>
        /// Builds the GMAPI Logout command which 
        /// performs the logout of the user.
        /// </summary>
        public void LogoutUser()
        {
            try
            {
                // Uses the static SessionID, which starts at -1 and is never changed here, so the
                // session attribute is omitted.
                gmCommand = new GMCommand("Logout",SessionID);

                m_executionResult = Execute(gmCommand);
                
            }
            catch (Exception)
            {
                //handle gracefully
            }
        }

        /// <summary>
        /// Builds the GMAPI UnloadBDE command which 
        /// releases the BDE resource.
        /// </summary>
        public void Release()
        {
            try
            {
                gmCommand = new GMCommand("UnloadBDE",SessionID);
                
               m_executionResult = Execute(gmCommand);
                
            }
            catch (Exception)
            {
                //handle gracefully
            }
        }

        /// <summary>
        /// Public and static: shared by every proxy in the process and writable from outside this
        /// class.
        /// </summary>
        public static bool IsLoggedOn = false;
        private static bool IsBDELoaded = false;

        private GMCommand gmCommand;
        /// <summary>
        /// -1 means no session; GMCommand uses the same value.
        /// </summary>
        private static int SessionID = -1;
    }
}
