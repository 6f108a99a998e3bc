using System;
using System.Collections;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Data object that has Info contained in the dbOwners table.
	/// Description: dbOwners table contains the information regarding the several groups present in crm.
	/// And this class will be used to hold information for a single record.
	/// </summary>
	public class PELTERIAGroup : DomainObject
	{
		private ArrayList m_subGroupsList = null;

		private string m_groupName = "";
		private string m_description = "";

		public PELTERIAGroup(){}

		#region Dispose Pattern implementation

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				m_subGroupsList = null;
				
			}
			base.Dispose(disposing);
		}

		#endregion Dispose Pattern implementation

		#region Properties

		public string Name
		{
			get
			{
				return m_groupName;

			}
			set
			{
				m_groupName = value;

			}

		}

		public string Description
		{
			get
			{
				return m_description;
			}
			set
			{
				m_description = value;

			}
		}


		public ArrayList SubGroupList
		{
			get
			{
				return m_subGroupsList;
			}
			set
			{
				m_subGroupsList = value;
			}
		}
		#endregion Properties

		#region public methods

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Two groups are equal when their IDs match; a non-PELTERIAGroup argument makes the cast throw,
		/// which is caught and gives false.
		/// </summary>
		public override bool Equals(object oPELTERIAGroup)
		{
			if (oPELTERIAGroup == null)
				return false;

			try
			{
				PELTERIAGroup hg = (PELTERIAGroup) oPELTERIAGroup;

				if (this.ID.Equals(hg.ID))
					return true;

				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The hash code is based on ID, so groups that are equal land in the same hash
		/// bucket.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ID == null ? 0 : this.ID.GetHashCode ();
		}

		#endregion public methods

	}
}
