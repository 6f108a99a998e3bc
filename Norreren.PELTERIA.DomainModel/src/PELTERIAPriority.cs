/*
 * Holds one priority as a name, a numeric id and an active flag, serialized under the XML type
 * name "Priority" with IsActive as an attribute. ToString returns the name, so lists display it.
 */
using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Data object that holds a priority.
	/// </summary>
	[XmlType("Priority")]
	public class PELTERIAPriority:DomainObject
	{
        private string m_Name = "";
        /// <summary>
        /// Stays 0 until PriorityId is set.
        /// </summary>
        private int m_TypeId; 
        /// <summary>
        /// A new priority is active until a setter, or a false attribute during deserialization,
        /// turns it off.
        /// </summary>
        private bool m_IsActive = true;

		public PELTERIAPriority()
		{
		}

		#region Properties
        public string PriorityName
        {
            get
            {
                return m_Name;
            }

            set
            {
                m_Name = value;
            }

        }


        public int PriorityId
        {
            get
            {
                return this.m_TypeId;
            }
            set
            {
                this.m_TypeId = value;
            }
        }
		
		[XmlAttribute]
		public bool IsActive
		{
			get
			{
				return this.m_IsActive;
			}

			set
			{
				this.m_IsActive = value;
			}
		}
		#endregion Properties

		public override string ToString()
		{
            return this.PriorityName;
		}
    }
}
