using System.Collections;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Describes one opportunity field sent to the handheld; the same data as DTOFieldInfo.
	/// </summary>
	public class DTOOpportunityFieldInfo : DTOFieldInfo
	{
		public DTOOpportunityFieldInfo(ArrayList alMappedOptionList) : base(alMappedOptionList)
		{
		}

		public PELTERIAFieldStruct GetOppFieldStruct()
		{
			return GetFieldStruct();
		}
	}
}
