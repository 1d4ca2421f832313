/*
 * Acts as the client-side data service for mass-scheduling screening groups, and forwards reads,
 * fills and updates to the web service facade. It gets the facade from RISDataStore.getInstance()
 * on every call and keeps no state between calls. The filter path loads panel XML into a
 * FilterFieldPanelFactory and turns each panel with a where clause into a table.field entry and a
 * condition. It then appends the template's master filter and its tables, and passes the result to
 * the facade to fetch matching patients or counts. AddPatientToGroup runs membership,
 * active-scheduling and filter checks in turn before writing through
 * UpdateScreenGroupXPatientTable. Failures come back as return values: a null data set, a count of
 * -1, or false with a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Qualerex.MassScheduling.Common;
using Qualerex.MassScheduling.Filters;
using Qualerex.MassScheduling.Services.Interface;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;
using Microsoft.Practices.CompositeUI;
using r2DynamicSearch.Filters;
using WebReference = Velneto.RISr2.Datastore.WebReference;
using MassGroups = Velneto.RISr2.Datastore.WebReference.MassSchedulingFilterGroups;

namespace Qualerex.MassScheduling.Services
{
    /// <summary>
    /// Registered with the CompositeUI service container as the IFilterData implementation, so
    /// consumers obtain it by interface.
    /// </summary>
    [Service(typeof(IFilterData))]
    public class FilterDataService : IFilterData
    {
        /// <summary>
        /// Returned through failedToAddMessage when the patient key is already present in the
        /// group's membership table.
        /// </summary>
        public const string PATIENT_BELONGS_TO_GROUP = "This patient already belongs to the screening group.";
        /// <summary>
        /// Returned when the group's template filter, restricted to the single patient key, gives
        /// null or no rows.
        /// </summary>
        public const string PATIENT_DOES_NOT_MATCH_MASTER_FILTER = "This patient does not match the master filter criteria and therefore cannot be added to the screening group.";
        /// <summary>
        /// Stripped from SITE_PERSON and SITE_PATIENT tokens in GetMasterFilterParticipatingTables,
        /// so those are listed as PERSON and PATIENT entries.
        /// </summary>
        public const string SITE_TABLE_PREFIX = "SITE_";

        /// <summary>
        /// Fetches the full filter-group data set. Several methods below call this and then select
        /// rows from it, so each of those calls makes its own round trip.
        /// </summary>
        public MassGroups GetFilterGroups()
        {
            var facade = Velneto.RISr2.Datastore.RISDataStore.getInstance() as WebReference.ServiceWse;
            MassGroups data = facade.GetFilterGroups();
            return data;
        }

        public MassGroups GetFilterGroupsByType(decimal screeningGroupTypeKey)
        {
            var facade = Velneto.RISr2.Datastore.RISDataStore.getInstance() as WebReference.ServiceWse;
            MassGroups data = facade.GetFilterGroupsByType(screeningGroupTypeKey);
            return data;
        }

        /// <summary>
        /// The string names the server-side operation to run. The Update and Fill methods below
        /// follow the same by-name pattern.
        /// </summary>
        public MassGroups GetFilterGroupTemplates()
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            MassGroups data = facade.GetMassSchedulingFilterGroupsByName("GetScreenGroupTemplate");
            return data;
        }

        public MassGroups GetFilterGroupMasterFilters()
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            MassGroups data = facade.GetMassSchedulingFilterGroupsByName("GetMasterFilters");
            return data;
        }
        
        public MassGroups GetPatientsByScreenGroup(decimal screenGroupKey)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            return facade.GetPatientsByScreenGroup(screenGroupKey);
        }

        public decimal UpdateMassSchedulingScreenGroupTemplates(MassGroups ds)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            return facade.UpdateMassSchedulingFilterGroupsByName(ds, "UpdateMMScreenGroupTemplateTable");
        }

        public decimal UpdateMassSchedulingMasterFilters(MassGroups ds)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            return facade.UpdateMassSchedulingFilterGroupsByName(ds, "UpdateMMMasterFilterTable");
        }

        /// <summary>
        /// General form of the two update methods above. UpdateScreenGroupXPatientTable uses it
        /// with its own operation name.
        /// </summary>
        public decimal UpdateMassSchedulingFiltersData(MassGroups ds, string methodName)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            return facade.UpdateMassSchedulingFilterGroupsByName(ds, methodName);
        }

        /// <summary>
        /// Fills the caller's data set in place instead of returning a new one.
        /// </summary>
        public void FillScreenGroupTemplates(MassGroups ds)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            facade.FillFilterGroupsTableByName(ds, "FillMMScreenGroupTemplateTable");
        }


        public void FillScreenGroups(MassGroups ds)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            facade.FillFilterGroupsTableByName(ds, "FillMMScreenGroupTable");
        }

        public void FillMasterFilters(MassGroups ds)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            facade.FillFilterGroupsTableByName(ds, "FillMMMasterFilterTable");
        }

        public void FillPatientsByScreenGroup(MassGroups ds, decimal screenGroupKey)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            facade.FillFilterGroupsPatientsByScreenGroup(ds, screenGroupKey);
        }

       
        /// <summary>
        /// Sends the where clause to the server and returns its string reply unchanged.
        /// </summary>
        public string ValidateMasterFilterSql(string whereClause)
        {
            WebReference.ServiceWse facade = RISDataStore.getInstance() as WebReference.ServiceWse;
            return facade.ValidateMasterFilterSql(whereClause);

        }

        /// <summary>
        /// Checks run in a fixed order: existing membership first, then active scheduling (unless
        /// ignoreDuplicates is set), then the group's template filter. Each failed check returns
        /// false with its own message, and the patient is written only when all three pass.
        /// duplicated is set only by the scheduling check, so a caller can tell that case apart and
        /// retry with ignoreDuplicates set.
        /// </summary>
        public bool AddPatientToGroup(AddPatientToGroupEventArgs addPatientToGroupEventArgs, out bool duplicated,
                                      out string failedToAddMessage)
        {
            duplicated = false;

            if (FiltersWorkItem.Logger.IsDebugEnabled)
                FiltersWorkItem.Logger.Debug(string.Format("Adding single patient {0}. to group {1}",
                                           addPatientToGroupEventArgs.PatientKey,
                                           addPatientToGroupEventArgs.ScreenGroupId));
            
            MassGroups patientsByGroup = GetPatientsByScreenGroup(addPatientToGroupEventArgs.ScreenGroupId);
            MassGroups.MM_SCREEN_GRP_X_PATIENTDataTable dtScreenGrpXPatient = patientsByGroup.MM_SCREEN_GRP_X_PATIENT;

            //check if patient already belonts to the group
            if (dtScreenGrpXPatient.Select("PATIENT_PERSON_KEY = " + addPatientToGroupEventArgs.PatientKey).Length > 0)
            {
                failedToAddMessage = PATIENT_BELONGS_TO_GROUP;
                return false;
            }

            // Any row with Active = 'Y' in the patient's scheduling for this screening group type
            // counts as a duplicate.
            DataTable patientScheduling = getPatientScheduling(addPatientToGroupEventArgs.PatientKey, addPatientToGroupEventArgs.screeningGroupTypeKey);
            if (!addPatientToGroupEventArgs.ignoreDuplicates && patientScheduling.Select("Active = 'Y'").Length > 0)
            {
                duplicated = true;
                failedToAddMessage = "DUPLICATES";
                return false;
            }

            // Builds a single-panel filter that restricts PERSON.PERSON_KEY to this patient.
            // Running it with the group's template therefore returns the patient only if they also
            // satisfy the template's master filter.
            string filterFieldPanelXMLstring = string.Format("<FilterFields><Panel><DataSet>PersonDetail</DataSet><DataTable>PERSON</DataTable><DataField>PERSON_KEY</DataField>\t\t" +
                "<FilterFieldType>Decimal</FilterFieldType><DataType>System.Decimal</DataType><DesignComment>Patient Key</DesignComment><Required>false</Required><Relation>=</Relation><Value>{0}</Value></Panel></FilterFields>", 
                addPatientToGroupEventArgs.PatientKey);

            MassGroups filterGroups = GetFilterGroups();
            MassGroups.MM_SCREEN_GROUPRow[] groupRows = filterGroups.MM_SCREEN_GROUP.Select("MM_SCREEN_GROUP_KEY = " + addPatientToGroupEventArgs.ScreenGroupId) as MassGroups.MM_SCREEN_GROUPRow[];
            // Duplicates are not excluded here because the scheduling check above has already
            // handled them.
            DataSet patientMatchesFilter = RunGroupFilter(filterFieldPanelXMLstring, groupRows[0].FILTER_TEMPLATE_KEY, false, -1);
            if (patientMatchesFilter == null || patientMatchesFilter.Tables[0].Rows.Count <= 0)
            {
                failedToAddMessage = PATIENT_DOES_NOT_MATCH_MASTER_FILTER;
                return false;
            }
                
            // Wraps the single key in the shape UpdateScreenGroupXPatientTable reads: Tables[0]
            // with the decimal patient key in column 0.
            DataTable patientDT = new DataTable("patient");
            patientDT.Columns.Add("patient_key", Type.GetType("System.Decimal"));
            patientDT.Rows.Add(new object[] { addPatientToGroupEventArgs.PatientKey });
            DataSet ds = new DataSet("SinglePatientDataSet");
            ds.Tables.Add(patientDT);
            UpdateScreenGroupXPatientTable(addPatientToGroupEventArgs.ScreenGroupId, ds);
            failedToAddMessage = "";
            return true;
        }

        /// <summary>
        /// Returns only the first table of the facade's result.
        /// </summary>
        public DataTable getPatientScheduling(decimal dPersonKey, decimal dScreeningGroupTypeKey)
        {
            ServiceWse facade = RISDataStore.getInstance() as ServiceWse;
            DataSet ds = facade.getPatientScheduling(dPersonKey, dScreeningGroupTypeKey);
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns null on any failure, including a failure inside setParametersForFilterWebService,
        /// which leaves whereClauseArr null so the Length check throws. Callers must treat null as
        /// "no result", not as an empty match.
        /// </summary>
        public DataSet RunGroupFilter(string filterFieldPanelXMLstring, decimal template_key, bool excludeDuplicates, decimal screenGroupTypeKey)
        {
            if (FiltersWorkItem.Logger.IsDebugEnabled)
                FiltersWorkItem.Logger.Debug(string.Format("FilterDataService.RunGroupFilter(), filterFieldPanelXMLstring = {0}, template_key = {1}",
                    filterFieldPanelXMLstring, template_key));
            try
            {
                string tables;
                string[] whereClauseArr;
                setParametersForFilterWebService(filterFieldPanelXMLstring, template_key, out tables, out whereClauseArr);
                // This text is only written to the debug log below. The facade receives the array
                // itself.
                string whereClauseArrStr = "no where condition";
                if (whereClauseArr.Length > 0)
                {
                    // Joins the conditions with commas, so {"a", "b"} gives "a,b". The length
                    // check is needed because Aggregate throws on an empty sequence.
                    whereClauseArrStr = whereClauseArr.Aggregate((s1, s2) => s1 + "," + s2);
                }

                // ****** Run the filter query with the service api!!!!!!!*******
                FiltersWorkItem.Logger.Debug(string.Format("Calling server performMammographyFilter service with concatenatedTables:\n{0}\nwhereConditions:\n{1}",
                    tables, whereClauseArrStr));
                var facade = Velneto.RISr2.Datastore.RISDataStore.getInstance() as WebReference.ServiceWse;
                // The table list is a single semicolon-separated string, while the conditions go
                // as separate array elements.
                var resultDataSet = facade.performMammographyFilter(screenGroupTypeKey, excludeDuplicates, tables, whereClauseArr);
                
                return resultDataSet;
            }
            catch (Exception ex)
            {
                FiltersWorkItem.Logger.Error(String.Format(
                    "Error running the filter (RunGroupFilter method). Returining null. Error: {0}",
                    ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Check for new patients to a group
        /// </summary>
        public DataSet ReRunGroupFilter(decimal screen_group_key, bool excludeDuplicates)
        {
            if (FiltersWorkItem.Logger.IsDebugEnabled)
                FiltersWorkItem.Logger.Debug(String.Format("In check for new patients (rerun group filter) with group id {0}",
                                           screen_group_key));
            // Reruns the group's stored panel XML (PARAMETER_VALUES) against its template, then
            // compares the resulting keys with the current members.
            MassGroups.MM_SCREEN_GROUPRow group = GetGroup(screen_group_key);
            DataSet resultSet = RunGroupFilter(group.PARAMETER_VALUES, group.FILTER_TEMPLATE_KEY, excludeDuplicates, group.SCREENING_GROUP_TYPE_KEY);
            MassGroups patientsByGroup = GetPatientsByScreenGroup(screen_group_key);
            MassGroups.MM_SCREEN_GRP_X_PATIENTDataTable dtScreenGrpXPatient = patientsByGroup.MM_SCREEN_GRP_X_PATIENT;

            if (resultSet != null && resultSet.Tables[0].Rows.Count > 0)
            {
                // Reads column 0 of the filter result and column 1 of the membership table as
                // decimal patient keys.
                var resultSetKeys = resultSet.Tables[0].AsEnumerable().Select(row => (decimal)row[0]);
                var existingSetKeys = dtScreenGrpXPatient.AsEnumerable().Select(row => (decimal)row[1]);

                // Except gives the distinct result keys that are not members. For results {1,2,3}
                // and members {1,2}, one key remains, so the whole result set is returned, not
                // just the new key.
                var keysNotExistingInExistingSet = resultSetKeys.Except(existingSetKeys);
                int countKeysNotExistingInExistingSet = keysNotExistingInExistingSet.Count();
                return countKeysNotExistingInExistingSet == 0 ? null : resultSet;
            }
            // Null covers a failed run, an empty result and a result with no new keys alike.
            return null;
        }



        /// <summary>
        /// Counts matches on the server instead of fetching rows. On any exception it returns -1
        /// with duplicatesCount 0, so -1 marks failure, not a count.
        /// </summary>
        public int GetNumberOfPatientsMatchFilter(string filterFieldPanelXMLstring, decimal template_key, decimal screenGroupTypeKey, out int duplicatesCount)
        {
            try
            {
                if (FiltersWorkItem.Logger.IsDebugEnabled)
                    FiltersWorkItem.Logger.Debug(String.Format("FilterDataService.GetNumberOfPatientsMatchFilter() started with filterFieldPanelXMLstring = {0} and template_key = {1}",
                       filterFieldPanelXMLstring, template_key));
                string tables;
                string[] whereClauseArr;
                setParametersForFilterWebService(filterFieldPanelXMLstring, template_key, out tables, out whereClauseArr);

                // ****** Run the filter query with the service api!!!!!!!*******
                ServiceWse facade = RISDataStore.getInstance() as ServiceWse;
                // Argument order differs from performMammographyFilter: here the table list comes
                // before the group type key.
                var counters = facade.GetNumberOfPatientInMammographyFilter(tables, screenGroupTypeKey, whereClauseArr);
                
                duplicatesCount = counters.duplicateCount;
                return counters.patientCount;
            }
            catch (Exception ex)
            {
                if (FiltersWorkItem.Logger.IsErrorEnabled)
                    FiltersWorkItem.Logger.Error(ex.ToString());
                duplicatesCount = 0;
                return -1;
            }
        }

        /// <summary>
        /// Counts for an existing group. The panel XML, template and type come from the stored
        /// group row, and the server call also receives screenGroupKey.
        /// </summary>
        public int GetNumberOfNewPatientsInMammographyFilter(decimal screenGroupKey, out int duplicatesCount)
        {
            if (FiltersWorkItem.Logger.IsDebugEnabled)
                FiltersWorkItem.Logger.Debug(String.Format("FilterDataService.GetNumberOfNewPatientsInMammographyFilter(), screenGroupKey = {0}", screenGroupKey));
            duplicatesCount = 0;
            // GetGroup runs before the try block, so an exception there is not turned into -1.
            MassGroups.MM_SCREEN_GROUPRow group = GetGroup(screenGroupKey);

            try
            {
                string tables;
                string[] whereClauseArr;
                setParametersForFilterWebService(group.PARAMETER_VALUES, group.FILTER_TEMPLATE_KEY, out tables, out whereClauseArr);
                string whereClauseArrStr = "no where condition";
                if (whereClauseArr.Length > 0)
                {
                    whereClauseArrStr = whereClauseArr.Aggregate((s1, s2) => s1 + "," + s2);
                }

                var facade = Velneto.RISr2.Datastore.RISDataStore.getInstance() as WebReference.ServiceWse;
                var counters = facade.GetNumberOfNewPatientsInMammographyFilter(group.SCREENING_GROUP_TYPE_KEY, screenGroupKey, tables, whereClauseArr);
                if (FiltersWorkItem.Logger.IsDebugEnabled)
                    FiltersWorkItem.Logger.Debug(string.Format("FilterDataService.GetNumberOfNewPatientsInMammographyFilter() ended, newPatientsCount = {0}, duplicatesCount = {1}", counters.patientCount, counters.duplicateCount));
                duplicatesCount = counters.duplicateCount;
                return counters.patientCount;
            }
            catch (Exception ex)
            {
                if (FiltersWorkItem.Logger.IsErrorEnabled)
                    FiltersWorkItem.Logger.Error("FilterDataService.GetNumberOfNewPatientsInMammographyFilter() error", ex);
                duplicatesCount = 0;
                return -1;
            }
        }

        /// <summary>
        /// Produces the two inputs the facade filter calls take. tables is a semicolon-separated
        /// table.field list, and whereClauseArr holds one condition per panel with a non-empty
        /// where clause, plus the parenthesised master filter. Both follow panel order, with the
        /// master filter entries last. On exception it sets tables to empty and whereClauseArr to
        /// null instead of throwing.
        /// </summary>
        private void setParametersForFilterWebService(string filterFieldPanelXMLstring, decimal template_key, out string tables, out string[] whereClauseArr)
        {
            try
            {
                if (FiltersWorkItem.Logger.IsDebugEnabled)
                    FiltersWorkItem.Logger.Debug("In Run Group Filter");

                // Each call uses a new factory, so panels loaded by earlier calls cannot carry
                // over.
                FilterFieldPanelFactory ffpf = new FilterFieldPanelFactory();
                ffpf.ResetFactory(DisplayState.RunGroup, null);
                ffpf.LoadFilterFieldsListFromXML(filterFieldPanelXMLstring);

                var filterFieldPanelsValues = ffpf.FilterFieldPanels.Values;

                // This filter and the loop below use the same non-empty test, so each table.field
                // entry matches one panel condition.
                List<string> whereClauseArray =
                    filterFieldPanelsValues.Where(panel => panel.GetWhereClause() != string.Empty)
                                   .Select(panel => panel.GetWhereClause()).ToList();
                StringBuilder tablesSB = new StringBuilder();

                foreach (FilterFieldPanel panel in filterFieldPanelsValues)
                {
                    if (panel.GetWhereClause() != string.Empty)
                    {
                        tablesSB.Append(string.Format("{0}.{1};",
                                                      panel.FilterField.DataTable,
                                                      panel.FilterField.DataField));
                    }
                }
                //remove the last ';'
                if (tablesSB.Length > 1)
                {
                    tablesSB.Remove(tablesSB.Length - 1, 1);
                }

                string masterFilter = GetMasterFilter(template_key);
                string masterFilterParticipatingTables = GetMasterFilterParticipatingTables(masterFilter);
                // An empty master filter gives an empty table list. The master condition is added
                // only when at least one known table appears in it.
                if (masterFilterParticipatingTables.Length > 0)
                {
                    if (FiltersWorkItem.Logger.IsDebugEnabled)
                        FiltersWorkItem.Logger.Debug("Including master filter info");
                    if (tablesSB.Length > 0)
                    {
                        // A separator is needed only when panel entries come first, because their
                        // trailing ';' was removed above.
                        tablesSB.Append(";");
                    }
                    tablesSB.Append(masterFilterParticipatingTables);
                    // Wrapped in parentheses so any operators inside the master filter stay
                    // grouped as one condition.
                    whereClauseArray.Add("(" + masterFilter + ")");
                }

                tables = tablesSB.ToString();
                whereClauseArr = whereClauseArray.ToArray();
            }
            catch (Exception ex)
            {
                if (FiltersWorkItem.Logger.IsErrorEnabled)
                    FiltersWorkItem.Logger.Error("There was an exception during setParametersForFilterWebService()", ex);
                tables = "";
                whereClauseArr = null;
            }
        }

        /// <summary>
        /// Expects patients.Tables[0] to hold decimal patient keys in column 0. When the group
        /// already has members, it builds a new one-column table with only the keys not present;
        /// for example, keys {5,7} with existing member 5 give {7}. With no members, the input set
        /// is used as is. Each remaining key becomes a new row, and the changes are sent with the
        /// UpdateMMScreeGroupXPatientTable operation.
        /// </summary>
        public void UpdateScreenGroupXPatientTable(decimal screening_group_key, DataSet patients)
        {
            MassGroups patientsByGroup = GetPatientsByScreenGroup(screening_group_key);
            MassGroups.MM_SCREEN_GRP_X_PATIENTDataTable dtScreenGrpXPatient = patientsByGroup.MM_SCREEN_GRP_X_PATIENT;
            DataSet newPatientKeys = patients;

            if (FiltersWorkItem.Logger.IsDebugEnabled)
                FiltersWorkItem.Logger.Debug(string.Format("Found existing {0} patients for this group",
                    dtScreenGrpXPatient.Count.ToString()));
            if (dtScreenGrpXPatient.Count > 0)
            {
                if (FiltersWorkItem.Logger.IsDebugEnabled)
                    FiltersWorkItem.Logger.Debug("Performing match for removing existing patients from the new list that includes all patient belong to the filter/group");
                newPatientKeys = new DataSet();
                DataTable dt = new DataTable("patients");
                dt.Columns.Add("patient_key", Type.GetType("System.Decimal"));
                foreach (DataRow dr in patients.Tables[0].Rows)
                {
                    DataRow[] dr2 = dtScreenGrpXPatient.Select("PATIENT_PERSON_KEY =" + dr[0].ToString());
                    if (dr2.Length == 0)
                    {
                        dt.Rows.Add(new object[] { (decimal)dr[0] });
                    }
                }
                newPatientKeys.Tables.Add(dt);
            }
            if (FiltersWorkItem.Logger.IsDebugEnabled)
                FiltersWorkItem.Logger.Debug(string.Format("Adding {0} patients to group",
                    newPatientKeys.Tables[0].Rows.Count.ToString()));
            // New rows go into a separately fetched full data set, not into patientsByGroup.
            MassGroups filterGroups = GetFilterGroups();
            MassGroups.MM_SCREEN_GRP_X_PATIENTDataTable dtScreenGrpXPatientNew = filterGroups.MM_SCREEN_GRP_X_PATIENT;
            foreach (DataRow dr in newPatientKeys.Tables[0].Rows)
            {
                MassGroups.MM_SCREEN_GRP_X_PATIENTRow rw = dtScreenGrpXPatientNew.NewMM_SCREEN_GRP_X_PATIENTRow();
                rw.PATIENT_PERSON_KEY = (decimal)dr[0];
                rw.MM_SCREEN_GROUP_KEY = screening_group_key;
                dtScreenGrpXPatientNew.Rows.Add(rw);
            }

            UpdateMassSchedulingFiltersData(filterGroups, "UpdateMMScreeGroupXPatientTable");
        }

        /// <summary>
        /// Returns the first row whose key matches, or null when none matches.
        /// </summary>
        private MassGroups.MM_SCREEN_GROUPRow GetGroup(decimal screenGroupKey)
        {
            MassGroups filterGroups = GetFilterGroups();
            MassGroups.MM_SCREEN_GROUPRow[] groupRows = filterGroups.MM_SCREEN_GROUP.Select("MM_SCREEN_GROUP_KEY = " + screenGroupKey) as MassGroups.MM_SCREEN_GROUPRow[];
            return groupRows.Length > 0
                             ? groupRows[0]
                             : null;
        }

        /// <summary>
        /// Looks up the template row, then its master filter row, and returns that row's VALUE as
        /// raw where-clause text. It returns empty when the template has no master filter key. Both
        /// lookups use one GetFilterGroups result.
        /// </summary>
        private string GetMasterFilter(decimal template_key)
        {
            MassGroups filterData = GetFilterGroups();
            MassGroups.MM_SCREEN_GRP_TEMPLATERow[] templateRows = 
                filterData.MM_SCREEN_GRP_TEMPLATE.Select("MM_SCREEN_GRP_TEMPLATE_KEY = " + template_key) as MassGroups.MM_SCREEN_GRP_TEMPLATERow[];
            // Reads the column by name because the generated typed property throws on DBNull.
            if (templateRows[0]["MM_MASTER_FILTER_KEY"] is DBNull)
            {
                if (FiltersWorkItem.Logger.IsDebugEnabled)
                    FiltersWorkItem.Logger.Debug("There is no master filter for the selected template");
                return string.Empty;
            }

            MassGroups.MM_MASTER_FILTERRow[] masterFilter = 
                filterData.MM_MASTER_FILTER.Select("MM_MASTER_FILTER_KEY = " + templateRows[0].MM_MASTER_FILTER_KEY) as MassGroups.MM_MASTER_FILTERRow[];
            if (FiltersWorkItem.Logger.IsDebugEnabled)
                FiltersWorkItem.Logger.Debug(string.Format("Master Filter: {0}", masterFilter[0].VALUE));
            return masterFilter[0].VALUE;
        }

        /// <summary>
        /// will extract and create table.field list
        /// </summary>
        private string GetMasterFilterParticipatingTables(string masterFilter)
        {
            if (masterFilter.Length == 0)
            {
                return string.Empty;
            }
            string[] knownTables = new[] { "SITE_PERSON", "SITE_PATIENT", "PATIENT", "PERSON" };

            StringBuilder tables = new StringBuilder();
            // Splitting on dots, operators, parentheses and spaces places each table name directly
            // before its field. For example, "(SITE_PERSON.SEX = 'F')" yields "SITE_PERSON"
            // followed by "SEX". Table tokens are matched against knownTables case-insensitively.
            var filterTokens = masterFilter.Split(new[] { '.', '=', '(', ')', '!', '<', '>', '+', '-', '*', '/', '%', ' ' });
            for (int i = 0; i < filterTokens.Length; i++)
            {
                if (knownTables.Contains(filterTokens[i].ToUpper()))
                {
                    // The SITE_ prefix is removed, so SITE_PERSON.SEX is listed as PERSON.SEX. A
                    // table.field that appears twice in the filter is listed twice.
                    if (filterTokens[i].ToUpper().StartsWith(SITE_TABLE_PREFIX))
                    {
                        filterTokens[i] = filterTokens[i].Substring(SITE_TABLE_PREFIX.Length);
                        tables.Append(filterTokens[i].ToUpper() + "." + filterTokens[i + 1].ToUpper() + ";");
                    }
                    else
                    {
                        tables.Append(filterTokens[i].ToUpper() + "." + filterTokens[i + 1].ToUpper() + ";");
                    }
                }
            }
            if (FiltersWorkItem.Logger.IsDebugEnabled)
                FiltersWorkItem.Logger.Debug(string.Format("Master filters tables are: {0}",tables.ToString()));
            // Removes the trailing ';'. If no known table appears in the filter, the list is empty.
            return tables.Length > 0 ? tables.ToString().Remove(tables.Length - 1, 1) : string.Empty;
        }
    }
}
