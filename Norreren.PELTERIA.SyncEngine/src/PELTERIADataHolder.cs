/*
 * Holds one batch of contacts together with leftover counters and account flags, and computes
 * counts and summed sizes over the contacts and the activity, note-history, opportunity and
 * secondary-contact arrays each contact carries. Every count and size method reads through
 * ContactsList, so a missing list behaves as an empty batch rather than throwing. Activity,
 * note-history and opportunity counts are distinct by ID, while secondary-contact counts and all
 * sizes add up every element, repeats included. The remaining-count values come only from the full
 * constructor and are handed back unchanged.
 */
using System;
using Norreren.PELTERIA.DomainModel;
using System.Collections;
using Norreren.PELTERIA.Shared;
namespace Norreren.PELTERIA.SyncEngine
{
    public class PELTERIADataHolder
    {
        private PELTERIAContact[] m_contactsList;
        private bool m_flush;
        private int m_remainingContacts;
        private int m_remainingActivities;
        private int m_remainingNH;
        private int m_remainingOpportunities;
        private int m_remainingSecondaryContacts;
        /// <summary>
        /// Applies when the parameterless constructor is used; the full constructor overwrites it
        /// with its argument.
        /// </summary>
        private AccountTypeName m_accTypeName = AccountTypeName.Test;
        private bool m_securityPurchased;
        private bool m_isSetForSendAllData;

        /// <summary>
        /// Leaves every remaining-count at zero and both flags false, with the contact list null
        /// until ContactsList is first read or set.
        /// </summary>
        public PELTERIADataHolder() { }

        public PELTERIADataHolder(PELTERIAContact[] contactList, bool isFlush,
            int remainingContacts, int remainingActivities, int remainingNH,AccountTypeName accTypeName, bool securityPurchased, int remainingOpps, int remainingSecondaryContacts, bool isSetForSendAllData)
        {
            // The caller's array is kept by reference, so changes the caller makes to its elements
            // later show up in every count and size computed here.
            m_contactsList = contactList;
			m_flush = isFlush;
            m_remainingContacts = remainingContacts;
            m_remainingActivities = remainingActivities;
            m_remainingNH = remainingNH;
            m_remainingOpportunities = remainingOpps;
            m_remainingSecondaryContacts = remainingSecondaryContacts;
            m_accTypeName = accTypeName;
            m_securityPurchased = securityPurchased;
            m_isSetForSendAllData = isSetForSendAllData;
        }

        public PELTERIAContact [] ContactsList
        {
            get
            {
                // Lazily swaps null for an empty array, also after the setter assigns null, so
                // every loop over ContactsList runs zero times instead of failing.
                if (m_contactsList == null)
                {   
                    m_contactsList = new PELTERIAContact[0];
                }
                return m_contactsList;
            }
            set
            {
                m_contactsList = value;
            }
        }

        public bool Flush
        {
            get
            {
                return m_flush;
            }
            set
            {
                m_flush = value;
            }
        }

        public int GetContactsCount()
        {
            return ContactsList.Length;
        }

        /// <summary>
        /// Counts activities across all contacts by distinct ID, collecting IDs in an ArrayList
        /// whose Contains is a linear scan, so the cost grows with the square of the total number
        /// of activities.
        /// </summary>
        public int GetActivitiesCount()
        {
            int activityCount = 0;
            ArrayList contactuniqueids = new ArrayList();
            for (int i = 0; i < ContactsList.Length; i++)
            {
                PELTERIAContact contact = ContactsList[i];
                if (contact.ActivityList != null)
                {
                    for (int j = 0; j < contact.ActivityList.Length; j++)
                    {
                        // An ID is added when not yet seen, but an empty ID is added every time;
                        // for IDs "A", "A", "", "" the count is 3: "A" once plus both empties.
                        if (!(contactuniqueids.Contains(contact.ActivityList[j].ID)) || (contact.ActivityList[j].ID == string.Empty))
                            contactuniqueids.Add(contact.ActivityList[j].ID);
                    }
                }

            }
            activityCount = contactuniqueids.Count;
            return activityCount;
        }

        /// <summary>
        /// Same distinct-ID rule as activities, applied to note histories: repeated non-empty IDs
        /// count once and each empty ID counts separately.
        /// </summary>
        public int GetNHistoriesCount()
        {            
            int NHistoryCount = 0;
            ArrayList contactuniqueids = new ArrayList();
            for (int i = 0; i < ContactsList.Length; i++)
            {
                PELTERIAContact contact = ContactsList[i];
                if (contact.NHistoryList != null)
                {
                    for (int j = 0; j < contact.NHistoryList.Length; j++)
                    {
                        if (!(contactuniqueids.Contains(contact.NHistoryList[j].ID)) || (contact.NHistoryList[j].ID == string.Empty))
                            contactuniqueids.Add(contact.NHistoryList[j].ID);
                    }
                }
            }
            NHistoryCount = contactuniqueids.Count;
            return NHistoryCount;
        }

        /// <summary>
        /// Same distinct-ID rule again for opportunities, so an opportunity linked to two contacts
        /// with one ID counts as one.
        /// </summary>
        public int GetOpportunitiesCount()
        {
            int oppcount = 0;
            ArrayList contactuniqueids = new ArrayList();
            for (int i = 0; i < ContactsList.Length; i++)
            {
                PELTERIAContact contact = ContactsList[i];
                if (contact.OpportunityList != null)
                {
                    for (int j = 0; j < contact.OpportunityList.Length; j++)
                    {
                        if (!(contactuniqueids.Contains(contact.OpportunityList[j].ID)) || (contact.OpportunityList[j].ID == string.Empty))
                            contactuniqueids.Add(contact.OpportunityList[j].ID);
                    }
                }
            }
            oppcount = contactuniqueids.Count;
            return oppcount;
        }

        /// <summary>
        /// Unlike the three counts above there is no ID check here; every secondary contact of
        /// every contact is added, so one shared twice counts twice.
        /// </summary>
        public int GetSecondaryContactsCount()
        {
            int totCount = 0;
            foreach (PELTERIAContact contactObj in ContactsList)
            {
                if (contactObj.SecondaryContactsList != null)
                {
                    totCount += contactObj.SecondaryContactsList.Length;
                }
            }
            return totCount;
        }

        /// <summary>
        /// Adds up each contact's own getSize result; what that covers is decided by
        /// PELTERIAContact.
        /// </summary>
        public int GetContactsSize()
        {
            int actualSize = 0;
            foreach (PELTERIAContact contactObj in ContactsList)
            {
                actualSize +=  contactObj.getSize();
            }
            return actualSize;
        }

        /// <summary>
        /// Sums every activity's getSize with no de-duplication, so an activity repeated under two
        /// contacts is sized twice even though GetActivitiesCount counts it once.
        /// </summary>
        public int GetActivitiesSize()
        {
            int actualSize = 0;
            foreach (PELTERIAContact contactObj in ContactsList)
            {
                if (contactObj.ActivityList != null)
                {
                    foreach (PELTERIAActivity activityObj in contactObj.ActivityList)
                    {
                        actualSize += activityObj.getSize();
                    }
                }
            }
            return actualSize;
        }

        public int GetNHistoriesSize()
        {
            int actualSize = 0;
            foreach (PELTERIAContact contactObj in ContactsList)
            {
                if (contactObj.NHistoryList != null)
                {
                    foreach (PELTERIANoteHistory nhObj in contactObj.NHistoryList)
                    {
                        actualSize += nhObj.getSize();
                    }
                }
            }
            return actualSize;
        }

        public int GetOpportunitiesSize()
        {
            int actualSize = 0;
            foreach (PELTERIAContact contactObj in ContactsList)
            {
                if (contactObj.OpportunityList != null)
                {
                    foreach (PELTERIAOpportunity oppObj in contactObj.OpportunityList)
                    {
                        actualSize += oppObj.getSize();
                    }
                }
            }
            return actualSize;
        }

        public int GetSecondaryContactsSize()
        {
            int actualSize = 0;
            foreach (PELTERIAContact contactObj in ContactsList)
            {
                if (contactObj.SecondaryContactsList != null)
                {
                    foreach (PELTERIASecondaryContact nhObj in contactObj.SecondaryContactsList)
                    {
                        actualSize += nhObj.getSize();
                    }
                }
            }
            return actualSize;
        
        }
        /// <summary>
        /// Builds a table keyed by activity ID where the first activity seen for an ID wins and
        /// later ones are dropped.
        /// </summary>
        public Hashtable getAllActivitiesFromContacts()
        {
            Hashtable hashAct = new Hashtable();
            foreach (PELTERIAContact contactObj in ContactsList)
            {
                if (contactObj.ActivityList != null)
                {
                    foreach (PELTERIAActivity activityObj in contactObj.ActivityList)
                    {
                        // Unlike GetActivitiesCount, empty IDs get no special treatment here; for
                        // IDs "A", "", "" the count is 3 but this table holds 2 entries.
                        if (!hashAct.ContainsKey(activityObj.ID))
                        {
                            hashAct.Add(activityObj.ID, activityObj);
                        }
                    }
                }
            }
            return hashAct;
        }

        /// <summary>
        /// There is no setter for this or the other remaining counts, so they read zero unless the
        /// full constructor supplied them.
        /// </summary>
        public int GetRemainingContactsCount()
        {
            return this.m_remainingContacts;
        }

        public int GetRemainingActivitiesCount()
        {            
            return this.m_remainingActivities;
        }

        public int GetRemainingNHCount()
        {
            return this.m_remainingNH;
        }

        public int GetRemainingOpportunitiesCount()
        {
            return this.m_remainingOpportunities;
        }
        
        public int GetRemainingSecondaryContactsCount()
        {
            return this.m_remainingSecondaryContacts;
        }
        
        public AccountTypeName AccountTypeName
        {
            get { return m_accTypeName; }
            set { m_accTypeName = value; }
        }

        public bool SecurityPurchased
        {
            get { return m_securityPurchased; }
            set { m_securityPurchased = value; }
        }

        public bool IsSetForSendAllData
        {
            get { return m_isSetForSendAllData; }
            set { m_isSetForSendAllData = value; }
        }
    }
}
