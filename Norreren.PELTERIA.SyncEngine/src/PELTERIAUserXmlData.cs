/*
 * Carries one user's XML payload alongside the endpoint URL, user name and password, a message ID,
 * a sync mode and a database user and database name, all as plain strings with no checks or
 * derived values. The [Serializable] attribute makes every one of these fields, the password
 * included, part of the serialized form. Every property simply stores or returns its backing
 * field.
 */
using System;

namespace Norreren.PELTERIA.SyncEngine
{
    #region PELTERIAUserXmlData
    //Created class to accomodate message id and sync mode
    [Serializable]
    public class PELTERIAUserXmlData
    {
        private string m_userXmlData;
        private string m_pelteriaUrl;
        private string m_pelteriaUserName;
        private string m_pelteriaPassword;
        private string m_messageID;
        private string m_syncMode;
        private string m_dbUserName;
        private string m_databaseName;
        /// <summary>
        /// All properties start as null until a caller assigns them through the setters.
        /// </summary>
        public PELTERIAUserXmlData() { }
        /// <summary>
        /// Holds whatever XML text the caller supplies; nothing here parses or validates it.
        /// </summary>
        public string UserXmlData
        {
            get
            {
                return m_userXmlData;
            }
            set
            {
                m_userXmlData = value;
            }
        }
        public string URL
        {
            get
            {
                return m_pelteriaUrl;
            }
            set
            {
                m_pelteriaUrl = value;
            }
        }
        public string UserName
        {
            get
            {
                return m_pelteriaUserName;
            }
            set
            {
                m_pelteriaUserName = value;
            }
        }
        public string UserPassword
        {
            get
            {
                return m_pelteriaPassword;
            }
            set
            {
                m_pelteriaPassword = value;
            }
        }

        public string MessageID
        {       
              get
                {
                         return m_messageID;
                }   
                set
                {
                        m_messageID = value;
                 }
          }

        /// <summary>
        /// The mode is stored as free text, so any string is accepted and interpreting it is left
        /// to whoever reads the property.
        /// </summary>
        public string ExecuteSyncMode
        {       
              get
                {
                          return m_syncMode;
                }   
                set
                {
                        m_syncMode = value;
                 }
          }

          public string DBUserName
        {       
              get
                {
                         return m_dbUserName;
                }   
                set
                {
                        m_dbUserName = value;
                 }
          }

        public string DatabaseName
        {       
              get
                {
                          return m_databaseName;
                }   
                set
                {
                        m_databaseName = value;
                 }
          }
    }
    #endregion
}
