using System.Xml.Serialization;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Named list of the values a field may take on the handheld; written as
	/// DropDown[@Name]/Item[@Type]/ItemName.
	/// </summary>
	public class DropDown
	{
		private string m_name = "";
		private DropDownItem[] m_listItems;
		private int m_itemCount;

		public DropDown()
		{
		}

		[XmlAttribute]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Setting the items also sets ItemCount.
		/// </summary>
		[XmlElement("Item")]
		public DropDownItem[] ListItems
		{
			get { return m_listItems; }
			set
			{
				m_listItems = value;
				m_itemCount = (value == null) ? 0 : value.Length;
			}
		}

		[XmlIgnore]
		public int ItemCount
		{
			get { return m_itemCount; }
			set { m_itemCount = value; }
		}
	}

	/// <summary>
	/// One value of a drop-down. Type marks a change sent between the handheld and the desktop:
	/// "N" new, "D" deleted. Items are equal when their names are.
	/// </summary>
	public class DropDownItem
	{
		private string m_itemName = "";
		private string m_type = "N";

		public DropDownItem()
		{
		}

		public DropDownItem(string itemName, string type)
		{
			m_itemName = itemName;
			m_type = type;
		}

		public string ItemName
		{
			get { return m_itemName; }
			set { m_itemName = value; }
		}

		[XmlAttribute]
		public string Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		public override bool Equals(object obj)
		{
			DropDownItem item = obj as DropDownItem;
			if (item == null)
				return false;
			return Equals(m_itemName, item.ItemName);
		}

		public override int GetHashCode()
		{
			return (m_itemName == null) ? 0 : m_itemName.GetHashCode();
		}
	}
}
