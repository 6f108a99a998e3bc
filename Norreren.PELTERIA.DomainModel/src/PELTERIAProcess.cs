/*
 * A named process with an id, an active flag and an array of stages, serialized as Process XML
 * with the description excluded. As an IHHCNode it reports the Process node type and shows its
 * name as node text. Two processes are equal when their ID, name and active flag match.
 */
using System;
using System.Xml.Serialization;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Summary description for Process.
	/// </summary>
	[XmlType("Process")]
	public class PELTERIAProcess : DomainObject, IHHCNode
	{
		#region Member Variable

		private string m_name = "";
		private string m_description = "";
		private string m_status = "";
		private string m_processId = "";
		private bool m_IsActive = true;
		/// <summary>
		/// Stays null until stages are assigned; Clone checks for that case.
		/// </summary>
		private PELTERIAStage[] m_stages;
		#endregion

		#region Constructors
		public PELTERIAProcess()
		{
		}	
		#endregion

		#region Properties
		public string ProcessName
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

		[XmlIgnore]
		public string ProcessDescription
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
		public override string ToString()
		{
			return ProcessName;
		}
		public string ProcessId
		{
			get
			{
				return m_processId;
			}
			set
			{
				m_processId = value;
			}

		}
		[XmlAttribute]
		public bool IsActive
		{
			get 
			{ 
				return m_IsActive;
			}
			set
			{
				m_IsActive = value;

			}

		}
	
		public PELTERIAStage[] ProcessStages
		{
			get { return m_stages; }	
			set { m_stages = value; }
		}
	
		// Quick version of Equals assumes all attributes are equal 
		public override bool Equals(object searchProcess) 
		{
			// Arguments that are not a PELTERIAProcess fail the cast and return false; stages,
			// description and ProcessId are not compared.
			if (searchProcess == null) 
			{ 
				return false; 
			} 

			try
			{ 
				PELTERIAProcess process = (PELTERIAProcess)searchProcess; 
				// If any of the important attributes are not equal, then return false.  
				// Otherwise return true. 
				if (this.ID == process.ID && this.ProcessName == process.ProcessName && this.IsActive == process.IsActive)
					return true;
				else
					return false;
			} 
			catch (Exception)
			{ 
				return false; 
			} 
		}
		#endregion

		#region IHHCNode Members

		[XmlIgnore]
		public PELTERIANodeType NodeType
		{
			get
			{
				return PELTERIANodeType.Process;
			}
		}

		[XmlIgnore]
		public string NodeText
		{
			get
			{
				return this.ProcessName;
			}
		}
		#endregion
		#region ICloneable Members

		/// <summary>
		/// The clone gets a new stages array that holds the same stage objects. IsActive and
		/// ProcessId keep their defaults of true and "". A null name, description or ID throws at
		/// ToCharArray.
		/// </summary>
		public object Clone ()
		{
			PELTERIAProcess newProcess = new PELTERIAProcess (); 
			
			if( this.ProcessStages != null){
				newProcess.ProcessStages = new PELTERIAStage[this.ProcessStages.Length];
				Array.Copy (this.ProcessStages, newProcess.ProcessStages, this.ProcessStages.Length); 
			}
			newProcess.ProcessName = new string(this.ProcessName.ToCharArray()); 
			newProcess.ProcessDescription = new string (this.ProcessDescription.ToCharArray()); 
			newProcess.ID = new string (this.ID.ToCharArray ());
			
			return newProcess; 
		}
		#endregion

	}
}
