using System;
using System.Drawing;
using System.Resources;

using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.WinUI
{
	/// <summary>
	/// The console's own strings, images and icons (resources WinUIStrings and WinUIImages of this
	/// assembly), and the configuration size checks of the mapping grids.
	/// </summary>
	public class WinUIUtils
	{
		private static ResourceManager m_strings = new ResourceManager("Norreren.PELTERIA.WinUI.WinUIStrings", typeof(WinUIUtils).Assembly);
		private static ResourceManager m_images = new ResourceManager("Norreren.PELTERIA.WinUI.WinUIImages", typeof(WinUIUtils).Assembly);
		private static bool m_isDefault = true;

		private WinUIUtils()
		{
		}

		/// <summary>
		/// The text of a key; the key itself when the strings have no such entry.
		/// </summary>
		public static string getResourceString(string key)
		{
			string text = m_strings.GetString(key);
			return text != null ? text : key;
		}

		public static Image getResourceImage(string key)
		{
			return (Image)m_images.GetObject(key);
		}

		public static Icon getResourceIcon(string key)
		{
			return (Icon)m_images.GetObject(key);
		}

		/// <summary>
		/// Whether the user being added in the multiple-users wizard takes the default settings.
		/// </summary>
		public static bool IsDefault
		{
			get { return m_isDefault; }
			set { m_isDefault = value; }
		}

		/// <summary>
		/// The configuration size estimate of FieldMapUtil.CheckDropDownListsSize for the rows of a
		/// mapping grid: the drop-down lists of the fields whose list is synced.
		/// </summary>
		public static bool CheckDropDownListsSize(ref int totalDropDownsSize, ref int totalDropDownsItems, DTOFieldInfo[] dtoFIList)
		{
			int miscellaneousInfoSize = 8000;
			string emptyItemString = "<Item Type=''N''><ItemName></ItemName></Item>";
			int dropDownsItemStringSize = 0;
			int temporaryDropDownsItemsSize = 0;

			for (int k = 0; k < dtoFIList.Length; k++)
			{
				PELTERIAFieldStruct fs = dtoFIList[k].GetFieldStruct();
				if (dtoFIList[k].SyncDropDown && fs != null && fs.DropDown != null)
				{
					for (int j = 0; j < fs.DropDown.ItemCount; j++)
						dropDownsItemStringSize += fs.DropDown.ListItems[j].ItemName.Length;
					temporaryDropDownsItemsSize += fs.DropDown.ItemCount;
				}
			}
			totalDropDownsItems = totalDropDownsItems + temporaryDropDownsItemsSize;
			totalDropDownsSize = totalDropDownsSize + (dropDownsItemStringSize + miscellaneousInfoSize + (int)(totalDropDownsItems * emptyItemString.Length * 1.5f));
			return ConfigDataValues.IsValidConfigDataSize(totalDropDownsSize);
		}

		public static bool CheckOpportunityDropDownListsSize(ref int totalDropDownsSize, ref int totalDropDownsItems, DTOOpportunityFieldInfo[] dtoFIList)
		{
			return CheckDropDownListsSize(ref totalDropDownsSize, ref totalDropDownsItems, dtoFIList);
		}
	}
}
