/*
 * Contract for tree nodes: their node kind and display text.
 */
namespace Norreren.PELTERIA.DomainModel
{
	public interface IHHCNode
	{
		PELTERIANodeType NodeType {get;} 
		string NodeText {get;} 
	}
}
