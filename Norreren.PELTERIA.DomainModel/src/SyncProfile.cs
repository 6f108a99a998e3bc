using System;
using System.Collections;
using System.Xml.Serialization;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// A named sync filter that users of a database can share. The element names
	/// FilterActivitesStartDate and PELTERIAActivityType are the ones ProfileLoader reads.
	/// </summary>
	public class SyncProfile : SyncFilter, ISyncFilter, IHHCNode
	{
		#region Fields
		private string m_name = "";
		private bool m_syncActivities;
		private PELTERIAActivityType[] m_activityTypesToSync = new PELTERIAActivityType[0];
		private PELTERIAFieldInfo[] m_fieldInfoList;
		private PELTERIAOpportunityFieldInfo[] m_opportunityFieldInfoList;
		private DateTime m_filterActivitiesStartDate;
		#endregion

		public SyncProfile()
		{
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Copies the profile; the arrays are shared with the original.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		#region IHHCNode Members
		[XmlIgnore]
		public PELTERIANodeType NodeType
		{
			get { return PELTERIANodeType.Profile; }
		}

		[XmlIgnore]
		public string NodeText
		{
			get { return this.Name; }
		}
		#endregion

		#region ISyncFilter Members
		public bool SyncActivities
		{
			get { return m_syncActivities; }
			set { m_syncActivities = value; }
		}

		[XmlArray("PELTERIAActivityType")]
		public PELTERIAActivityType[] ActivityTypesToSync
		{
			get { return m_activityTypesToSync; }
			set { m_activityTypesToSync = value; }
		}

		public PELTERIAFieldInfo[] FieldInfoList
		{
			get { return m_fieldInfoList; }
			set { m_fieldInfoList = value; }
		}

		public PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList
		{
			get { return m_opportunityFieldInfoList; }
			set { m_opportunityFieldInfoList = value; }
		}

		[XmlElement("FilterActivitesStartDate")]
		public DateTime FilterActivitiesStartDate
		{
			get { return m_filterActivitiesStartDate; }
			set { m_filterActivitiesStartDate = value; }
		}
		#endregion
	}

	/// <summary>
	/// The profiles of a database, in order; also a list control's data source.
	/// </summary>
	public class SyncProfilesList : CollectionBase
	{
		public SyncProfilesList()
		{
		}

		public SyncProfile this[int index]
		{
			get { return (SyncProfile)List[index]; }
			set { List[index] = value; }
		}

		public int Add(SyncProfile syncProfile)
		{
			return List.Add(syncProfile);
		}
	}
}
