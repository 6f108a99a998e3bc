/*
 * Opportunity entity backed by the inherited property hashtable, with an optional array of
 * opportunity products. HasChildren is true only for a non-null, non-empty product array. Dispose
 * drops that reference before base disposal.
 */
namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Summary description for opportunity.
	/// </summary>
	public class PELTERIAOpportunity:PELTERIAEntity
	{
		private PELTERIAOpportunityProduct[] m_oppProductList = null;

		public PELTERIAOpportunity():base(){}

		/// <summary>
		/// opportunity constructor
		/// </summary>
		/// <param name="ht"></param>
		public PELTERIAOpportunity(System.Collections.Hashtable ht):base(ht){}


		#region Dispose Pattern implementation

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				m_oppProductList = null;
			}
			base.Dispose(disposing);
		}

		#endregion Dispose Pattern implementation

		#region Properties

		public PELTERIAOpportunityProduct[] OpportunityProductList
		{
			get
			{
				return m_oppProductList;
			}

			set
			{
				m_oppProductList = value;
			}
		}
		#endregion Properties


		#region Public methods
		public bool HasChildren()
		{
			if(m_oppProductList!=null && m_oppProductList.Length > 0)
				return true;

			return false;
		}

		/// <summary>
		/// Returns the base property-string total only; products add nothing to the size.
		/// </summary>
		public override int getSize()
		{
			int iLen = base.getSize();
			
			return iLen;
		}
		#endregion
	}
}
