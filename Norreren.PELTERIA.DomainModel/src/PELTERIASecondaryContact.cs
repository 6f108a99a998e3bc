/*
 * A PELTERIAEntity subtype with no members of its own; its Hashtable constructor passes the data
 * to the base class.
 */
using System.Collections;

namespace Norreren.PELTERIA.DomainModel
{
	public class PELTERIASecondaryContact : PELTERIAEntity
	{
		public PELTERIASecondaryContact()
		{
		}

		public PELTERIASecondaryContact(Hashtable ht) : base(ht)
		{
		}
	}
}
