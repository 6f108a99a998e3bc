/*
 * Reads opportunities, products, sales processes and secondary contacts from the Act database
 * through the Act framework, and turns them into PELTERIA domain objects for syncing. For
 * opportunities, a filter builder turns a DTOFilter into Act criteria for status, visibility,
 * process, user and edit date, and GetOpportunitySortCriteria supplies the order.
 * GetOpportunitiesForContact runs the query for one contact, keeps only the opportunities whose
 * first linked contact is that contact, and hands them to CreateOpportunities, which converts them
 * and sets their update type from the sync log. Converted opportunities and secondary contacts are
 * cached in the shared Registry by Act ID, so every request for the same ID gets the same object.
 * The filter builders also write default statuses and processes back into the DTOFilter, and most
 * methods log a warning and return null when an exception occurs.
 */
using System;
using System.Collections;
using Act.Framework;
using Act.Framework.Opportunities;
using Act.Framework.MutableEntities;
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Shared.Collections;
using System.Collections.Generic;

using Norreren.Logging;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Tapi2Lib;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.DBSyncLog;
using SyncLog = Norreren.PELTERIA.DBSyncLog;
using System.Windows.Forms;
using Act.Framework.Users;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
    /// <summary>    
    /// Please see the comment in the <see cref="Norreren.PELTERIA.DBManager.DBGateway"/> class
    /// to understand why we need this class.
    /// This class is a concrete implementation of actual Contact Database.
    /// This class is dealing with Act Database.    
    /// </summary>
    public partial class ACTSDKGateway : DBGateway
    {
        /// <summary>
        /// Loads the PELTERIA secondary contact from the secondary contact
        /// from the ACT DB contact.
        /// </summary>
        /// <param name="actContact"></param>
        /// <returns></returns>
        private PELTERIASecondaryContact LoadPELTERIASecondaryContact(Act.Framework.Contacts.Contact actContact)
        {
            // The registry keeps one PELTERIASecondaryContact per Act contact ID, and a new one is
            // created and stored only on the first request.
            PELTERIASecondaryContact secondaryContact = this.Registry.getPELTERIASecondaryContact(actContact.ID.ToString());

            if (secondaryContact == null)
            {
                secondaryContact = this.CreatePELTERIASecondaryContact(actContact);
                this.Registry.addPELTERIASecondaryContact(secondaryContact);
            }

            return secondaryContact;
        }

        #region methods for deleted section
        /// <summary>
        /// Finds the secondary contact GUIDs in secondaryContactsGuids that no longer exist under
        /// the given Act contact, and returns them as stub objects with UpdateType "D" and only the
        /// ID set. A null secondaryContactsGuids throws before the try block, so that exception
        /// reaches the caller.
        /// </summary>
        public override Norreren.PELTERIA.DomainModel.PELTERIASecondaryContact[] GetDeletedSecondaryContacts(string contactGuid, string[] secondaryContactsGuids)
        {
            log.Debug("Get deleted SecondaryContacts");

            Act.Framework.Contacts.ContactList secondaryContactList = null;

            // The GUIDs are copied into an ArrayList so that those still found in Act can be
            // removed one by one, leaving only the missing ones.
            ArrayList secondaryContactGuidArrayList = new ArrayList();
            for (int i = 0; i < secondaryContactsGuids.Length; i++)
            {
                secondaryContactGuidArrayList.Add(secondaryContactsGuids[i]);
            }
            PELTERIASecondaryContact[] secondaryContacts = null;

            SyncError err = null;

            try
            {
                Act.Framework.Contacts.Contact contact = GetActContact(contactGuid);
                // GetTableName gives the table that holds FULLNAME, and the sort field descriptor
                // is looked up as that table name plus ".FULLNAME".
                string tableName = GetTableName("FULLNAME");

                Act.Framework.Contacts.ContactFieldDescriptor sortField =
                    PELTERIAActFramework.Contacts.GetFieldDescriptor(tableName + ".FULLNAME", true) as
                    Act.Framework.Contacts.ContactFieldDescriptor;

                SortCriteria[] sortCriteria =
                    new SortCriteria[] { new SortCriteria(sortField, System.ComponentModel.ListSortDirection.Ascending) };


                // The sort only orders the list, and it does not change which GUIDs remain after
                // the removal step below.
                secondaryContactList = PELTERIAActFramework.Contacts.GetSecondaryContacts(sortCriteria, contact);

                if (secondaryContactList != null)
                {
                    // Each secondary contact still in Act is removed from the pending list by its
                    // ID string. ArrayList.Remove drops only the first match, so a GUID passed in
                    // twice stays in the list once and is reported as deleted.
                    for (int i = 0; i < secondaryContactList.Count; i++)
                    {
                        if (secondaryContactList[i] != null)
                            if (secondaryContactGuidArrayList.Contains(secondaryContactList[i].ID.ToString()))
                                secondaryContactGuidArrayList.Remove(secondaryContactList[i].ID.ToString());
                    }
                }


                // When every GUID is still present, the result is null and not an empty array.
                if (secondaryContactGuidArrayList.Count == 0)
                {
                    return null;
                }

                // For example, input {A, B, C} with Act returning A and C leaves {B}, so one stub
                // is built with ID B and UpdateType "D".
                secondaryContacts = new PELTERIASecondaryContact[secondaryContactGuidArrayList.Count];
                for (int i = 0; i < secondaryContactGuidArrayList.Count; i++)
                {
                    secondaryContacts[i] = new PELTERIASecondaryContact();
                    secondaryContacts[i].ID = (string)secondaryContactGuidArrayList[i];
                    secondaryContacts[i].UpdateType = "D";
                }
            }
            catch (Exception ex)
            {
                // After a failure the method returns whatever secondaryContacts holds, which is
                // null if the failure came before the array was built.
                log.Warn("Retrieving deleted SecondaryContacts failed: " + ex.Message);

                err = SyncErrorFactory.CreateSyncError();
                err.SyncStatus = SyncingStatus.SYNCERROR;
                err.Severity = SyncErrorSeverity.SEVERITY_HIGH;
                err.Category = SyncErrorCategory.ErrCategory_GetDeletedSecondaryContacts;
                err.ErrorMessage = ex.Message;
                err.ClassName = "ACTSDKGateway";
                err.MethodName = "GetDeletedSecondaryContacts";
                err.DatabaseName = CurrentDatabaseName;
                err.DBUserName = CurrentUserName;
            }

            log.Debug("/Get deleted SecondaryContacts");
            return secondaryContacts;
        }
       
        #endregion

        #region Opportunity Filter
        /// <summary>
        /// Sorts opportunities by OPENDATE in descending order, so the most recently opened come
        /// first.
        /// </summary>
        private SortCriteria[] GetOpportunitySortCriteria()
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor mefd =
                PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptor("OPENDATE");

            SortCriteria[] sortCriteria = new SortCriteria[]
                            { 
                                new SortCriteria(mefd, System.ComponentModel.ListSortDirection.Descending) 
                            };

            return sortCriteria;

        }

        /// <summary>
        /// Builds the Act criteria list for an opportunity query from the DTOFilter: status values,
        /// visibility, process names, the users in OpportunityUserInfoList and, only for a
        /// differential sync with an unchanged scope, an EDITDATE window. When filter.Statuses (in
        /// send-all mode) or filter.Processes is null, the defaults used are written back into the
        /// filter. Any exception makes the method return null.
        /// </summary>
        private IFilterCriteria[] GetOpportunityFilterByProcess(DTOFilter filter, bool isSendAllData)
        {
            ArrayList alFilterCriteria = new ArrayList();
            SyncError err = null;
            IFilterCriteria[] resultFilter = null;

            try
            {
                MutableEntityFieldDescriptor statusField = PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptor("STATUSNUM");
                String[] statuses = null;

                // Only a send-all run honours the configured statuses, and a differential run
                // always queries all four status values.
                if (isSendAllData)
                {
                    if (filter.Statuses != null)
                    { //convert configured status from string to number.
                        statuses = new String[filter.Statuses.Length];
                        for (int i = 0; i < filter.Statuses.Length; i++)
                        {
                            // Names are compared exactly, case included, and any value that is not
                            // one of the first three names maps to "3", so "Inactive" and an
                            // unknown name both give "3".
                            if (filter.Statuses[i] == "Open")
                                statuses[i] = "0";
                            else if (filter.Statuses[i] == "Closed - Won")
                                statuses[i] = "1";
                            else if (filter.Statuses[i] == "Closed - Lost")
                                statuses[i] = "2";
                            else
                                statuses[i] = "3";
                        }

                    }
                    else
                    {  //Empty status filter means all.
                        statuses = new String[4];
                        statuses[0] = "0"; //Open
                        statuses[1] = "1"; //Closed - Won
                        statuses[2] = "2"; //Closed - Lost
                        statuses[3] = "3"; //Inactive
                        // The full list of names is written back so later code sees which statuses
                        // were applied.
                        filter.Statuses = new String[] { "Open", "Closed - Won", "Closed - Lost", "Inactive" };
                    }
                }
                else
                {
                    // In a differential sync filter.Statuses is ignored, so status changes in any
                    // direction are picked up.
                    statuses = new String[4];
                    statuses[0] = "0"; //Open
                    statuses[1] = "1"; //Closed - Won
                    statuses[2] = "2"; //Closed - Lost
                    statuses[3] = "3"; //Inactive

                }

                InFilterCriteria inFilterStatus = new InFilterCriteria(statusField, statuses);
                if (inFilterStatus != null)
                {
                    alFilterCriteria.Add(inFilterStatus);
                }

                //for visibility
                PrivateFilterCriteria privateFilter;
                // The visibility criteria is added only when it yields a clause, and a null clause
                // means no visibility restriction is applied.
                privateFilter = new PrivateFilterCriteria(filter.Visibility);

                if (privateFilter.GetClause() != null)
                {
                    alFilterCriteria.Add(privateFilter);
                }

                MutableEntityFieldDescriptor processesField = PELTERIAActFramework.Opportunities.GetProcessFieldDescriptor();
                String[] processes = null;
                // Configured processes are matched by ProcessName only.
                if (filter.Processes != null)
                {
                    processes = new String[filter.Processes.Length];
                    for (int i = 0; i < filter.Processes.Length; i++)
                    {
                        processes[i] = filter.Processes[i].ProcessName;
                    }
                }
                else
                {
                    // GetPELTERIAProcessList leaves out processes that have no stages, so their
                    // names never reach the process criteria.
                    PELTERIAProcess[] pelteriaProcesses = GetPELTERIAProcessList();
                    processes = new String[pelteriaProcesses.Length];
                    for (int i = 0; i < pelteriaProcesses.Length; i++)
                    {
                        processes[i] = pelteriaProcesses[i].ProcessName;
                    }

                    // The filter is given the full process list, so later steps see the processes
                    // that were applied. If GetPELTERIAProcessList returns null, the next line throws,
                    // and the method returns null.
                    filter.Processes = pelteriaProcesses;
                }

                InFilterCriteria inFilterProcess = new InFilterCriteria(processesField, processes);
                if (inFilterProcess != null)
                {
                    alFilterCriteria.Add(inFilterProcess);
                }

                //the current user for accessing the opportunity
                MutableEntityFieldDescriptor userField = PELTERIAActFramework.Opportunities.GetUserFieldDescriptor();
                int j = 0;
                // The keys of OpportunityUserInfoList become the user values. An empty list gives
                // an empty array, and the criteria is still added.
                String[] users = new String[filter.OpportunityUserInfoList.Count];
                foreach (String key in filter.OpportunityUserInfoList.Keys)
                {
                    users[j] = key;
                    j++;
                }

                InFilterCriteria inFilterUser = new InFilterCriteria(userField, users);
                if (inFilterUser != null)
                {
                    alFilterCriteria.Add(inFilterUser);
                }
               
                //the opportunity update history filter
 
                //using Opportunities.EDITDATE
                MutableEntityFieldDescriptor updateField = PELTERIAActFramework.Opportunities.GetFieldDescriptor("TBL_OPPORTUNITY.EDITDATE", true);
                // The window runs from LastSyncTime to CurrentSyncTime on the opportunity table's
                // EDITDATE field, named here with a fixed table name.
                DateFilterCriteria dateFilterCriteria = new DateFilterCriteria(updateField, filter.LastSyncTime, filter.CurrentSyncTime);
                // The date window is used only for a differential sync with an unchanged scope.
                // For example, with isSendAllData false and IsSyncingScopeChanged true, it is left
                // out and all matching opportunities are returned.
                if (!isSendAllData && !filter.IsSyncingScopeChanged && dateFilterCriteria != null) alFilterCriteria.Add(dateFilterCriteria);

                // ToArray with a type argument builds a typed IFilterCriteria[], which the cast
                // needs.
                if (alFilterCriteria.Count > 0)
                    resultFilter = (IFilterCriteria[])alFilterCriteria.ToArray(typeof(IFilterCriteria));
                       
            }
            catch (Exception ex)
            {
                // A failure while building any part of the criteria discards the whole list, and
                // the caller gets null.
                Exception innerException = ex.InnerException;
                log.Warn("GetOpportunityFilter by process failed: " + ex.Message);
                err = SyncErrorFactory.CreateSyncError();
                err.SyncStatus = SyncingStatus.SYNCERROR;
                err.Severity = SyncErrorSeverity.SEVERITY_HIGH;
                err.Category = SyncErrorCategory.ErrCategory_ApplyOpporFilters;
                err.ErrorMessage = ex.Message;
                err.ClassName = "ACTSDKGateway";
                err.MethodName = "GetOpportunityFilterByProcess";
                err.DatabaseName = CurrentDatabaseName;
                err.DBUserName = CurrentUserName;
                return null;
            }


            return resultFilter;
        }

        /// <summary>
        /// Builds the same criteria as GetOpportunityFilterByProcess, with two differences: the
        /// EDITDATE table name comes from GetOpportunityTableName, and the date window is added in
        /// every run, send-all and scope-changed included.
        /// </summary>
        private IFilterCriteria[] GetOpportunityFilterByProcessAndEditDate(DTOFilter filter, bool isSendAllData)
        {
            ArrayList alFilterCriteria = new ArrayList();
            SyncError err = null;
            IFilterCriteria[] resultFilter = null;

            try
            {
                MutableEntityFieldDescriptor fieldDescriptors = PELTERIAActFramework.Opportunities.GetMutableEntityFieldDescriptor("STATUSNUM");
                String[] statuses = null;

                // Status handling matches GetOpportunityFilterByProcess: configured names apply
                // only in send-all mode, and unknown names map to "3".
                if (isSendAllData)
                {
                    if (filter.Statuses != null)
                    { //convert configured status from string to number.
                        statuses = new String[filter.Statuses.Length];
                        for (int i = 0; i < filter.Statuses.Length; i++)
                        {
                            if (filter.Statuses[i] == "Open")
                                statuses[i] = "0";
                            else if (filter.Statuses[i] == "Closed - Won")
                                statuses[i] = "1";
                            else if (filter.Statuses[i] == "Closed - Lost")
                                statuses[i] = "2";
                            else
                                statuses[i] = "3";
                        }

                    }
                    else
                    {  //Empty status filter means all.
                        statuses = new String[4];
                        statuses[0] = "0"; //Open
                        statuses[1] = "1"; //Closed - Won
                        statuses[2] = "2"; //Closed - Lost
                        statuses[3] = "3"; //Inactive
                        // Written back into the filter as in GetOpportunityFilterByProcess.
                        filter.Statuses = new String[] { "Open", "Closed - Won", "Closed - Lost", "Inactive" };
                    }
                }
                else
                {
                    statuses = new String[4];
                    statuses[0] = "0"; //Open
                    statuses[1] = "1"; //Closed - Won
                    statuses[2] = "2"; //Closed - Lost
                    statuses[3] = "3"; //Inactive

                }

                InFilterCriteria inFilterStatus = new InFilterCriteria(fieldDescriptors, statuses);
                if (inFilterStatus != null)
                {
                    alFilterCriteria.Add(inFilterStatus);
                }

                //for visibility
                PrivateFilterCriteria privateFilter;
                privateFilter = new PrivateFilterCriteria(filter.Visibility);

                if (privateFilter.GetClause() != null)
                {
                    alFilterCriteria.Add(privateFilter);
                }

                MutableEntityFieldDescriptor processesField = PELTERIAActFramework.Opportunities.GetProcessFieldDescriptor();
                String[] processes = null;
                if (filter.Processes != null)
                {
                    processes = new String[filter.Processes.Length];
                    for (int i = 0; i < filter.Processes.Length; i++)
                    {
                        processes[i] = filter.Processes[i].ProcessName;
                    }
                }
                else
                {
                    // A null filter.Processes is filled with the stage-bearing processes from Act,
                    // as in the other builder.
                    PELTERIAProcess[] pelteriaProcesses = GetPELTERIAProcessList();
                    processes = new String[pelteriaProcesses.Length];
                    for (int i = 0; i < pelteriaProcesses.Length; i++)
                    {
                        processes[i] = pelteriaProcesses[i].ProcessName;
                    }

                    // The filter is given the full process list, so later steps see the processes
                    // that were applied. If GetPELTERIAProcessList returns null, the next line throws,
                    // and the method returns null.
                    filter.Processes = pelteriaProcesses;
                }

                InFilterCriteria inFilterProcess = new InFilterCriteria(processesField, processes);
                if (inFilterProcess != null)
                {
                    alFilterCriteria.Add(inFilterProcess);
                }

                //the current user for accessing the opportunity
                MutableEntityFieldDescriptor userField = PELTERIAActFramework.Opportunities.GetUserFieldDescriptor();
                int j = 0;
                // Every key of OpportunityUserInfoList becomes one allowed user value.
                String[] users = new String[filter.OpportunityUserInfoList.Count];
                foreach(String key in filter.OpportunityUserInfoList.Keys)
                {
                    users[j] = key;
                    j++;
                }

                InFilterCriteria inFilterUser = new InFilterCriteria(userField, users);
                if (inFilterUser != null)
                {
                    alFilterCriteria.Add(inFilterUser);
                }

                //the opportunity update history filter

                //using Opportunities.EDITDATE
                string OpportunityeditdateTableName = GetOpportunityTableName("EDITDATE");                                                      
                // The table holding EDITDATE is looked up rather than fixed, and the descriptor is
                // requested as that table name plus ".EDITDATE".
                MutableEntityFieldDescriptor updateField = PELTERIAActFramework.Opportunities.GetFieldDescriptor(OpportunityeditdateTableName + ".EDITDATE", true);
                DateFilterCriteria dateFilterCriteria = new DateFilterCriteria(updateField, filter.LastSyncTime, filter.CurrentSyncTime);
                // A newly constructed object is never null, so the date window is added whatever
                // isSendAllData and IsSyncingScopeChanged are.
                if (dateFilterCriteria != null) alFilterCriteria.Add(dateFilterCriteria);

                if (alFilterCriteria.Count > 0)
                    resultFilter = (IFilterCriteria[])alFilterCriteria.ToArray(typeof(IFilterCriteria));

            }
            catch (Exception ex)
            {
                // On failure the caller gets null instead of a partial criteria list.
                Exception innerException = ex.InnerException;
                log.Warn("GetOpportunityFilter by process failed: " + ex.Message);
                err = SyncErrorFactory.CreateSyncError();
                err.SyncStatus = SyncingStatus.SYNCERROR;
                err.Severity = SyncErrorSeverity.SEVERITY_HIGH;
                err.Category = SyncErrorCategory.ErrCategory_ApplyOpporFilters;
                err.ErrorMessage = ex.Message;
                err.ClassName = "ACTSDKGateway";
                err.MethodName = "GetOpportunityFilterByProcess";
                err.DatabaseName = CurrentDatabaseName;
                err.DBUserName = CurrentUserName;
                return null;
            }


            return resultFilter;
        }

        #endregion

        #region For PELTERIA Product and Process List
        /// <summary>
        /// Lists all Act products and converts them to PELTERIAProduct objects, skipping null
        /// entries. The result is null when Act returns no list or an empty one.
        /// </summary>
        public override Norreren.PELTERIA.DomainModel.PELTERIAProduct[] GetPELTERIAProducts()
        {
            ProductList products = m_actFramework.Products.GetProducts(null);
            Product product;
            ArrayList alProducts = new ArrayList();


            if (products != null)
            {
                for (int i = 0; i < products.Count; i++)
                {
                    product = (Product)products[i];
                    if (product != null)
                    {
                        alProducts.Add(product);
                    }
                }
            }
            else
            {
                // A null product list shows a message box and then falls through to the null
                // return.
                MessageBox.Show("products are not available...");
            }


            // Null is returned when there are no products, and never an empty array.
            // GetPELTERIAProducts(ArrayList) can still return an empty array if every conversion gives
            // null.
            if (alProducts.Count > 0)
            {
                return GetPELTERIAProducts(alProducts);
            }

            return null;
        }

        /// <summary>
        /// Lists the Act sales processes and converts them. The result is null when Act has none,
        /// and it can be an empty array when every process lacks stages, because the conversion
        /// drops those.
        /// </summary>
        public override Norreren.PELTERIA.DomainModel.PELTERIAProcess[] GetPELTERIAProcessList()
        {
            Process[] processes = m_actFramework.StageManager.Processes;
            Process process;
            ArrayList alProcesses = new ArrayList();


            if (processes != null)
            {
                for (int i = 0; i < processes.Length; i++)
                {
                    process = processes[i];
                    if (process != null)
                    {
                        alProcesses.Add(process);
                    }
                }
            }
            else
            {
                // A null process array shows a message box and then falls through to the null
                // return.
                MessageBox.Show("Processes are not available...");
            }


            if (alProcesses.Count > 0)
            {
                return GetPELTERIAProcessList(alProcesses);
            }

            return null;
        }

        /// <summary>
        /// Converts a list of Act products, skipping any that convert to null. It always returns an
        /// array, which may be empty.
        /// </summary>
        private PELTERIAProduct[] GetPELTERIAProducts(ArrayList al)
        {
            ArrayList pelteriaProducts = new ArrayList();
            {
                Product actProduct;
                PELTERIAProduct pelteriaProduct;

                for (int i = 0; i < al.Count; i++)
                {
                    actProduct = (Product)al[i];
                    pelteriaProduct = this.getPELTERIAProduct(actProduct);
                    if (pelteriaProduct != null)
                    {
                        pelteriaProducts.Add(pelteriaProduct);
                    }
                }
            }

            return (PELTERIAProduct[])pelteriaProducts.ToArray(typeof(PELTERIAProduct));
        }

        /// <summary>
        /// Keeps only processes whose converted stage array has at least one entry. For example, a
        /// process with a null Stages array gets null ProcessStages and is left out.
        /// </summary>
        private PELTERIAProcess[] GetPELTERIAProcessList(ArrayList al)
        {
            ArrayList pelteriaProcesses = new ArrayList();
            {
                Process actProcess;
                PELTERIAProcess pelteriaProcess;

                for (int i = 0; i < al.Count; i++)
                {
                    actProcess = (Process)al[i];
                    pelteriaProcess = this.getPELTERIAProcess(actProcess);
                    if (pelteriaProcess != null && pelteriaProcess.ProcessStages != null && pelteriaProcess.ProcessStages.Length > 0)
                    {
                        pelteriaProcesses.Add(pelteriaProcess);
                    }
                }
            }

            return (PELTERIAProcess[])pelteriaProcesses.ToArray(typeof(PELTERIAProcess));
        }

        /// <summary>
        /// Looks up a stage ID from a process name and a stage name, both compared exactly with
        /// case. The first process with a matching name is searched. An empty string is returned
        /// when the process or the stage is not found.
        /// </summary>
        private string getStageIdByName(string processName, string stageName)
        {
            string ret = "";
            Process proc = null;

            Process[] processes = m_actFramework.StageManager.Processes;
            Process process;
            if (processes != null)
            {
                for (int i = 0; i < processes.Length; i++)
                {
                    process = processes[i];
                    if (process != null)
                    {
                        if (process.Name == processName)
                        {
                            proc = process;
                            break;
                        }
                    }
                }
            }

            if (proc != null)
            {
                for (int i = 0; i < proc.Stages.Length; i++)
                {
                    Stage stage = proc.Stages[i];
                    if (stage != null)
                    {
                        if (stage.Name == stageName)
                        {
                            // The stage ID is returned as its string form, the same form used for
                            // PELTERIAStage.StageId.
                            ret = stage.ID.ToString();
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Copies the Act product into a new PELTERIAProduct. ProductId and ID both hold the Act
        /// product ID as a string.
        /// </summary>
        private PELTERIAProduct getPELTERIAProduct(Product product)
        {
            PELTERIAProduct pelteriaProduct = new PELTERIAProduct();

            pelteriaProduct.ProductId = product.ID.ToString();
            pelteriaProduct.ID = product.ID.ToString();
            pelteriaProduct.Name = product.Name;
            pelteriaProduct.ItemNumber = product.ItemNumber;
            pelteriaProduct.Cost = product.Cost;
            pelteriaProduct.Price = product.Price;

            
            return pelteriaProduct;
        }

        /// <summary>
        /// Copies the Act process into a new PELTERIAProcess, with its stages converted by
        /// getPELTERIAProcessStages.
        /// </summary>
        private PELTERIAProcess getPELTERIAProcess(Process process)
        {
            PELTERIAProcess pelteriaProcess = new PELTERIAProcess();

            pelteriaProcess.ProcessId = process.ID.ToString();
            pelteriaProcess.ID = process.ID.ToString();
            pelteriaProcess.ProcessName = process.Name;
            // An empty name or description becomes a single space, while null is left as it is,
            // since only "" is compared.
            if (pelteriaProcess.ProcessName == "")
                pelteriaProcess.ProcessName = " ";
            pelteriaProcess.ProcessDescription = process.Description;
            if (pelteriaProcess.ProcessDescription == "")
                pelteriaProcess.ProcessDescription = " ";
            // A null Stages array gives null here, which makes GetPELTERIAProcessList(ArrayList)
            // drop this process.
            pelteriaProcess.ProcessStages = this.getPELTERIAProcessStages(process.Stages);

            // Only ProcessStatus.Active counts as active, and every other status gives false.
            if (process.Status == ProcessStatus.Active)
                pelteriaProcess.IsActive = true;
            else
                pelteriaProcess.IsActive = false;


            return pelteriaProcess;
        }

        /// <summary>
        /// Converts Act stages to PELTERIAStage objects and skips null entries. It returns null for
        /// a null input and an empty array when all entries are null.
        /// </summary>
        private PELTERIAStage[] getPELTERIAProcessStages(Stage[] stages)
        {
            if (stages == null)
                return null;

            ArrayList pelteriaStages = new ArrayList();
            {
                PELTERIAStage pelteriaStage;
                Stage stage;

                for (int i = 0; i < stages.Length; i++)
                {
                    stage = stages[i];
                    if (stage != null)
                    {

                        pelteriaStage = new PELTERIAStage();
                        pelteriaStage.ID = stage.ID.ToString();
                        pelteriaStage.StageId = stage.ID.ToString();

                        pelteriaStage.StageName = stage.Name;
                        // An empty stage name or description becomes a single space, as for
                        // processes.
                        if (pelteriaStage.StageName == "")
                            pelteriaStage.StageName = " ";

                        pelteriaStage.StageDescription = stage.Description;
                        if (pelteriaStage.StageDescription == "")
                            pelteriaStage.StageDescription = " ";

                        // StageOrdinal takes the stage's Number, and StageProbability is copied
                        // unchanged.
                        pelteriaStage.StageOrdinal = stage.Number;
                        pelteriaStage.StageProbability = stage.Probability;

                        // StageProcessID links each stage back to its owning process by that
                        // process's ID string.
                        pelteriaStage.StageProcessID = stage.Process.ID.ToString();

                        pelteriaStages.Add(pelteriaStage);
                    }
                }
            }

            return (PELTERIAStage[])pelteriaStages.ToArray(typeof(PELTERIAStage));
        }
        #endregion 

        /// <summary>
        /// GetOpportunities from ACT Database.
        /// </summary>
        /// <param name="sortCriteria">The sortCriteria of fields of Opportunities required sorting.</param>
        /// <param name="oppFilter">The filter criteria of Opportunities required filtering.</param>
        /// <returns>
        /// Return PELTERIAOpportunity array if success, Otherwise return 'null'.
        /// </returns> 
        private PELTERIAOpportunity[] GetOpportunitiesForContact(Act.Framework.Contacts.Contact contact
            , SortCriteria[] sortCriteria, IFilterCriteria[] oppFilter, DTOFilter filter, SyncLogger syncLogger, string currentUserGUID, string dbName, string pelteriaContactGUID, String pelteriaUserName
            ,Boolean isSendAllData)
        {            
             // Returns an empty array when opportunity sync is turned off, null when nothing
             // qualifies or a step fails, and otherwise the converted opportunities.
             log.Debug("GetOpportunitiesForContact: " + contact.FullName);

             SyncError err = null;
             PELTERIAOpportunity[] opportunities = null;

             //For the Scope of Sync, Opportunity checkbox
             if (!filter.SyncOpportunities)
                 return new PELTERIAOpportunity[0];

            // The Hashtable is keyed by opportunity ID, so an opportunity listed more than once by
            // the query is kept only once.
            Hashtable opportunitytable = new Hashtable();
            ArrayList alHistories = new ArrayList();
            int count = 0;                
        
            try
            {                    
                // The oppFilter passed here comes from one of the filter builders, so it already
                // narrows the query by status, process, user and possibly date.
                Act.Framework.Opportunities.OpportunityList opportunityList =
                    PELTERIAActFramework.Opportunities.GetOpportunitiesByContact(contact.ID,
                        sortCriteria, oppFilter);
                if (opportunityList != null)
                {
                    Act.Framework.Opportunities.Opportunity opp = null;
                    Act.Framework.Contacts.ContactList contactList = null;
                    for (int i = 0; i < opportunityList.Count; i++)
                    {
                        // In a differential sync, an opportunity must be created or modified at or
                        // after LastSyncTime, and created or modified before CurrentSyncTime. For
                        // example, with LastSyncTime 10:00 and CurrentSyncTime 11:00, one created
                        // at 09:00 and modified at 10:30 passes, while one created and modified at
                        // 11:30 fails the second test.
                        opp = opportunityList[i];

                        //for the differential sychronization
                        if (!isSendAllData && !filter.IsSyncingScopeChanged)
                        {
                            //in the period between the last sync and the current sync
                            if ((opp.Created >= filter.LastSyncTime || opp.LastModified >= filter.LastSyncTime) &&
                                (opp.Created < filter.CurrentSyncTime || opp.LastModified < filter.CurrentSyncTime))
                            {
                                //the contact of the opportunity must be the contact who switches to sycronzie  
                                contactList = opp.GetContacts(null);

                                // Only the first contact returned by GetContacts is compared, so
                                // an opportunity linked to this contact in a later position is not
                                // taken.
                                if (contactList != null && contactList.Count > 0)
                                {
                                    if (contactList[0].ID.Equals(contact.ID) && opportunitytable.ContainsKey(opp.ID) == false)
                                    {
                                        opportunitytable.Add(opp.ID, opp);
                                    }
                                }

                            }
                        }
                        else
                        {
                            //the contact of the opportunity must be the contact who switches to sycronzie                       
                            contactList = opp.GetContacts(null);

                                // In a send-all or scope-changed run there is no time window, and
                                // only the first-contact and duplicate checks apply.
                                if (contactList != null && contactList.Count > 0)
                                {
                                    if (contactList[0].ID.Equals(contact.ID) && opportunitytable.ContainsKey(opp.ID) == false)
                                    {
                                        opportunitytable.Add(opp.ID, opp);
                                    }
                                }

                        }
                    }
                }

                // Hashtable enumeration order is not guaranteed, so the order from sortCriteria is
                // not carried into alHistories.
                foreach (Guid key in opportunitytable.Keys)
                {
                    alHistories.Add((Opportunity)opportunitytable[key]);
                    count++;
                }

                // An empty alHistories makes CreateOpportunities return null, so a contact with no
                // qualifying opportunities gets null here, not an empty array.
                opportunities = CreateOpportunities(alHistories, filter, pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName, isSendAllData);
                                    
            }
            catch (Exception ex)
            {
                log.Warn("Retrieving opportunities failed: " + ex.Message);
                err = SyncErrorFactory.CreateSyncError();
                err.SyncStatus = SyncingStatus.SYNCERROR;
                err.Severity = SyncErrorSeverity.SEVERITY_HIGH;
                err.Category = SyncErrorCategory.ErrCategory_ApplyOpporFilters;
                err.ErrorMessage = ex.Message;
                err.ClassName = "ACTSDKGateway";
                err.MethodName = "GetOpportunitiesForContact";
                err.DatabaseName = CurrentDatabaseName;
                err.DBUserName = CurrentUserName;

                // A failure gives null, the same value as the no-match case.
                return null;
            }
            
            log.Debug("/GetOpportunitiesForContact: " + contact.FullName);
            return opportunities;
           
        }

        /// <summary>
        /// Converts Act opportunities into PELTERIA opportunities through the registry cache and
        /// sets each one's UpdateType. Entries that convert to null are skipped, and any exception
        /// discards the whole result and returns null.
        /// </summary>
        private PELTERIAOpportunity[] CreateOpportunities(ArrayList actOpportunitiesByProcess, DTOFilter filter, string pelteriaContactGUID, string currentUserGUID, string dbName, SyncLogger syncLogger, string pelteriaUserName, bool isSendAllData)
        {
            PELTERIAOpportunity[] oppts;
            ArrayList pelteriaOpportunities = new ArrayList();
            PELTERIAOpportunity opp = null;
            SyncError err = null;

            try
            {
                // If ACT Database is empty, then return null.
                if (actOpportunitiesByProcess == null || actOpportunitiesByProcess.Count == 0)
                {
                    // An empty or null input gives null, not an empty array.
                    return null;
                }

                bool isExist = false;
                for (int oppItr = 0; oppItr < actOpportunitiesByProcess.Count; oppItr++)
                {
                    Act.Framework.Opportunities.Opportunity actOpportunity =
                        (Act.Framework.Opportunities.Opportunity)actOpportunitiesByProcess[oppItr];
                    // LoadPELTERIAOpportunity can return a cached object shared through the
                    // Registry, so the UpdateType set below changes that shared instance.
                    opp = this.LoadPELTERIAOpportunity(actOpportunitiesByProcess[oppItr] as Opportunity, filter.OpportunityMappedFieldsList, filter, pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName, isSendAllData);
                    if (opp != null)
                    {
                        // In a send-all run every opportunity is marked "N" without looking at the
                        // sync log.
                        if (isSendAllData)
                            opp.UpdateType = "N";
                        else
                        {
                            // The sync log decides whether this opportunity GUID was already
                            // synced for this contact, user, database and PELTERIA user name, and
                            // any count above zero counts as existing.
                            if (syncLogger.IsOpportunityGUIDExist(opp.ID, pelteriaContactGUID, currentUserGUID, dbName, pelteriaUserName) > 0)
                            {
                                isExist = true;
                            }
                            else
                            {
                                isExist = false;
                            }
                            // isExist is set again on every pass of the loop, so no value carries
                            // over from the previous opportunity.
                            SetUpdateType(opp, filter.LastSyncTime, filter.CurrentSyncTime, isExist);
                        }
                        
                        pelteriaOpportunities.Add(opp);
                    }
                }

                oppts = (PELTERIAOpportunity[])pelteriaOpportunities.ToArray(typeof(PELTERIAOpportunity));
            }
            catch (Exception ex)
            {
                log.Warn("\tCreateOpportunities error: " + ex.Message);

                err = SyncErrorFactory.CreateSyncError();
                err.SyncStatus = SyncingStatus.SYNCERROR;
                err.Severity = SyncErrorSeverity.SEVERITY_HIGH;
                err.Category = SyncErrorCategory.ErrCategory_SynPELTERIAFromMobDevice;
                err.ErrorMessage = ex.Message;
                err.ClassName = "ACTSDKGateway";
                err.MethodName = "CreateOpportunities";
                err.DatabaseName = CurrentDatabaseName;
                err.DBUserName = CurrentUserName;
                return null;
            }

            return oppts;
        }

        private PELTERIAOpportunity LoadPELTERIAOpportunity(
            Act.Framework.Opportunities.Opportunity actOpportunity, SortedList oppMappedFieldList,DTOFilter filter, string pelteriaContactGUID, 
            string currentUserGUID, string dbName, SyncLogger syncLogger ,string pelteriaUserName, bool isSendAllData)
        {
            // The registry keeps one PELTERIAOpportunity per Act ID. A cached entry is returned as it
            // is, without being rebuilt from the current mapped fields or filter.
            PELTERIAOpportunity opp = this.Registry.getPELTERIAOpportunity(actOpportunity.ID.ToString());

            if (opp == null)
            {
                // On a cache miss the opportunity is built from the mapped fields and filter and
                // then stored, so every later call with the same Act ID returns this instance.
                opp = this.CreatePELTERIAOpportunity(actOpportunity, oppMappedFieldList,filter, pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName, isSendAllData);
                this.Registry.addPELTERIAOpportunity(opp);
            }

            return opp;
        }
        
    }
}
