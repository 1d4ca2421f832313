/*
 * Backs the duplicate patients screen of mass scheduling with calls to the RIS datastore
 * singleton. It loads a group's duplicate patient list, removes chosen patients from a group's
 * patient links while keeping those already scheduled, and reads groups, counts and lock state.
 * Removal loads the group's links, deletes the matching unscheduled rows, and sends them back in
 * one update, with messages written through AdminGroupsService's logger.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.Lib.LogWriter;
using Microsoft.Practices.CompositeUI;
using Qualerex.MassScheduling.Services.Interface;


namespace Qualerex.MassScheduling.Services
{
    [Service(typeof(IDuplicatesData))]
    public class DuplicatesDataService : IDuplicatesData
    {
        #region IDuplicatesData Members
        public DataTable GetDuplicatesPatientsByScreenGroupType(decimal dMMScreenGroupKey, out int vipCount
            , string sDBViewName)
        {
            
            // Built like the unscheduled list: vipCount is the result's Count and a "#" column is
            // inserted first, but no Checked column is added.
            FilteredMassSchedulingPatientList filteredMassSchedulingPatientList = 
                                        RISDataStore.getInstance().getDuplicatesPatientListByScreenGroupType(dMMScreenGroupKey, sDBViewName);
            DataSet dsPATIENT_LIST = filteredMassSchedulingPatientList.PatientList;
            vipCount = filteredMassSchedulingPatientList.Count;            
            DataTable dtTableUnscheduledPatients = dsPATIENT_LIST.Tables[0];
            dtTableUnscheduledPatients.Columns.Add("#", typeof(decimal)).SetOrdinal(0);
            return dtTableUnscheduledPatients;
        }

        public void RemovePatientFromScreeningGroup(decimal dScreeningGroupKey, List<DataRow> rowsToRemove) 
        {
            if (AdminGroupsService.Logger.IsDebugEnabled)
                AdminGroupsService.Logger.Debug(String.Format("DuplicatesDataService.RemovePatientFromScreeningGroup() for dScreeningGroupKey = {0}" 
                    , dScreeningGroupKey));
            

            // get the person keys of patients to remove the items that need to be removed.
            // we could iterate on the rows and do the job, but this could be more efficient 

            List<decimal> personKeysList = rowsToRemove.Select(row => (decimal)row["PATIENT_PERSON_KEY"]).ToList();

            // Each row to remove must hold a decimal PATIENT_PERSON_KEY; with no rows, nothing is
            // loaded or saved.
            if (personKeysList.Count < 1)
            {
                if (AdminGroupsService.Logger.IsDebugEnabled)
                     AdminGroupsService.Logger.Debug("DuplicatesDataService.RemovePatientFromScreeningGroup() no personKeys, returning");
                return;
            }

            // These link rows are edited below and then sent back as a whole.
            MassSchedulingFilterGroups filterGroups = RISDataStore.getInstance().GetPatientsByScreenGroup(dScreeningGroupKey); 
			
            // the string is a list of person keys delimited by ','
            string strPersonKeys = "(" + string.Join(", ", personKeysList) + ")";
            // For keys 12 and 40 the list is "(12, 40)", so the filter becomes the person key
            // column followed by "in (12, 40)" and matches every link those people have in the
            // group.
            if (AdminGroupsService.Logger.IsDebugEnabled)
                AdminGroupsService.Logger.Debug(String.Format("DuplicatesDataService.RemovePatientFromScreeningGroup() for person keys = {0}" 
                    , strPersonKeys));

            // retrieve all patients in group that need to be deleted            
            DataRow[] rows = filterGroups.MM_SCREEN_GRP_X_PATIENT.Select(
                filterGroups.MM_SCREEN_GRP_X_PATIENT.PATIENT_PERSON_KEYColumn.ColumnName + " in "
                + strPersonKeys);

            // No match logs an error and skips the update.
            if(rows == null || rows.Length < 1)
            {
                // we should have matching MM_SCREEN_GROUP_XPATIENT rows for each row in the list. 
                //If we did not find any then something is wrong
                AdminGroupsService.Logger.Error("DuplicatesDataService.RemovePatientFromScreeningGroup() problem retrieving rows ");
            }
            else
            {
                // go throw the entries we need to delete  
                for (int i = 0; i < rows.Length; i++)
                {
                    // we allow to delete patients only if they are not scheduled.            
                    if (rows[i].IsNull(filterGroups.MM_SCREEN_GRP_X_PATIENT.SPS_IDColumn.ColumnName))
                    {
                        // Only links with a null SPS_ID, meaning not scheduled, are deleted;
                        // scheduled ones stay and are logged at debug level.
                        rows[i].Delete();
                    }
                    else
                    {
                        if (AdminGroupsService.Logger.IsDebugEnabled)
                        {
                            // write debug in case we did not delete the row because it is scheduled
                            decimal personKey = (decimal)rows[i][filterGroups.MM_SCREEN_GRP_X_PATIENT.PATIENT_PERSON_KEYColumn.ColumnName];
                            AdminGroupsService.Logger.Debug(String.Format("DuplicatesDataService.RemovePatientFromScreeningGroup()"
                                + " patient with patient person key {0} was NOT removed from group {1} because it was already scheduled"
                                , personKey, dScreeningGroupKey));
                        }
                    }
                }

                // One update sends every deletion, and it runs even when all matches were
                // scheduled and nothing was deleted.
                RISDataStore.getInstance().UpdateMassSchedulingFilterGroupsByName(filterGroups, "UpdateMMScreeGroupXPatientTable");
            }                


                 
        }

        public int GetUniqueDuplicatePatientsCount(decimal dMMScreenGroupKey)
        {

            return RISDataStore.getInstance().getUniqueDuplicatePatientsCount(dMMScreenGroupKey);

        }

        public MassSchedulingFilterGroups.MM_SCREEN_GROUPRow GetGroup(decimal screenGroupKey)
        {
            // Loads every filter group on each call and then picks the one with this key.
            MassSchedulingFilterGroups ds = GetFilterGroups();

            DataRow[] rows = ds.MM_SCREEN_GROUP.Select("MM_SCREEN_GROUP_KEY = " + screenGroupKey.ToString());

            // Returns null when no group has the key; otherwise the first match, cast to the typed
            // row.
            return rows.Length == 0 ? null : rows[0] as MassSchedulingFilterGroups.MM_SCREEN_GROUPRow;
        }

        public MassSchedulingFilterGroups GetFilterGroups()
        {
            MassSchedulingFilterGroups results = RISDataStore.getInstance().GetFilterGroups();
            return results;
        }

        public bool CheckUserLockedMassSchedulingGroup(decimal groupKey, string userID)
        {
            bool results = RISDataStore.getInstance().CheckUserLockedMassSchedulingGroup(groupKey, userID);
            return results;
        }

        #endregion
    }
}
