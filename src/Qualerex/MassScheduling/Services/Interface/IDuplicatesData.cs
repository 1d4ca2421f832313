/*
 * Declares the calls that handle duplicate patients in a screening group: reading and counting
 * them, removing rows from a group, reading the groups, and checking a user's lock.
 */
using System.Collections.Generic;
using System.Data;
using Velneto.RISr2.Datastore.WebReference;

namespace Qualerex.MassScheduling.Services.Interface
{
    public interface IDuplicatesData
    {
        /// <summary>
        /// Has the same shape as ISchedulingData.getUnscheduledPatientsByScreenGroup: it returns a
        /// table and assigns the out VIP count on every normal return.
        /// </summary>
        DataTable GetDuplicatesPatientsByScreenGroupType(decimal dMMScreenGroupKey, out int vipCount, string sDBViewName);
        void RemovePatientFromScreeningGroup(decimal dScreeningGroupKey, List<DataRow> rowsToRemove);
        int GetUniqueDuplicatePatientsCount(decimal dMMScreenGroupKey);
        /// <summary>
        /// The returned row exposes SCREENING_GROUP_TYPE_KEY, FILTER_TEMPLATE_KEY and
        /// PARAMETER_VALUES as typed properties.
        /// </summary>
        MassSchedulingFilterGroups.MM_SCREEN_GROUPRow GetGroup(decimal screenGroupKey);
        MassSchedulingFilterGroups GetFilterGroups();
        bool CheckUserLockedMassSchedulingGroup(decimal groupKey, string userID);
    }
}
