/*
 * Static helpers for field-mapping arrays, each written twice: once for PELTERIAFieldInfo and
 * DTOFieldInfo, and once for their opportunity counterparts. They count mapped fields and fields
 * with drop-down items, and they estimate the size of synced drop-down lists against a configured
 * limit. They also copy field lists into fresh DTO arrays for a mapping view and merge edited DTOs
 * back into field info objects matched by HHName. The size checks add to totals passed by
 * reference, so a caller can call them for several lists in turn and test the combined size.
 */
using System;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using System.Collections;


namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Summary description for FieldMapUtil.
	/// </summary>
	public sealed class FieldMapUtil
	{
		/// <summary>
		/// Returns -1 for a null array, so a caller can tell it apart from an empty array, which
		/// gives 0; a null element throws.
		/// </summary>
		public static int CountMappedFields(PELTERIAFieldInfo[] dtoFIList)
		{
			if (dtoFIList == null)
				return -1;
			int iCount=0;
			for (int i=0; i<dtoFIList.Length;i++)
			{
				if(dtoFIList[i].IsMapped)
				{
					iCount++;
				}
			}
			return iCount;
		}

		/// <summary>
		/// Same count as CountMappedFields, for opportunity fields: -1 for a null array and 0 for
		/// an empty one.
		/// </summary>
		public static int CountOpportunityMappedFields(PELTERIAOpportunityFieldInfo[] dtoFIList)
		{
			if (dtoFIList == null)
				return -1;
			int iCount=0;
			for (int i=0; i<dtoFIList.Length;i++)
			{
				if(dtoFIList[i].IsMapped)
				{
					iCount++;
				}
			}
			return iCount;
		}

		/// <summary>
		/// Converts an estimated size into a percentage of ConfigDataValues.MaxConfigDataSize; for
		/// example 15000 against a limit of 60000 gives 25.0. A zero limit throws
		/// ApplicationException with the caller's message before the division can run.
		/// </summary>
		public static double CalculateDropDownSizeInPercentage(int totalDropDownSize, string strErrorMsg)
		{
			int iMaxDropDownSize = ConfigDataValues.MaxConfigDataSize;

			if (iMaxDropDownSize == 0)
			    throw new ApplicationException(strErrorMsg);
			
			return (((double)totalDropDownSize/(double)iMaxDropDownSize)*100);
		}

		/// <summary>
		/// Adds this list's estimated size and item count to the running totals and returns whether
		/// the new size total passes ConfigDataValues.IsValidConfigDataSize. Only fields with
		/// SyncDropDown set and a non-null DropDown are counted. Example: two synced fields with 3
		/// and 2 items whose names total 40 characters add 5 items and 40 + 8000 + (int)(5*45*1.5)
		/// = 8377 to the size.
		/// </summary>
		public static bool CheckDropDownListsSize (ref int totalDropDownsSize, ref int totalDropDownsItems, PELTERIAFieldInfo[] dtoFIList)
		{
			PELTERIAFieldInfo fi = null;
			// A flat 8000 is added on every call for data outside the item entries.
			int miscellaneousInfoSize = 8000;
			// empty item;
			string emptyItemString = "<Item Type=''N''><ItemName></ItemName></Item>";
			int dropDownsItemStringSize = 0;
			int temporaryDropDownsItemsSize = 0;
			bool b_IsValidConfigDataSize = false;
			
			// Any exception, for example from a null array or a null item name, is swallowed and
			// the method returns false; when it is thrown inside the loop, both ref totals are
			// left unchanged.
			try
			{
				for (int k = 0; k < dtoFIList.Length; k++)
				{	
					fi = dtoFIList[k];

					if (fi.SyncDropDown && (fi.DropDown != null))
					{
						// The loop is bounded by ItemCount rather than ListItems.Length, so an
						// ItemCount larger than the array throws and the method returns false.
						for (int j = 0; j < fi.DropDown.ItemCount; j++)
						{
							dropDownsItemStringSize += fi.DropDown.ListItems[j].ItemName.Length;
						}

						temporaryDropDownsItemsSize += fi.DropDown.ItemCount;
					}
				}

				//update total drop down items count
				totalDropDownsItems = totalDropDownsItems + temporaryDropDownsItemsSize;

				//total drop down size
				totalDropDownsSize = totalDropDownsSize + (dropDownsItemStringSize + miscellaneousInfoSize + (int)(temporaryDropDownsItemsSize*emptyItemString.Length*1.5f));
				
				//check the valid config data size
				b_IsValidConfigDataSize = ConfigDataValues.IsValidConfigDataSize(totalDropDownsSize);
			}
			catch (Exception)
			{
			}

			// The markup estimate uses only this call's items: 10 items at the 46-character empty
			// item string add (int)(10*46*1.5) = 690.
			return b_IsValidConfigDataSize;
		}

		/// <summary>
		/// Same estimate as CheckDropDownListsSize, for opportunity fields, with the same 8000
		/// overhead, 1.5 factor and swallowed exceptions.
		/// </summary>
		public static bool CheckOpportunityDropDownListsSize (ref int totalDropDownsSize, ref int totalDropDownsItems, PELTERIAOpportunityFieldInfo[] dtoFIList)
		{
			PELTERIAOpportunityFieldInfo fi = null;
			int miscellaneousInfoSize = 8000;
			// empty item;
			string emptyItemString = "<Item Type=''N''><ItemName></ItemName></Item>";
			int dropDownsItemStringSize = 0;
			int temporaryDropDownsItemsSize = 0;
			bool b_IsValidConfigDataSize = false;
			
			try
			{
				for (int k = 0; k < dtoFIList.Length; k++)
				{	
					fi = dtoFIList[k];

					if (fi.SyncDropDown && (fi.DropDown != null))
					{
						for (int j = 0; j < fi.DropDown.ItemCount; j++)
						{
							dropDownsItemStringSize += fi.DropDown.ListItems[j].ItemName.Length;
						}

						temporaryDropDownsItemsSize += fi.DropDown.ItemCount;
					}
				}

				//update total drop down items count
				totalDropDownsItems = totalDropDownsItems + temporaryDropDownsItemsSize;

				//total drop down size
				totalDropDownsSize = totalDropDownsSize + (dropDownsItemStringSize + miscellaneousInfoSize + (int)(temporaryDropDownsItemsSize*emptyItemString.Length*1.5f));
				
				//check the valid config data size
				b_IsValidConfigDataSize = ConfigDataValues.IsValidConfigDataSize(totalDropDownsSize);
			}
			catch (Exception)
			{
			}

			return b_IsValidConfigDataSize;
		}

		/// <summary>
		/// Counts fields whose DropDown holds at least one item, whether or not SyncDropDown is
		/// set; unlike the mapped-field counts, a null array throws here.
		/// </summary>
		public static int CountFieldsWithDropDownItems(PELTERIAFieldInfo[] dtoFIList)
		{
			int dropDowns = 0;
			foreach ( PELTERIAFieldInfo fi in dtoFIList )
			{
				if ( fi.DropDown != null && fi.DropDown.ItemCount > 0 )
					dropDowns++;
			}
			return dropDowns;
		}

		/// <summary>
		/// Opportunity version of CountFieldsWithDropDownItems; a null array throws.
		/// </summary>
		public static int CountOpportunityFieldsWithDropDownItems(PELTERIAOpportunityFieldInfo[] dtoFIList)
		{
			int dropDowns = 0;
			foreach ( PELTERIAOpportunityFieldInfo fi in dtoFIList )
			{
				if ( fi.DropDown != null && fi.DropDown.ItemCount > 0 )
					dropDowns++;
			}
			return dropDowns;
		}

		/// <summary>
		/// Builds new DTOFieldInfo objects for a mapping data source, one per input field and in
		/// the same order. Each DTO gets its own ArrayList copy of the mapped options, so it never
		/// shares that list object with its source. A null input gives null.
		/// </summary>
		public static DTOFieldInfo[] CreateNewFieldMappingDataSource(DTOFieldInfo[] fiList)
		{
			if (fiList == null)
				return null;
			ArrayList aList = new ArrayList();
			DTOFieldInfo dtoFI;
			ArrayList mappedOptions = null;
			for(int i = 0; i < fiList.Length; i++)
			{
				mappedOptions = new ArrayList(fiList[i].getMappedOptions());
				dtoFI = new DTOFieldInfo(mappedOptions);
				dtoFI.HHName = fiList[i].HHName;
				dtoFI.DBName = fiList[i].DBName;
				dtoFI.UserDefinedName = fiList[i].UserDefinedName;
				// A field with an empty DBName shows the localized do-not-map text instead of its
				// own DisplayName; a null DBName is not equal to "" and keeps its DisplayName.
				if (fiList[i].DBName != "")
				{
					dtoFI.DisplayName = fiList[i].DisplayName;
				}
				else
				{
					dtoFI.DisplayName = ResourceUtils.getDoNotMapString();
				}

				dtoFI.SampleData = fiList[i].SampleData;
				dtoFI.DropDownListName = fiList[i].DropDownListName;
				dtoFI.FieldAccess = fiList[i].FieldAccess;
				dtoFI.SyncDropDown = fiList[i].SyncDropDown;
				dtoFI.SetFieldStruct(fiList[i].GetFieldStruct());
				dtoFI.PELTERIADataType = fiList[i].PELTERIADataType;
				dtoFI.AllowEmpty = fiList[i].AllowEmpty;
				dtoFI.AllowMultiSelect = fiList[i].AllowMultiSelect;
				dtoFI.RecNo = fiList[i].RecNo;
				aList.Add(dtoFI);
			}
			DTOFieldInfo[] dtoArray;
			dtoArray = (DTOFieldInfo[]) aList.ToArray(typeof(DTOFieldInfo));
			return dtoArray;
		}
		/// <summary>
		/// Opportunity version of CreateNewFieldMappingDataSource; it takes the field struct from
		/// GetOppFieldStruct.
		/// </summary>
		public static DTOOpportunityFieldInfo[] CreateNewOpportunityFieldMappingDataSource(DTOOpportunityFieldInfo[] fiList)
		{
			if (fiList == null)
				return null;
			ArrayList aList = new ArrayList();
			DTOOpportunityFieldInfo dtoFI;
			ArrayList mappedOptions = null;
			for(int i = 0; i < fiList.Length; i++)
			{
				mappedOptions = new ArrayList(fiList[i].getMappedOptions());
				dtoFI = new DTOOpportunityFieldInfo(mappedOptions);
				dtoFI.HHName = fiList[i].HHName;
				dtoFI.DBName = fiList[i].DBName;
				dtoFI.UserDefinedName = fiList[i].UserDefinedName;
				if (fiList[i].DBName != "")
				{
					dtoFI.DisplayName = fiList[i].DisplayName;
				}
				else
				{
					dtoFI.DisplayName = ResourceUtils.getDoNotMapString();
				}

				dtoFI.SampleData = fiList[i].SampleData;
				dtoFI.DropDownListName = fiList[i].DropDownListName;
				dtoFI.FieldAccess = fiList[i].FieldAccess;
				dtoFI.SyncDropDown = fiList[i].SyncDropDown;
				dtoFI.SetFieldStruct(fiList[i].GetOppFieldStruct());
				dtoFI.PELTERIADataType = fiList[i].PELTERIADataType;
				dtoFI.AllowEmpty = fiList[i].AllowEmpty;
				dtoFI.AllowMultiSelect = fiList[i].AllowMultiSelect;
				dtoFI.RecNo = fiList[i].RecNo;
				aList.Add(dtoFI);
			}
			DTOOpportunityFieldInfo[] dtoArray;
			dtoArray = (DTOOpportunityFieldInfo[]) aList.ToArray(typeof(DTOOpportunityFieldInfo));
			return dtoArray;
		}

		/// <summary>
		/// Indexes fields by HHName for lookup during merging. A null array gives an empty table, a
		/// duplicate HHName makes Hashtable.Add throw ArgumentException, and a null HHName makes it
		/// throw ArgumentNullException.
		/// </summary>
		private static Hashtable getFieldInfoAsHashtable(PELTERIAFieldInfo[] fieldInfoList)
		{
			Hashtable hashTable = new Hashtable();
			if (fieldInfoList != null)
			{
				PELTERIAFieldInfo fi;
				for (int i = 0; i < fieldInfoList.Length; i++)
				{
					fi = fieldInfoList[i];
					hashTable.Add(fi.HHName,fi);
				}
			}
			return hashTable;
		}


		/// <summary>
		/// Opportunity version of the HHName index, with the same throws on duplicate or null
		/// names.
		/// </summary>
		private static Hashtable getOpportunityFieldInfoAsHashtable(PELTERIAOpportunityFieldInfo[] fieldInfoList)
		{
			Hashtable hashTable = new Hashtable();
			if (fieldInfoList != null)
			{
				PELTERIAOpportunityFieldInfo fi;
				for (int i = 0; i < fieldInfoList.Length; i++)
				{
					fi = fieldInfoList[i];
					hashTable.Add(fi.HHName,fi);
				}
			}
			return hashTable;
		}	

		/// <summary>
		/// Merges edited DTOs into field info. A DTO whose HHName matches an existing field updates
		/// that same object in place, so the caller's FieldInfoList elements change too. A DTO with
		/// no match produces a new field. The result follows the DTO order and leaves out existing
		/// fields that no DTO names. pelteriaUser_ID chooses which user's access entry applies.
		/// </summary>
		public static PELTERIAFieldInfo[] CreateFieldInfoList(DTOFieldInfo[] dtoFieldInfoList, PELTERIAFieldInfo[] FieldInfoList, string pelteriaUser_ID)
		{
			DTOFieldInfo dtoFI;
			Hashtable FieldInfoHashTable = getFieldInfoAsHashtable(FieldInfoList);
			PELTERIAFieldInfo fi;
			string hhName = "";
			ArrayList aList = new ArrayList();

			for (int i=0; i < dtoFieldInfoList.Length; i++)
			{
				dtoFI = dtoFieldInfoList[i];
				hhName = dtoFI.HHName;
				if (FieldInfoHashTable.ContainsKey(hhName))
				{
					fi = (PELTERIAFieldInfo)FieldInfoHashTable[hhName];
					// The DTO's field struct supplies entry rules, format, length, drop-down, data
					// type and per-user access to the update.
					fi.updateFieldInfo(dtoFI.DBName, dtoFI.UserDefinedName, dtoFI.SyncDropDown, dtoFI.GetFieldStruct(), pelteriaUser_ID);
					aList.Add(fi);
				}
				else
				{
					// DBName is passed as the constructor's first argument, which serves as the
					// initial database mapping.
					fi = new PELTERIAFieldInfo(dtoFI.DBName, dtoFI.HHName, dtoFI.UserDefinedName, 
						dtoFI.SyncDropDown, dtoFI.FieldAccess, dtoFI.AllowEmpty, dtoFI.AllowMultiSelect);
					aList.Add(fi);
				}
			}
			FieldInfoHashTable = null;
			return (PELTERIAFieldInfo[]) aList.ToArray(typeof(PELTERIAFieldInfo));
		}


		/// <summary>
		/// Opportunity version of CreateFieldInfoList. For a new field, the constructor keeps
		/// DBName empty when given an empty name and falls back to HHName when UserDefinedName is
		/// empty.
		/// </summary>
		public static PELTERIAOpportunityFieldInfo[] CreateOpportunityFieldInfoList(DTOOpportunityFieldInfo[] dtoFieldInfoList, PELTERIAOpportunityFieldInfo[] FieldInfoList, string pelteriaUser_ID)
		{
			DTOOpportunityFieldInfo dtoFI;
			Hashtable FieldInfoHashTable = getOpportunityFieldInfoAsHashtable(FieldInfoList);
			PELTERIAOpportunityFieldInfo fi;
			string hhName = "";
			ArrayList aList = new ArrayList();

			for (int i=0; i < dtoFieldInfoList.Length; i++)
			{
				dtoFI = dtoFieldInfoList[i];
				hhName = dtoFI.HHName;
				if (FieldInfoHashTable.ContainsKey(hhName))
				{
					fi = (PELTERIAOpportunityFieldInfo)FieldInfoHashTable[hhName];
					fi.updateFieldInfo(dtoFI.DBName, dtoFI.UserDefinedName, dtoFI.SyncDropDown, dtoFI.GetOppFieldStruct(), pelteriaUser_ID);
					aList.Add(fi);
				}
				else
				{
					fi = new PELTERIAOpportunityFieldInfo(dtoFI.DBName, dtoFI.HHName, dtoFI.UserDefinedName, 
						dtoFI.SyncDropDown, dtoFI.FieldAccess, dtoFI.AllowEmpty, dtoFI.AllowMultiSelect);
					aList.Add(fi);
				}
			}
			FieldInfoHashTable = null;
			return (PELTERIAOpportunityFieldInfo[]) aList.ToArray(typeof(PELTERIAOpportunityFieldInfo));
		}

		
		/// <summary>
		/// Copies each element through the copy constructor, so the result holds new objects; a
		/// null input gives an empty array, not null.
		/// </summary>
		public static PELTERIAFieldInfo[] CloneFieldInfoList(PELTERIAFieldInfo[] FieldInfoList)
		{
			PELTERIAFieldInfo fi;
			ArrayList fiList = new ArrayList();

			if (FieldInfoList != null)
			{
				for (int i = 0; i < FieldInfoList.Length; i++)
				{
					fi = new PELTERIAFieldInfo(FieldInfoList[i]);
					fiList.Add(fi);
				}
			}
			return (PELTERIAFieldInfo[]) fiList.ToArray(typeof(PELTERIAFieldInfo));;
		}

		/// <summary>
		/// Copies only the references into a new array, so both arrays hold the same DTO objects
		/// and an edit to one element shows in both; a null input gives null.
		/// </summary>
		public static DTOFieldInfo[] CloneDTOFieldInfoList(DTOFieldInfo[] dtoFieldInfoList)
		{
			DTOFieldInfo[] dupDtoFieldInfoList = null;
			if (dtoFieldInfoList != null)
			{
				dupDtoFieldInfoList = new DTOFieldInfo[dtoFieldInfoList.Length];
				Array.Copy(dtoFieldInfoList, dupDtoFieldInfoList, dtoFieldInfoList.Length);
			}
			return dupDtoFieldInfoList;
		}

		/// <summary>
		/// Opportunity version of CloneFieldInfoList: a new object per element, and an empty array
		/// for null input.
		/// </summary>
		public static PELTERIAOpportunityFieldInfo[] CloneOpportunityFieldInfoList(PELTERIAOpportunityFieldInfo[] FieldInfoList)
		{
			PELTERIAOpportunityFieldInfo fi;
			ArrayList fiList = new ArrayList();

			if (FieldInfoList != null)
			{
				for (int i = 0; i < FieldInfoList.Length; i++)
				{
					fi = new PELTERIAOpportunityFieldInfo(FieldInfoList[i]);
					fiList.Add(fi);
				}
			}
			return (PELTERIAOpportunityFieldInfo[]) fiList.ToArray(typeof(PELTERIAOpportunityFieldInfo));;
		}

		/// <summary>
		/// Opportunity version of CloneDTOFieldInfoList: a new array over the same DTO objects, and
		/// null for null input.
		/// </summary>
		public static DTOOpportunityFieldInfo[] CloneDTOOpportunityFieldInfoList(DTOOpportunityFieldInfo[] dtoFieldInfoList)
		{
			DTOOpportunityFieldInfo[] dupDtoFieldInfoList = null;
			if (dtoFieldInfoList != null)
			{
				dupDtoFieldInfoList = new DTOOpportunityFieldInfo[dtoFieldInfoList.Length];
				Array.Copy(dtoFieldInfoList, dupDtoFieldInfoList, dtoFieldInfoList.Length);
			}
			return dupDtoFieldInfoList;
		}

		
	}
}
