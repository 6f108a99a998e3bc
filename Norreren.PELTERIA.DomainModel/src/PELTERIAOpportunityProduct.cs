using System;
using System.Collections;
using System.Xml.Serialization;

using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Data object that has Info contained in the dbProducts table.
	/// Description: dbProducts table contains the information regarding the several products present in crm.
	/// And this class will be used to hold information for a single record.
	/// </summary>
	public class PELTERIAOpportunityProduct: PELTERIAEntity , IHHCNode
	{
		private string m_name = "";
		private string m_itemNumber = "";
		//returning price per opportunity product
		private decimal m_cost = 0;
		private decimal m_price = 0;
		private decimal m_quantity = 0;
		private decimal m_discount = 0;
		private decimal m_discountPrice = 0;
		private decimal m_subtotal = 0;
		private string m_type = "";
		private object m_tag = null;
		private string m_productId = "";
		public PELTERIAOpportunityProduct():base(){}

		public PELTERIAOpportunityProduct(System.Collections.Hashtable ht):base(ht){}


		#region Properties

		public string ProductId
		{
			get
			{
				return m_productId;
			}

			set
			{
				m_productId = value;
			}
		}

		public string Name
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
		
		public string ItemNumber
		{
			get
			{
				return m_itemNumber;
			}

			set
			{
				m_itemNumber = value;
			}
		}

		public decimal Cost
		{
			get
			{
				return m_cost;
			}
			set 
			{ 
				m_cost = value; 
			}
		}

		public decimal Price
		{
			get
			{
				return m_price;
			}
			set 
			{ 
				m_price = value; 
			}
		}
		
		public decimal Quantity
		{
			get
			{
				return m_quantity;
			}
			set
			{
				m_quantity = value;
			}
		}

		public decimal Discount
		{
			get
			{
				return m_discount;
			}
			set
			{
				m_discount = value;
			}
		}

		public decimal DiscountPrice
		{
			get
			{
				return m_discountPrice;
			}
			set
			{
				m_discountPrice = value;
			}
		}
		
		[XmlIgnore]
		public decimal Subtotal
		{
			get
			{
				return m_subtotal;
			}
			set
			{
				m_subtotal = value;
			}
		}

		/// <summary>
		/// Gets/Sets Tag to be used in NavigatorTreeView
		/// </summary>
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
		#endregion Properties
		
		public override bool Equals(object product)
		{
			if (product == null)
				return false;
			
			// Compares only ID with a PELTERIAOpportunityProduct or a PELTERIAProduct; arguments of
			// other types throw.
			PELTERIAOpportunityProduct opportunityProduct = product as PELTERIAOpportunityProduct;
			if (opportunityProduct != null)
				return opportunityProduct.ID == this.ID;

			if (((PELTERIAProduct)product).ID == this.ID)
				return true;

			return false;
		}



		#region IHHCNode Members

		[XmlIgnore]
		public PELTERIANodeType NodeType
		{
			get { return PELTERIANodeType.Product; }
		}

		[XmlIgnore]
		public string NodeText
		{
			get { return this.Name; }
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns an PELTERIAProduct carrying only the name, item number and ID; prices, quantities and
		/// ProductId are not copied.
		/// </summary>
		public object Clone()
		{
			PELTERIAProduct product=new PELTERIAProduct();
			product.Name=new string(this.Name.ToCharArray());
			product.ItemNumber=new string(this.ItemNumber.ToCharArray());
			product.ID=new string(this.ID.ToCharArray());
			return product;
		}

		#endregion
	}
}
