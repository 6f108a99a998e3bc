using System;
using System.Collections;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Note or history entry.
	/// </summary>
	public class PELTERIANoteHistory : PELTERIAEntity, IComparable
	{
		public PELTERIANoteHistory(){}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="ht"></param>
		public PELTERIANoteHistory(System.Collections.Hashtable ht):base(ht)
		{
			// Runs after the base constructor has filled the table, so both fields are shortened
			// as the entity is built.
			ProcessRTFField("Details");
			ProcessRTFField("Regarding");

		}

		#region Properties

		/// <summary>
		/// Gets whether the entry is a note.
		/// </summary>
		public bool IsNote
		{
			get
			{
				// Throws if "Type" is missing, and the check is case-sensitive.
				string strType = (string)this.Properties["Type"];
				if (strType.Equals("Note"))
				{
					return true;
				}
				
				return false;
			}

		}

		
		/// <summary>
		/// Gets/Sets the displaydate of the object.
		/// </summary>
		public DateTime DisplayDate
		{
			get
			{
				if(this.getValue("DisplayDate") == null)
					return DBConstants.PLACEHOLDER_DATETIME;
				else
					return Convert.ToDateTime(this.getValue("DisplayDate"));
			}
			set
			{
                this.put("DisplayDate", value);
			}
		}
		/// <summary>
		/// Gets/Sets the start time of the object.
		/// </summary>
		public DateTime StartTime
		{
			get
			{
				if(getValue("StartTime") == null)
					return DBConstants.PLACEHOLDER_DATETIME;
				else
					return Convert.ToDateTime(getValue("StartTime"));
			}
			set
			{
				this.put("StartTime", value);
			}
		}

		#endregion Properties

		#region IComparable methods

		/// <summary>
		/// Orders by CTime in descending order, newest first; equal times compare as 0. A different
		/// type throws InvalidCastException.
		/// </summary>
		public int CompareTo(Object obj)
		{
			PELTERIANoteHistory nh = (PELTERIANoteHistory)obj;
			if(this.CTime.CompareTo(nh.CTime) > 0)
				return -1;
			else if (this.CTime.CompareTo(nh.CTime) < 0)
				return 1;
			return 0;

		}

		#endregion IComparable methods
	}
}
