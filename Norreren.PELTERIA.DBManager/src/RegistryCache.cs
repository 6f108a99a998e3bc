/*
 * Keeps in-memory lookup tables of PELTERIA records, one Hashtable per record kind, each keyed by
 * the record's ID. The add methods ignore null records and keep the first record stored for an ID,
 * so later duplicates are dropped. The get methods return null for unknown IDs. ClearTables
 * empties every table at once, which lets the same cache be refilled for a new pass.
 */
using System;
using System.Collections;
using Norreren.PELTERIA.DomainModel;

namespace Norreren.PELTERIA.DBManager
{
    public class RegistryCache
    {
        public RegistryCache()
        {                       
        }

        /// <summary>
        /// Each table maps a record ID to the matching PELTERIA domain object. The get methods cast
        /// on the way out, so a table must only hold its own record type.
        /// </summary>
        private Hashtable m_htContactsTable = new Hashtable();
        private Hashtable m_htActivitiesTable = new Hashtable();
        private Hashtable m_htNHistoryTable = new Hashtable();
        private Hashtable m_htEMailsTable = new Hashtable();
        private Hashtable m_htSecondaryContactsTable = new Hashtable();
      
        private Hashtable m_htOpportunitiesTable = new Hashtable();
        private Hashtable m_htOpportunityProductsTable = new Hashtable();
        

        /// <summary>
        /// Empties the tables but keeps the Hashtable instances, so references to the cache stay
        /// valid.
        /// </summary>
        public void ClearTables()
        {
            m_htContactsTable.Clear();
            m_htActivitiesTable.Clear();
            m_htNHistoryTable.Clear();
            m_htEMailsTable.Clear();
            m_htSecondaryContactsTable.Clear();
            m_htOpportunitiesTable.Clear();
            m_htOpportunityProductsTable.Clear();
            m_htSecondaryContactsTable.Clear();
        }       

        /// <summary>
        /// ContainsKey is checked before the cast, so a missing ID returns null rather than
        /// failing. The other getters follow the same pattern.
        /// </summary>
        public PELTERIAContact getPELTERIAContact(String contactGuid)
        {
            if (m_htContactsTable.ContainsKey(contactGuid))
            {
                return (PELTERIAContact)m_htContactsTable[contactGuid];
            }
            else
            {
                return null;
            }
        }

        public PELTERIAActivity getPELTERIAActivity(String activityGuid)
        {
            if (m_htActivitiesTable.ContainsKey(activityGuid))
            {
                return (PELTERIAActivity)m_htActivitiesTable[activityGuid];
            }
            else
            {
                return null;
            }
        }

        public PELTERIANoteHistory getPELTERIANoteHistory(String noteHistoryGuid)
        {
            if (m_htNHistoryTable.ContainsKey(noteHistoryGuid))
            {
                return (PELTERIANoteHistory)m_htNHistoryTable[noteHistoryGuid];
            }
            else
            {
                return null;
            }
        }

        public PELTERIAOpportunity getPELTERIAOpportunity(String oppGuid)
        {
            if (m_htOpportunitiesTable.ContainsKey(oppGuid))
            {
                return (PELTERIAOpportunity)m_htOpportunitiesTable[oppGuid];
            }
            else
            {
                return null;
            }
        }

        public PELTERIAOpportunityProduct getPELTERIAOpportunityProduct(String oppProductGuid)
        {
            if (m_htOpportunityProductsTable.ContainsKey(oppProductGuid))
            {
                return (PELTERIAOpportunityProduct)m_htOpportunityProductsTable[oppProductGuid];
            }
            else
            {
                return null;
            }
        }

        public PELTERIASecondaryContact getPELTERIASecondaryContact(string secondaryContactGuid)
        {
            if (m_htSecondaryContactsTable.ContainsKey(secondaryContactGuid))
            {
                return (PELTERIASecondaryContact)m_htSecondaryContactsTable[secondaryContactGuid];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A record whose ID is already present is silently ignored, not replaced. Callers cannot
        /// refresh an entry without calling ClearTables first. The other typed add methods behave
        /// the same way.
        /// </summary>
        public void addPELTERIAContact(PELTERIAContact pelteriaContact)
        {
            if (pelteriaContact != null && !m_htContactsTable.ContainsKey(pelteriaContact.ID))
            {
                m_htContactsTable.Add(pelteriaContact.ID, pelteriaContact);
            }
        }

        public void addPELTERIAActivity(PELTERIAActivity pelteriaActivity)
        {
            if (pelteriaActivity != null && !m_htActivitiesTable.ContainsKey(pelteriaActivity.ID))
            {
                m_htActivitiesTable.Add(pelteriaActivity.ID, pelteriaActivity);
            }
        }

        public void addPELTERIANoteHistory(PELTERIANoteHistory pelteriaNoteHistory)
        {
            if (pelteriaNoteHistory != null && !m_htNHistoryTable.ContainsKey(pelteriaNoteHistory.ID))
            {
                m_htNHistoryTable.Add(pelteriaNoteHistory.ID, pelteriaNoteHistory);
            }
        }

        public void addPELTERIAOpportunity(PELTERIAOpportunity pelteriaOpportunity)
        {
            if (pelteriaOpportunity != null && !m_htOpportunitiesTable.ContainsKey(pelteriaOpportunity.ID))
            {
                m_htOpportunitiesTable.Add(pelteriaOpportunity.ID, pelteriaOpportunity);
            }
        }

        public void addPELTERIAOpportunityProduct(PELTERIAOpportunityProduct pelteriaOpportunityProduct)
        {
            if (pelteriaOpportunityProduct != null && !m_htOpportunityProductsTable.ContainsKey(pelteriaOpportunityProduct.ID))
            {
                m_htOpportunityProductsTable.Add(pelteriaOpportunityProduct.ID, pelteriaOpportunityProduct);
            }
        }

        /// <summary>
        /// Has no ContainsKey check. A duplicate ID instead makes Hashtable.Add throw, and the
        /// empty catch discards that exception. The result is the same first-wins behaviour, and
        /// any other failure during Add is swallowed as well.
        /// </summary>
        public void addPELTERIASecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact)
        {
            try
            {
                if (pelteriaSecondaryContact != null)
                {
                    m_htSecondaryContactsTable.Add(pelteriaSecondaryContact.ID, pelteriaSecondaryContact);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
