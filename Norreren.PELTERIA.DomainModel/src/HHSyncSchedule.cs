using System;
using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// How often the handheld syncs on weekday mornings, weekday evenings and weekends; the values
	/// are the EnumValue of the ResourceUtils.createSyncingIntervalsList items. ETime moves
	/// forward whenever a set method changes a value.
	/// </summary>
	public class HHSyncSchedule
	{
		private int m_weekdayMorn;
		private int m_weekdayEve;
		private int m_weekend;

		[XmlAttribute]
		public DateTime ETime = DateTime.Now;

		public HHSyncSchedule()
		{
		}

		public int WeekdayMorn
		{
			get { return m_weekdayMorn; }
			set { m_weekdayMorn = value; }
		}

		public int WeekdayEve
		{
			get { return m_weekdayEve; }
			set { m_weekdayEve = value; }
		}

		public int Weekend
		{
			get { return m_weekend; }
			set { m_weekend = value; }
		}

		public void setWeekdayMorn(int weekdayMorn)
		{
			if (m_weekdayMorn != weekdayMorn)
			{
				m_weekdayMorn = weekdayMorn;
				ETime = DateTime.Now;
			}
		}

		public void setWeekdayEve(int weekdayEve)
		{
			if (m_weekdayEve != weekdayEve)
			{
				m_weekdayEve = weekdayEve;
				ETime = DateTime.Now;
			}
		}

		public void setWeekend(int weekend)
		{
			if (m_weekend != weekend)
			{
				m_weekend = weekend;
				ETime = DateTime.Now;
			}
		}
	}
}
