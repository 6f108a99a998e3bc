/*
 * Pairs a contact id with an opportunity id as plain strings, set together through the
 * two-argument constructor or singly through the properties, whose getters return the stored value
 * unchanged.
 */
using System;
using Norreren.Logging;
using System.Data.SqlClient;
using FirebirdSql.Data.FirebirdClient;
using Norreren.PELTERIA.Shared;
using System.Data.OleDb;

namespace Norreren.PELTERIA.DBSyncLog
{
    public class PELTERIATempOppProduct
    {
        private string m_contactId = "";
        private string m_oppId = "";

        public PELTERIATempOppProduct()
        {
    
        }

        /// <summary>
        /// Arguments are stored as given, so a null passed here replaces the empty-string default.
        /// </summary>
        public PELTERIATempOppProduct(string contactId,string oppId)
        {    
            m_oppId = oppId;
            m_contactId = contactId;
        }
      
        public String ContactId
        {
            get
            {
                return m_contactId;
            }
            set
            {
                m_contactId = value;
            }
        }

        public String OpportunityId
        {
            get
            {
                return m_oppId;
            }
            set
            {
                m_oppId = value;
            }
        }

    } //END OF CLASS
}
