/*
 * Converts Act opportunities and their attached products into PELTERIA domain objects for syncing,
 * and writes PELTERIA opportunity products back into Act. CreatePELTERIAOpportunity gathers mapped
 * fields, timestamps, contact IDs, stage and status into one Hashtable. It then calls
 * CreateOpportunityProducts, which loads each product through the Registry cache and uses sync-log
 * lookups and filter times to decide whether to send it. Insert and update both find the Act
 * opportunity first, then go through setOpportunityProductProperties, which copies known keys and
 * calls Update. The partial class also holds the dispose logic, a name-part helper and a group
 * comparer.
 */
using System;
using System.Collections;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Framework.MutableEntities;
using Act.Framework.Users;
using Act.Framework.Notes;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Resources = Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.Logging;
using Act.Framework.Products;
using Act.Framework.CustomEntities;


namespace Norreren.PELTERIA.DBManager.ACTSDK
{
	public partial class ACTSDKGateway : DBGateway
	{

		#region Fields
		/// <summary>
		/// Shared by every instance of the class; all logging here goes to the "DBManager" logger.
		/// </summary>
		static private ILogger log = LogManager.GetLogger("DBManager");

		/// <summary>
		/// Being public and readonly fixes only the reference; any caller can still overwrite the
		/// array's characters.
		/// </summary>
		public static readonly char[] PELTERIAPhoneFormattingSymbols = new char[] { '(', ')', '.', '-', ' ' };

		#endregion





		/// <summary>
		/// Returns null when actOpportunity is null or when any step after the per-field loop
		/// throws; a failure reading one mapped field only skips that field. Every parameter except
		/// actOpportunity and mappedFieldsList is passed unchanged to CreateOpportunityProducts.
		/// </summary>
		private PELTERIAOpportunity CreatePELTERIAOpportunity(Opportunity actOpportunity,
			SortedList mappedFieldsList,
			DTOFilter filter,
			string pelteriaContactGUID,
			string currentUserGUID,
			String dbName,
			SyncLogger syncLogger,
			string pelteriaUserName,
			bool isSendAllData)
		{
			string sValue = "";

			string act_field_name = "";
			Hashtable properties = new Hashtable();
			PELTERIAOpportunity pelteriaOpportunity;

			SyncError error = null;
			try
			{
				if (actOpportunity == null)
				{
					return null;
				}

				log.Info("Create opportunity:" + actOpportunity.Name);
				if (actOpportunity.Name == "Widget Corporation-Replacement Parts")
				{
					log.Debug("Here");
				}

				string strTruncatedNote = Resources.ResourceMgr.getResourceString("msg.note.truncated");

				// Each key is the PELTERIA field name; its value is a Hashtable that maps an Act
				// field name to its PELTERIADataType.
				foreach (String hh_field_name in mappedFieldsList.Keys)
				{
					try
					{
						Hashtable mappingHashtable = (Hashtable)mappedFieldsList[hh_field_name];

						System.Collections.IDictionaryEnumerator enumerator = mappingHashtable.GetEnumerator();
						PELTERIADataType dataType = PELTERIADataType.LookUP;
						// Only the last entry enumerated is kept, so each mapping is expected to
						// hold a single Act field.
						while (enumerator.MoveNext())
						{
							act_field_name = (string)enumerator.Key;
							dataType = (PELTERIADataType)enumerator.Value;
						}

						sValue = GetPropertyForOpportunity(actOpportunity, act_field_name, dataType, false);

						// Empty values are not added, so the key is absent rather than blank.
						if (sValue != String.Empty)
						{
							// Values up to 256 characters pass as they are. A 300-character value
							// is cut to its first 236 characters, followed by the resource
							// truncation note and "(RO)".
							if (sValue.Length <= 256)
							{
								properties.Add(hh_field_name, sValue);
							}
							else
							{
								properties.Add(hh_field_name, sValue.Substring(0, 236) + strTruncatedNote + "(RO)");

							}

						}
					}
					catch (Exception expForAddress)
					{

						// The failing field is logged and skipped, and the loop goes on with the
						// next mapping.
						log.Warn("Error retrieving opportunity field:" + expForAddress.Message);

						error = SyncErrorFactory.CreateSyncError();
						error.SyncStatus = SyncingStatus.WithError;
						error.Severity = SyncErrorSeverity.Warning;
						error.Category = SyncErrorCategory.Entity;
						error.ErrorMessage = expForAddress.Message;
						error.ClassName = "ACTSDKGateway";
						error.MethodName = "CreatePELTERIAOpportunity";
						error.DatabaseName = this.CurrentDatabaseName;
						error.DBUserName = this.CurrentUserName;

					}
				}

				string table_name = GetOpportunityTableName("CREATEUSERNAME");
				
				// Hashtable.Add throws on a duplicate key, so a mapped field named "ID", "CTime",
				// "ETime", "Status" or another fixed key here makes the outer catch return null.
				properties.Add("ID", actOpportunity.ID.ToString());

				// A null CREATEDATE makes ToString throw, which ends in the outer catch returning
				// null.
				properties.Add("CTime", actOpportunity.Fields[table_name + "." + "CREATEDATE", true].ToString());

				object objETime = actOpportunity.Fields[table_name + "." + "EDITDATE", true];
				// A missing edit date is replaced by the current local time, so the record still
				// carries an ETime.
				if (objETime != null)
				{
					properties.Add("ETime", actOpportunity.Fields[table_name + "." + "EDITDATE", true].ToString());
				}
				else
				{
					properties.Add("ETime", System.DateTime.Now.ToString());
					string strLog = string.Format(Resources.ResourceMgr.getResourceString("error.invalid.etime.contact"), actOpportunity.Name);
					log.Debug("\t" + strLog);
				}

				// Adds "ContactList". It must run before properties are handed to PELTERIAOpportunity.
				GetOpportunityContactList(actOpportunity, properties);

				properties.Add("RecordManager", actOpportunity.RecordManagerID.ToString());
				properties.Add("Process", actOpportunity.Stage.Process.Name);
				properties.Add("Stage", actOpportunity.Stage.Name);

				properties.Add("Probability", actOpportunity.Probability.ToString());
				properties.Add("OpenDate", actOpportunity.OpenDate.ToString());
				properties.Add("EstimatedCloseDate", actOpportunity.EstimatedCloseDate.ToString());
				
				// A year of 9999 is read as not closed, and ActualCloseDate is then left out.
				if (actOpportunity.ActualCloseDate.Year != 9999)
					properties.Add("ActualCloseDate", actOpportunity.ActualCloseDate.ToString());

				// Won and Lost become "Closed - Won" and "Closed - Lost"; any other status passes
				// through as its ToString text.
				if (actOpportunity.Status.ToString() == "Won")
				{
					properties.Add("Status", "Closed - Won");

				}
				else if (actOpportunity.Status.ToString() == "Lost")
				{
					properties.Add("Status", "Closed - Lost");

				}
				else
				{
					properties.Add("Status", actOpportunity.Status.ToString());
				}
			}
			catch (Exception e)
			{
				log.Warn("Error creating contact:" + e.Message);

				error = SyncErrorFactory.CreateSyncError();
				error.SyncStatus = SyncingStatus.WithError;
				error.Severity = SyncErrorSeverity.Warning;
				error.Category = SyncErrorCategory.Mapping;
				error.ErrorMessage = e.Message;
				error.ClassName = "ACTSDKGateway";
				error.MethodName = "CreatePELTERIAContact";
				error.DatabaseName = this.CurrentDatabaseName;
				error.DBUserName = this.CurrentUserName;

				return null;
			}

			// This call runs outside the try, so an exception here reaches the caller. It also
			// adds "OpportunityProductList" to properties, which must happen before the
			// constructor below reads them.
			PELTERIAOpportunityProduct[] oppProductArray =
				CreateOpportunityProducts(actOpportunity,
				properties,
				filter,
				pelteriaContactGUID,
				currentUserGUID,
				dbName,
				syncLogger,
				pelteriaUserName,
				isSendAllData);

			pelteriaOpportunity = new PELTERIAOpportunity(properties);
			pelteriaOpportunity.OpportunityProductList = oppProductArray;

			return pelteriaOpportunity;
		}


		/// <summary>
		/// Stores the opportunity's contact IDs as an ArrayList under "ContactList"; when
		/// GetContacts returns null the key is not added.
		/// </summary>
		private void GetOpportunityContactList(Opportunity actOpportunity, Hashtable properties)
		{
			ArrayList contactList = new ArrayList();
			ContactList oppContactList = actOpportunity.GetContacts(null);
			if (oppContactList == null)
				return;

			for (int i = 0; i < oppContactList.Count; i++)
			{
				// Only the first 1000 contacts are recorded; with 1500 contacts, indexes 1000 to
				// 1499 are passed over.
				if (i < 1000)
				{
				contactList.Add(oppContactList[i].ID);
			}
			}
			properties.Add("ContactList", contactList);
		}


		/// <summary>
		/// Returns null, and adds no "OpportunityProductList", when GetProducts returns null;
		/// otherwise the list in properties and the returned array hold the same products.
		/// </summary>
		private PELTERIAOpportunityProduct[] CreateOpportunityProducts(Opportunity actOpportunity,
				Hashtable properties,
				DTOFilter filter,
				string pelteriaContactGUID,
				string currentUserGUID,
			String dbName,
			SyncLogger syncLogger,
			string pelteriaUserName,
			bool isSendAllData)
		{
			ArrayList list = new ArrayList();
			CustomEntityList<OpportunityProduct> opp_product_list = actOpportunity.GetProducts(null);
			if (opp_product_list == null)
				return null;

			PELTERIAOpportunityProduct pelteriaProduct = null;
			OpportunityProduct actOppProduct = null;
			for (int x = 0; x < opp_product_list.Count; x++)
			{
				actOppProduct = opp_product_list[x];
				pelteriaProduct = LoadPELTERIAOpportunityProduct(actOppProduct);

				if (pelteriaProduct != null)
				{
					bool bGUIDExist = false;
					// With isSendAllData set, every product is sent as new ("N") and the sync log
					// is not consulted.
					if (isSendAllData)
					{
						pelteriaProduct.UpdateType = "N";
					}
					else
					{
						// A count above zero means the sync log already holds this product for
						// this opportunity, contact, user, database and user name.
						if (syncLogger.IsOpportunityProductGUIDExist(pelteriaProduct.ID, actOpportunity.ID.ToString(), pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0)
						{
							bGUIDExist = true;
						}
						else
						{
							bGUIDExist = false;
						}
					
						SetUpdateType(pelteriaProduct, filter.LastSyncTime, filter.CurrentSyncTime, bGUIDExist);
					}

					// Products whose type is anything other than "U" are always sent.
					if (pelteriaProduct.UpdateType != "U")
					{
						list.Add(pelteriaProduct);
						continue;
					}

					// A "U" product is sent only when the sync scope changed and the log has no
					// record of it, and then it goes as new; otherwise it is left out of the list.
					if (filter.IsSyncingScopeChanged && !bGUIDExist)  // miss previously deleted product because of Syncing Period.
					{
						pelteriaProduct.UpdateType = "N";
						list.Add(pelteriaProduct);
					}
				}
			}

			properties.Add("OpportunityProductList", list);

			return (PELTERIAOpportunityProduct[])list.ToArray(typeof(PELTERIAOpportunityProduct));
		}


		/// <summary>
		/// Reuses the product cached in Registry under its Act ID, creating and caching one only
		/// when the lookup misses.
		/// </summary>
		private PELTERIAOpportunityProduct LoadPELTERIAOpportunityProduct(OpportunityProduct actOpportunityProduct)
		{
			PELTERIAOpportunityProduct pelteriaProduct = Registry.getPELTERIAOpportunityProduct(actOpportunityProduct.ID.ToString());
			if (pelteriaProduct == null)
			{
				pelteriaProduct = CreatePELTERIAOpportunityProduct(actOpportunityProduct);
				Registry.addPELTERIAOpportunityProduct(pelteriaProduct);
			}
			return pelteriaProduct;
		}


		/// <summary>
		/// Copies the ID, timestamps, name, item number, product ID, quantity, cost, price,
		/// discount and discount price into properties as strings; any exception is logged and
		/// yields null.
		/// </summary>
		private PELTERIAOpportunityProduct CreatePELTERIAOpportunityProduct(OpportunityProduct actOppProduct)
		{
			object sValue;
			string sETime = "";

			Hashtable properties = new Hashtable();
			PELTERIAOpportunityProduct pelteriaOppProduct;

			SyncError error = null;
			try
			{
				if (actOppProduct == null)
					return null;

				sValue = actOppProduct.ID;
				properties.Add("ID", sValue.ToString());

				sValue = actOppProduct.CreateDate;
				properties.Add("CTime", sValue.ToString());



				sValue = actOppProduct.EditDate;
				// When EditDate is null, the current local time is used as ETime.
				if (sValue != null)
				{
					sETime = sValue.ToString();
					properties.Add("ETime", sETime);
				}
				else
				{
					Resources.ResourceMgr.getResourceString("error.invalid.etime.activity");
					properties.Add("ETime", System.DateTime.Now.ToString());
					log.Debug("\tInvalid ETime field value for opp product: " + actOppProduct.Name);
				}



				sValue = actOppProduct.Name;
				properties.Add("Name", sValue.ToString());

				sValue = actOppProduct.ItemNumber;
				properties.Add("ItemNumber", sValue.ToString());

				sValue = actOppProduct.ProductID;
				properties.Add("ProductId", sValue.ToString());

				sValue = actOppProduct.Quantity;
				properties.Add("Quantity", sValue.ToString());

				sValue = actOppProduct.Cost;
				properties.Add("Cost", sValue.ToString());

				sValue = actOppProduct.Price;
				properties.Add("Price", sValue.ToString());

				sValue = actOppProduct.Discount;
				properties.Add("Discount", sValue.ToString());

				sValue = actOppProduct.DiscountPrice;
				properties.Add("DiscountPrice", sValue.ToString());

			}
			catch (Exception e)
			{
				log.Error(string.Format("Creating PELTERIAOpportunityProduct failed: {0}; Error is: {1}", actOppProduct.Name, e.Message), e);
				error = SyncErrorFactory.CreateSyncError();
				error.SyncStatus = SyncingStatus.WithError;
				error.Severity = SyncErrorSeverity.Warning;
				error.Category = SyncErrorCategory.Opportunity_Product;
				error.ErrorMessage = e.Message;
				error.ClassName = "ACTSDKGateway";
				error.MethodName = "CreatePELTERIAOpportunityProduct";
				error.DatabaseName = this.CurrentDatabaseName;
				error.DBUserName = this.CurrentUserName;


				return null;
			}

			pelteriaOppProduct = new PELTERIAOpportunityProduct(properties);
			return pelteriaOppProduct;
		}



		/// <summary>
		/// Returns without change when the contact or its opportunity is not found. The new Act
		/// entity is filled and saved by setOpportunityProductProperties, which may also write the
		/// new ID back through the ref argument.
		/// </summary>
		public override void InsertOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
		{
			log.Debug("InsertOpportunityProduct");

			Contact actContact = GetActContact(pelteriaContact.ID);
			if (actContact == null) return;

			Opportunity actOpportunity = GetActOpportunityForContact(pelteriaOpportunity.ID, pelteriaContact.ID);
			if (actOpportunity == null) return;

			CustomSubEntityManager<OpportunityProduct> opp_product_mgr = m_actFramework.Products.OpportunityProductManager;
			OpportunityProduct actOppProduct = opp_product_mgr.CreateCustomEntity();
			
			setOpportunityProductProperties(pelteriaOppProduct, actOppProduct, actOpportunity);

			log.Debug("/InsertOpportunityProduct");
		}

		public override void UpdateOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
		{
			Opportunity actOpportunity = GetActOpportunityForContact(pelteriaOpportunity.ID, pelteriaContact.ID);
			if (actOpportunity == null) return;

			CustomSubEntityManager<OpportunityProduct> opp_product_mgr = m_actFramework.Products.OpportunityProductManager;

			// A product with no ID has never reached Act, so it is inserted instead of updated.
			if(pelteriaOppProduct.ID == null || pelteriaOppProduct.ID.Equals("")){
				InsertOpportunityProduct(ref pelteriaOppProduct, pelteriaOpportunity, pelteriaContact);
				return;
			}

			// new Guid throws FormatException when the ID is not GUID text; nothing here catches
			// it.
			CustomEntityList<OpportunityProduct> opp_product_list = m_actFramework.Products.GetOpportunityProduct(new Guid(pelteriaOppProduct.ID));

			if (opp_product_list == null || opp_product_list.Count == 0)
			{
				log.Warn("Opportunity product has been deleted from database.");
				return;
			}

			// Only the first matching product is updated.
			OpportunityProduct actOppProduct = opp_product_list[0];
			setOpportunityProductProperties(pelteriaOppProduct, actOppProduct, actOpportunity);
		}



		/// <summary>
		/// Copies the known property keys onto the Act product, links it to opp and saves it. A
		/// failure in Convert.ToDecimal or new Guid is not caught, reaches the caller, and stops
		/// the method before Update runs.
		/// </summary>
		private void setOpportunityProductProperties(PELTERIAOpportunityProduct pelteriaOppProduct, OpportunityProduct actOppProduct, Opportunity opp)
		{
			log.Info("Set opportunity product properties");

			#region properties
			// When BBID is not -1, the PELTERIA product is marked "U" and takes the Act ID, so the
			// caller sees the ID of the record in Act.
			if (pelteriaOppProduct.BBID != -1)
			{
				pelteriaOppProduct.UpdateType = "U";
				pelteriaOppProduct.ID = actOppProduct.ID.ToString();
			}

			if (pelteriaOppProduct.Properties != null)
			{
				System.Collections.IDictionaryEnumerator enumerator = pelteriaOppProduct.Properties.GetEnumerator();
				string prop;
				while (enumerator.MoveNext())
				{
					prop = (string)enumerator.Key;
					if (prop == "Name")
					{
						actOppProduct.Name = pelteriaOppProduct.Properties[prop].ToString();
					}
					else if (prop == "ItemNumber")
					{
						actOppProduct.ItemNumber = pelteriaOppProduct.Properties[prop].ToString();
					}
					else if (prop == "Cost")
					{
						actOppProduct.Cost = Convert.ToDecimal(pelteriaOppProduct.Properties[prop]);
					}
					else if (prop == "Discount")
					{
						actOppProduct.Discount = Convert.ToDecimal(pelteriaOppProduct.Properties[prop]);
					}
					else if (prop == "Price")
					{
						actOppProduct.Price = Convert.ToDecimal(pelteriaOppProduct.Properties[prop]);
					}
					else if (prop == "Quantity")
					{
						actOppProduct.Quantity = Convert.ToDecimal(pelteriaOppProduct.Properties[prop]);
					}
					else if (prop == "ProductId")
					{
						actOppProduct.ProductID = new Guid(pelteriaOppProduct.Properties[prop].ToString());
					}
					else
					{
						// Keys other than the seven handled above are ignored.
						log.Debug("");
					}
				}
			}

			// Linking has to come before Update so that the saved product belongs to the
			// opportunity.
			actOppProduct.SetOpportunities(this.m_actFramework.Opportunities.GetOpportunityAsOpportunityList(opp));
			actOppProduct.Update();

			#endregion properties


			log.Info("/Set opportunity product properties");
		}


		#region dispose
		/// <summary>
		/// LogOff runs before the framework is disposed, and only when disposing with a framework
		/// present; the base call always runs last.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && PELTERIAActFramework != null)
			{
				LogOff();

				// Cleanup managed resources.
				PELTERIAActFramework.Dispose();
			}
			// Always cleanup unmanaged resources last.
			base.Dispose(disposing);
		}

		#endregion dispose

		#region Nested class

		private class ContactNameParts
		{
			public string FirstName = "";
			public string LastName = "";
			public string MiddleName = "";

			public ContactNameParts()
			{
			}

			/// <summary>
			/// Writes only when the first or last name differs. For example, "Ann" and "Lee" give
			/// the FullName "Ann Lee", and the middle part is set to empty.
			/// </summary>
			public void updateNameParts(Contact contact)
			{
				Contact.ContactFieldCollection fld = contact.ContactFields;
				if (contact.FirstName != this.FirstName || contact.LastName != this.LastName)
				{
					contact.FullName = this.FirstName + " " + this.LastName;
					fld.SetNameParts(this.FirstName + " " + this.LastName, this.FirstName, "", this.LastName);
				}
			}

		}

		#endregion Nested class

		#region Act Group Comparer
		/// <summary>
		/// Orders Act groups by Name. Ascending puts null first and descending puts it last;
		/// casting anything other than a Group throws InvalidCastException.
		/// </summary>
		public class ActGroupComparer : IComparer
		{
			private SortDirection m_direction;

			/// <summary>
			/// m_direction keeps the enum's default value.
			/// </summary>
			public ActGroupComparer()
			{
			}

			public ActGroupComparer(SortDirection direction)
			{
				this.m_direction = direction;
			}

			int IComparer.Compare(System.Object x, System.Object y)
			{
				Act.Framework.Groups.Group actGroupX = (Act.Framework.Groups.Group)x;
				Act.Framework.Groups.Group actGroupY = (Act.Framework.Groups.Group)y;

				if (actGroupX == null && actGroupY == null)
					return 0;
				else if (actGroupX == null && actGroupY != null)
				{
					if (m_direction == SortDirection.DESC) return 1;

					return -1;
				}
				else if (actGroupX != null && actGroupY == null)
				{
					if (m_direction == SortDirection.DESC) return -1;

					return 1;
				}
				else
				{
					// DESC swaps the operands, which reverses the string order.
					if (m_direction == SortDirection.DESC)
						return actGroupY.Name.CompareTo(actGroupX.Name);
					else
						return actGroupX.Name.CompareTo(actGroupY.Name);
				}
			}
		}
		#endregion 


	}
}
