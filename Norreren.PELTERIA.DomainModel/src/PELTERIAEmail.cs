using System.Collections;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// E-mail address of a contact; its values are held in the base entity, filled from a hashtable.
	/// </summary>
	public class PELTERIAEmail : PELTERIAEntity
	{
		public PELTERIAEmail()
		{
		}

		public PELTERIAEmail(Hashtable ht) : base(ht)
		{
		}
	}
}
