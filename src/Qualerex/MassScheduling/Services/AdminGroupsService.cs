/*
 * Serves the mass scheduling group administration screens by passing group queries, locking and
 * deletion through to the RIS datastore singleton and by reading the column mapping and status
 * lookups. Groups are filtered by patient totals: RemoveIrrelevantGroups sums each row's
 * NOT_SCHEDULED and *_TOTALSTATUS columns and deletes the rows a predicate picks,
 * GetRelevantActiveGroups chooses that predicate, and GetActiveGroupsNames uses it to list the
 * names of groups with a positive total. Filtering marks rows deleted in the dataset it is given
 * rather than working on a copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Qualerex.MassScheduling.Services.Interface;
using Qualerex.MassScheduling.Common;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Lib.LogWriter;
using Microsoft.Practices.CompositeUI;
using log4net;

namespace Qualerex.MassScheduling.Services
{
    [Service(typeof(IAdminGroupsService))]
    public class AdminGroupsService : IAdminGroupsService
    {
        /// <summary>
        /// Public and static; DuplicatesDataService also logs through it.
        /// </summary>
        public static readonly ILog Logger = Velneto.RISr2.Lib.LogWriter.LogManager.GetCachedLogger("Vue RIS");

        #region IAdminGroupsService Members
        

        public DataSet ActiveMassSchedulingGroupsDataSet(decimal sgTypeKey)
        {
            DataSet results = RISDataStore.getInstance().ActiveMassSchedulingGroupsDataSet(sgTypeKey);
            return results;
        }

        /// <summary>
        /// Remove all the groups who contain 0 patients and
        /// and retrieve just the group names of the rest
        /// </summary>
        /// <returns>A list of the names of all the  relevant active groups.
        /// </returns>
        public List<string> GetActiveGroupsNames(decimal sgTypeKey)
        {
            DataSet activeGroups = ActiveMassSchedulingGroupsDataSet(sgTypeKey);

            // Deletes the groups whose total is zero, directly in activeGroups.
            DataSet groupsNotZero = GetRelevantActiveGroups(activeGroups, InactiveGroupState.GreaterThanZero);
            List<string> namesList = new List<string>();

            if (groupsNotZero != null)
            {
                foreach (DataRow drGroupName in groupsNotZero.Tables[0].Rows)
                {
                    // Deleted rows stay in Rows until changes are accepted, and reading their
                    // values throws, so they are skipped; column 1 is read as the group name.
                    if (drGroupName.RowState != DataRowState.Deleted)
                    {
                        namesList.Add(drGroupName[1].ToString());
                    }
                }
            }
            return namesList;
        }

        /// <summary>
        /// GreaterThanZero deletes zero-total groups and keeps positive or negative totals; any
        /// other state deletes positive totals. The same DataSet is changed and returned.
        /// </summary>
        public DataSet GetRelevantActiveGroups(DataSet activeGroups, InactiveGroupState relevantGroups)
        {
            Predicate<decimal> equalsZeroPred = new Predicate<decimal>(equalsZero);
            Predicate<decimal> biggerThanZeroPred = new Predicate<decimal>(biggerThanZero);
            if (relevantGroups == InactiveGroupState.GreaterThanZero)
            {
                RemoveIrrelevantGroups(activeGroups, equalsZeroPred);
            }
            else
            {
                RemoveIrrelevantGroups(activeGroups, biggerThanZeroPred);
            }
            return activeGroups;
        }

        public DataSet MassSchedulingGroupsDataSet(decimal sgTypeKey)
        {
            DataSet results = RISDataStore.getInstance().MassSchedulingGroupsDataSet(sgTypeKey);
            return results;
        }

        public DataTable GetMMColumnMappings(decimal sgTypeKey)
        {
            MMStatusColumnMappings dsColMapp = new MMStatusColumnMappings();
            dsColMapp = (MMStatusColumnMappings)RISDataStore.getInstance().getLookupTable(dsColMapp.DataSetName);

            // Keeps mappings whose screening group type key is set and equals sgTypeKey; null keys
            // are excluded before Field<decimal> reads the value.
            EnumerableRowCollection<DataRow> query = dsColMapp.MM_STATUS_COLUMN_MAPPINGS.AsEnumerable().Where(mapping =>
                !mapping.IsNull(dsColMapp.MM_STATUS_COLUMN_MAPPINGS.SCREENING_GROUP_TYPE_KEYColumn.ColumnName)
                && mapping.Field<decimal>(dsColMapp.MM_STATUS_COLUMN_MAPPINGS.SCREENING_GROUP_TYPE_KEYColumn.ColumnName) == sgTypeKey);

            // CopyToDataTable throws on an empty sequence, so an empty typed mapping table is
            // returned instead.
            if (query.Count() == 0)
            {
                return new MMStatusColumnMappings().MM_STATUS_COLUMN_MAPPINGS;
            }

            // Returns a new table with the lookup table's schema, not the lookup table itself.
            return query.CopyToDataTable();
        }

        public DataTable GetStatuses()
        {
            Status dsStatus = new Status();
            dsStatus = (Status)RISDataStore.getInstance().getLookupTable(dsStatus.DataSetName);
            return dsStatus.STATUS;
        }

        public bool LockMassSchedulingGroup(decimal groupKey, string userID)
        {
            bool results = RISDataStore.getInstance().LockMassSchedulingGroup(groupKey, userID);
            return results;
        }

        public bool UnLockMassSchedulingGroup(decimal groupKey, string userID)
        {
            bool results = RISDataStore.getInstance().UnLockMassSchedulingGroup(groupKey, userID);
            return results;
        }

        public bool CheckUserLockedMassSchedulingGroup(decimal groupKey, string userID)
        {
            bool results = RISDataStore.getInstance().CheckUserLockedMassSchedulingGroup(groupKey, userID);
            return results;
        }

        public bool DeleteMassSchedulingGroup(decimal groupKey, string userID)
        {
            bool results = RISDataStore.getInstance().DeleteMassSchedulingGroup(groupKey, userID);
            return results;
        }

        public void AdminUnLockMassSchedulingGroup(decimal groupKey)
        {
            RISDataStore.getInstance().AdminUnLockMassSchedulingGroup(groupKey);
        }

        public string UserID
        {
            // Read from the UserContext singleton on each get.
            get { return UserContext.getInstance().userID; }

        }
        /// <summary>
        /// Only the first table of the dataset is examined.
        /// </summary>
        public void RemoveIrrelevantGroups(DataSet results, Predicate<decimal> predicate)
        {
            DataTable resultTable = results.Tables[0];

            foreach (DataRow row in resultTable.Rows)
            {
                decimal sum = 0;

                foreach (DataColumn column in resultTable.Columns)
                {
                    // Only NOT_SCHEDULED and columns ending in _TOTALSTATUS count, null cells add
                    // nothing, and counted cells must hold decimals for the cast. E.g.
                    // NOT_SCHEDULED 0, X_TOTALSTATUS 3 and a null Y_TOTALSTATUS give 3.
                    if (column.ColumnName == "NOT_SCHEDULED" || column.ColumnName.EndsWith("_TOTALSTATUS"))
                    {
                        if (!row.IsNull(column))
                            sum += (decimal)row[column];
                    }
                }

                // Matching rows are marked deleted rather than removed, so readers must skip rows
                // whose state is Deleted.
                if (predicate(sum))
                {
                    row.Delete();
                    continue;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Predicate for the GreaterThanZero filter: a zero total marks the group for deletion.
        /// </summary>
        private bool equalsZero(decimal i)
        {
            return (i == 0);   
        }

        /// <summary>
        /// Predicate for the other filter: any positive total marks the group for deletion.
        /// </summary>
        private bool biggerThanZero(decimal i)
        {
            return (i > 0);
        }
        #endregion
         
    }
}
