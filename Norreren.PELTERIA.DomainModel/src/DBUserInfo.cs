/*
 * Holds a user name and user id pair that serializes to XML as a UserInfo element, with the id
 * written under the UserId element. Two instances are equal when their ids are equal, and the text
 * form is the user name.
 */
using System;
using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{
	[XmlType("UserInfo")]
	public class DBUserInfo
	{
		#region Fields

		private string m_dbUserName;
		private string m_id;
		#endregion

		#region Constructors
		public DBUserInfo()
		{
			this.m_dbUserName = "";
			this.m_id = "";
		}
		#endregion

		#region Properties

		public string UserName
		{
			get { return m_dbUserName; }
			set { m_dbUserName = value; }
		}
		
		[XmlElement("UserId")]
		public string UserID
		{
			get { return m_id; }
			set { m_id = value; }
		}
		#endregion
		#region Public Methods

		public override string ToString()
		{
			return UserName;
		}

		/// <summary>
		/// Any argument that is not a DBUserInfo fails the cast and returns false, and a null
		/// UserID on this instance also ends in the catch and returns false.
		/// </summary>
		public override bool Equals(object searchDBUserInfo)
		{
			if (searchDBUserInfo == null) 
			{ 
				return false; 
			} 

			try
			{ 
				DBUserInfo dbUserInfo = (DBUserInfo)searchDBUserInfo; 
				// If any of the important attributes are not equal, then return false.  
				// Otherwise return true. 
				if (UserID.Equals (dbUserInfo.UserID))
					return true;
				else
					return false;
			} 
			catch (Exception)
			{ 
				return false; 
			} 
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		#endregion
	}
}
