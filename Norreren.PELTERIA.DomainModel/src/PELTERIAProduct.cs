/*
 * Represents a product that serializes to XML as Product and can appear as a tree node. Equals
 * compares ID, Name, Price, ItemNumber and Cost, while Clone copies only Name, ItemNumber and ID.
 * As a result, a clone has zero Price and Cost and equals its source only when both of those were
 * zero. ProductId and Type take part in neither method.
 */
using System;
using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{
    /// <summary>
    /// Sets the XML type name. Tag, NodeType and NodeText are marked XmlIgnore, so they are left
    /// out of serialized output.
    /// </summary>
    [XmlType("Product")]
    public class PELTERIAProduct : DomainObject, IHHCNode
    {
        #region Fields
        private string m_name = "";
        private string m_itemNumber = "";
        private string m_type="";
        private string m_productId="";
        private decimal m_cost = 0;
        private decimal m_price = 0;
        private object m_tag = null;
        #endregion

        #region Properties

        public string Name
        {
            get{ return m_name; }
            set{ m_name = value; }
        }

        public string ItemNumber
        {
            get{ return m_itemNumber; }
            set{ m_itemNumber = value; }
        }
        public string ProductId
        {
            get { return m_productId; }
            set { m_productId = value; }
        }
        public decimal Cost
        {
            get{ return m_cost; }
            set{ m_cost = value; }
        }

        public decimal Price 
        {
            get{ return m_price; }
            set{ m_price = value; }
        }

        [XmlIgnore]
        public object Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false for null or for any object that is not a PELTERIAProduct. Otherwise all
        /// five compared values must match exactly.
        /// </summary>
        public override bool Equals(object product)
        {
            if (product == null || !(product is PELTERIAProduct))
            {
                return false;
            }

            if (((PELTERIAProduct)product).ID == this.ID &&
                    ((PELTERIAProduct)product).Name == this.Name &&
                    ((PELTERIAProduct)product).Price == this.Price &&
                    ((PELTERIAProduct)product).ItemNumber == this.ItemNumber &&
                    ((PELTERIAProduct)product).Cost == this.Cost)
            {
                return true;
            }

            return false;
        }

        [XmlIgnore]
        public PELTERIANodeType NodeType
        {
            get
            {
                return PELTERIANodeType.Product;
            }
        }

        [XmlIgnore]
        public string NodeText
        {
            get
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Each string is rebuilt from its characters, so a null Name, ItemNumber or ID throws
        /// NullReferenceException. Every other member keeps its default value.
        /// </summary>
        public object Clone()
        {
            PELTERIAProduct product = new PELTERIAProduct();
            product.Name = new String(this.Name.ToCharArray());
            product.ItemNumber = new String(this.ItemNumber.ToCharArray());
            product.ID = new String(this.ID.ToCharArray());
            return product;
        }
        #endregion
    }
}
