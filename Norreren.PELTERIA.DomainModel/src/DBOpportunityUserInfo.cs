using System;
using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{

	/// <summary>
	/// Data object that has Info contained in the dbOwners table.
	/// Description: dbOwners table contains the information regarding the several users present in Microsoft CRM server.
	/// And this class will be used to hold information for a single record.
	/// </summary>
	[XmlType("OpportunityUserInfo")]
	public class DBOpportunityUserInfo
	{
		string m_dbUserName = ""; //Microsoft CRM server's user name
		string m_id = "";

		/// <summary>
		/// Initializes variables
		/// </summary>
		public DBOpportunityUserInfo()
		{
			this.m_dbUserName = "";

			this.m_id = "";
		}

		#region Properties
		/// <summary>
		/// returns the full name of the user who was assigned an activity. This name in database corresponds to the field name as Regarding
		/// </summary>
		public string UserName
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

		[XmlElement("UserId")]
		public string UserID
		{
			get
			{
				return m_id;
			}

			set
			{
				m_id = value;
			}
		}
		#endregion


		/// <summary>
		/// Displays user name when control requests for string object of this instance.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.UserName;
		}


		/// <summary>
		/// Compares the user info based on the unique id of this object.
		/// </summary>
		/// <param name="searchDBUserInfo"></param>
		/// <returns></returns>
		public override bool Equals(object searchDBUserInfo)
		{
			if (searchDBUserInfo == null)
				return false;

			try
			{
				DBOpportunityUserInfo udui = (DBOpportunityUserInfo)searchDBUserInfo;

				// Users are equal when their UserIDs match; a wrong type is caught and gives
				// false, and a null UserID on this side throws outside the cast.
				if (this.UserID.Equals(udui.UserID))
					return true;

				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The hash code is based on reference identity, not on UserID.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

	}
}
