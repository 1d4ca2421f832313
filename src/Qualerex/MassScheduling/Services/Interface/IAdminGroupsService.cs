/*
 * Declares the administration calls on mass-scheduling groups: reading the active groups and all
 * groups, column mappings and statuses, and locking, unlocking and deleting a group for a user id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Qualerex.MassScheduling.Common;

namespace Qualerex.MassScheduling.Services.Interface
{
    public interface IAdminGroupsService
    {
        DataSet ActiveMassSchedulingGroupsDataSet(decimal sgTypeKey);
        List<string> GetActiveGroupsNames(decimal sgTypeKey);
        /// <summary>
        /// Takes a set that has already been read, such as the one from
        /// ActiveMassSchedulingGroupsDataSet, and returns a set; the InactiveGroupState argument
        /// chooses which of its groups are kept.
        /// </summary>
        DataSet GetRelevantActiveGroups(DataSet activeGroups, InactiveGroupState relevantGroups);
        DataSet MassSchedulingGroupsDataSet(decimal sgTypeKey);
        DataTable GetMMColumnMappings(decimal sgTypeKey);
        DataTable GetStatuses();
        bool LockMassSchedulingGroup(decimal groupKey, string userID);
        bool UnLockMassSchedulingGroup(decimal groupKey, string userID);
        bool CheckUserLockedMassSchedulingGroup(decimal groupKey, string userID);
        bool DeleteMassSchedulingGroup(decimal groupKey, string userID);
        /// <summary>
        /// Unlike UnLockMassSchedulingGroup, it takes no user id.
        /// </summary>
        void AdminUnLockMassSchedulingGroup(decimal groupKey);
        string UserID { get; }
        /// <summary>
        /// Returns nothing, so any effect must be on the results set that the caller passes in; the
        /// predicate is applied to decimal values.
        /// </summary>
        void RemoveIrrelevantGroups(DataSet results, Predicate<decimal> predicate);
    }
}
