/*
 * Holds a serializable sync schedule: a grid of day-by-hour flags plus an hours and minutes pair.
 * The constructor turns every slot on except hours 0, 1, 2 and 23 of each of the seven rows.
 */
using System;
using System.Security.Cryptography;

namespace Norreren.PELTERIA.ConfigurationManager.MUP
{
    [Serializable]
    public class MUPSyncSchedule
    {
        private int m_hours;
        private int m_minutes = 30;
        /// <summary>
        /// Jagged grid indexed [row][hour]. The setter accepts any array, so the 7 by 24 shape
        /// holds only for the grid the constructor builds.
        /// </summary>
        private bool[][] m_dailySchedule;

        public bool[][] DailySchedule
        {
            get { return m_dailySchedule; }
            set { m_dailySchedule = value; }
        }

        public MUPSyncSchedule()
        {
            m_dailySchedule = new bool[7][];

            for (int i = 0; i < 7; i++)
            {
                m_dailySchedule[i] = new bool[24];
                for (int j = 0; j < 24; j++)
                    m_dailySchedule[i][j] = true;
            }


            // Runs after the fill so these four slots end up false, which leaves 20 of the 24
            // entries true in each row.
            for (int k = 0; k < 7; k++)
            {
                m_dailySchedule[k][0] = false;
                m_dailySchedule[k][1] = false;
                m_dailySchedule[k][2] = false;
                m_dailySchedule[k][23] = false;
            }
        }

        public int Hours
        {
            get { return m_hours; }
            set { m_hours = value; }
        }
        public int Minutes
        {
            get { return m_minutes; }
            set { m_minutes = value; }
        }

    }
}
