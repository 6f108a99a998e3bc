using System.Collections;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Activity of a contact; its values are held in the base entity, filled from a hashtable.
	/// </summary>
	public class PELTERIAActivity : PELTERIAEntity
	{
		public PELTERIAActivity()
		{
		}

		public PELTERIAActivity(Hashtable ht) : base(ht)
		{
		}
	}
}
