/*
 * Holds a contact as a hashtable-backed entity from PELTERIAEntity, plus five child arrays:
 * activities, notes/history, emails, secondary contacts and opportunities. The arrays are set from
 * outside through their properties. HasChildren and getSize look only at the activity,
 * note/history, opportunity and secondary-contact arrays. Dispose drops all five references before
 * the base class runs its own disposal.
 */
using System;
using System.Collections;

using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Summary description for ContactProperties.
	/// </summary>
	public class PELTERIAContact: PELTERIAEntity
	{
		private PELTERIAActivity[] m_activityList;
		private PELTERIANoteHistory[] m_NHistoryList;
		private PELTERIAEmail[] m_emailList;
		private PELTERIASecondaryContact[] m_secondaryContactsList;
		private PELTERIAOpportunity[] m_opportunityList;

		public PELTERIAContact(){}

		/// <summary>
		/// Contact Constructor
		/// </summary>
		/// <param name="ht"></param>
		public PELTERIAContact(System.Collections.Hashtable ht):base(ht)
		{
		

		}


		#region Dispose Pattern implementation

		/// <summary>
		/// References are cleared only on an explicit dispose (disposing true), but base.Dispose
		/// runs in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				m_activityList = null;
				m_NHistoryList = null;
				m_emailList = null;
				m_secondaryContactsList = null;
		        m_opportunityList = null;

			}
			base.Dispose(disposing);
		}

		#endregion Dispose Pattern implementation



		#region Properties

		public PELTERIAActivity[] ActivityList
		{
			get
			{
				return m_activityList;
			}

			set
			{
				m_activityList = value;
			}

		}

		public PELTERIAEmail[] EmailList
		{
			get
			{
				return m_emailList;
			}

			set
			{
				m_emailList = value;
			}
		}
		public PELTERIANoteHistory[] NHistoryList
		{
			get
			{
				return m_NHistoryList;
			}

			set
			{
				m_NHistoryList = value;
			}
		}

		public PELTERIAOpportunity[] OpportunityList
		{
			get
			{
				return m_opportunityList;
			}
			set
			{
				m_opportunityList = value;
			}
		}
		public PELTERIASecondaryContact[] SecondaryContactsList
		{
			get
			{
				return m_secondaryContactsList;
			}

			set
			{
				m_secondaryContactsList = value;
			}
		}

		/// <summary>
		/// The flag lives in the shared property hashtable rather than in a field, so it travels
		/// with the other values. A missing key reads as false. The setter stores the bool itself,
		/// not its string form as put does. Remove before Add is needed because Hashtable.Add
		/// throws on a key that already exists.
		/// </summary>
		public bool IsCreatedByPELTERIA
		{
			get
			{
				object oValue = this.Properties["IsCreatedByPELTERIA"];

				if (oValue != null)
				{
					return Convert.ToBoolean(oValue);
				}
				else
					return false;

			}

			set
			{
				// Remove if this key exists.
				if (this.Properties.ContainsKey("IsCreatedByPELTERIA"))
					this.Properties.Remove("IsCreatedByPELTERIA");

				this.Properties.Add("IsCreatedByPELTERIA", value);
			}
		}
		#endregion Properties


		#region Public methods
		/// <summary>
		/// Returns true at the first non-null, non-empty array in the order shown; null and empty
		/// arrays count as no children.
		/// </summary>
		public bool HasChildren()
		{
			if(m_activityList != null && m_activityList.Length > 0)
				return true;
			else if(m_NHistoryList != null && m_NHistoryList.Length > 0)
				return true;
			else if (m_opportunityList != null && m_opportunityList.Length > 0) 
				return true;
			else if (m_secondaryContactsList != null && m_secondaryContactsList.Length > 0) 
				return true;
			return false;
		}

		/// <summary>
		/// Starts from the base total, which sums the string lengths of all property values, and
		/// then adds each child's own getSize. Null arrays are skipped. For example, a base of 120
		/// with two notes of 30 and 40 and no other children gives 190.
		/// </summary>
		public override int getSize()
		{
			int iLen = base.getSize();

			if (NHistoryList != null)
			{
				for (int i=0; i<NHistoryList.Length; i++)
				{
					iLen += NHistoryList[i].getSize();
				}
			}
			
			if (ActivityList != null)
			{
				for (int i=0; i<ActivityList.Length; i++)
				{
					iLen += ActivityList[i].getSize();
				}
			}
			
			if (OpportunityList != null)
			{
				for (int i=0; i<OpportunityList.Length; i++)
				{
					iLen += OpportunityList[i].getSize();
				}
			}
			if (SecondaryContactsList != null)
			{               
               for (int i=0; i<SecondaryContactsList.Length; i++)
				{
					iLen += SecondaryContactsList[i].getSize();
				}
			}
			return iLen;
		}
		#endregion
	}
}
