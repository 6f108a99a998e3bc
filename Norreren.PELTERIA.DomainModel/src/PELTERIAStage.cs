using System;
using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>Salesstgs. Object takes care of the information between the crm viz.,:accntstg_map stage table so called here in somewhat similar, easy naming convention.</summary>
	public class PELTERIAStage:DomainObject , IHHCNode
	{
		#region fields
		private string m_name = "";
		private string m_description = "";
		private string m_processID = "";
		private int m_number = 0;
		private string m_stageId = "";
		private int m_probability = 0;
		private object m_tag = null;
		#endregion fields

		#region constructors
		/// <summary>default constructor</summary>
		public PELTERIAStage()
		{
		}
		#endregion constructors

		#region implementation

		/// <summary>get/set SalesStgName is mandatory field</summary>
		public string StageName
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		/// <summary>get/set StageDescription is optional field</summary>
		[XmlIgnore]
		public string StageDescription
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

		/// <summary>get/set StageProcessId is optional field</summary>
		[XmlIgnore]
		public string StageProcessID
		{
			get
			{
				return m_processID ;
			}
			set
			{
				m_processID = value;
			}
		}

		/// <summary>get/set SalesStgCardlNumbr is optional field</summary>
		public int StageOrdinal
		{
			get
			{
				return m_number;
			}
			set
			{
				m_number = value;
			}

		}

		/// <summary>get/set StageId</summary>
		public string StageId
		{
			get
			{
				return m_stageId ;
			}
			set
			{
				m_stageId = value ;
			}
		}

		/// <summary>get/set stage probability</summary>
		public int StageProbability
		{
			get
			{
				return m_probability;
			}
			
			set
			{
				m_probability = value;
			}
		}

		/// <summary>get/set Tag to be used in the navigator tree</summary>
		[XmlIgnore] 
		public object Tag 
		{
			get 
			{ 
				return m_tag; 
			}
			set 
			{ 
				m_tag = value; 
			}
		}
		#endregion

		/// <summary>overridden from the System.Object. insures the desired behavior for several lists</summary>
		/// <remarks>object is equal only when all the properties are equal</remarks>
		public override bool Equals(object stage) 
		{
			if (!(stage is PELTERIAStage))
				return false;

			// A null or non-PELTERIAStage argument is not equal; StageDescription
			// and StageProcessID are left out of the comparison.
			if (((PELTERIAStage)stage).ID==this.ID &&
				((PELTERIAStage)stage).StageId == this.StageId &&
				((PELTERIAStage)stage).StageName == this.StageName &&
				((PELTERIAStage)stage).StageOrdinal == this.StageOrdinal &&
				((PELTERIAStage)stage).StageProbability == this.StageProbability
				)
				return true;

			return false;
		}

		#region IHHCNode Members

		[XmlIgnore]
		public PELTERIANodeType NodeType
		{
			get { return PELTERIANodeType.Stage; }
		}

		[XmlIgnore]
		public string NodeText
		{
			get { return this.StageName; }
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Copies the name, description, ID, process ID, StageOrdinal, StageId,
		/// StageProbability and Tag, so the clone is Equal to the
		/// source. A null name, description, ID or process ID throws.
		/// </summary>
		public object Clone()
		{
			PELTERIAStage stage=new PELTERIAStage();
			stage.StageName=new string(this.StageName.ToCharArray());
			stage.StageDescription=new string(this.StageDescription.ToCharArray());
			stage.ID=new string(this.ID.ToCharArray());
			stage.StageProcessID=new string(this.StageProcessID.ToCharArray());
			stage.StageOrdinal=this.StageOrdinal;
			stage.StageId=this.StageId;
			stage.StageProbability=this.StageProbability;
			stage.Tag=this.Tag;
			return stage;
		}

		#endregion
	}
}
