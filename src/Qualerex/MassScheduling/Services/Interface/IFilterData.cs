/*
 * Declares the calls that build a screening group's patients from filters. They read and save
 * groups, templates and master filters through one MassSchedulingFilterGroups set, run or rerun a
 * group's filter, count matching patients and add a patient to a group. MassGroups is only an
 * alias for that set.
 */
using System.Data;
using Qualerex.MassScheduling.Common;
using MassGroups = Velneto.RISr2.Datastore.WebReference.MassSchedulingFilterGroups;

namespace Qualerex.MassScheduling.Services.Interface
{
    public interface IFilterData
    {
        MassGroups GetFilterGroups();
        MassGroups GetFilterGroupsByType(decimal screeningGroupTypeKey);
        MassGroups GetFilterGroupTemplates();
        MassGroups GetFilterGroupMasterFilters();
        MassGroups GetPatientsByScreenGroup(decimal screenGroupKey);
        /// <summary>
        /// Each of the three updates takes the whole set and returns a decimal.
        /// </summary>
        decimal UpdateMassSchedulingScreenGroupTemplates(MassGroups ds);
        decimal UpdateMassSchedulingMasterFilters(MassGroups ds);
        decimal UpdateMassSchedulingFiltersData(MassGroups ds, string methodName);
        /// <summary>
        /// The Fill methods return nothing and take the set to fill, so the caller creates the set
        /// and then reads the filled tables from it.
        /// </summary>
        void FillScreenGroupTemplates(MassGroups ds);
        void FillScreenGroups(MassGroups ds);
        void FillMasterFilters(MassGroups ds);
        void FillPatientsByScreenGroup(MassGroups ds, decimal screenGroupKey);
        /// <summary>
        /// Has the same shape as ServiceWse.ValidateMasterFilterSql, which returns an empty string
        /// when the clause runs on the persons and the error's message when it does not.
        /// </summary>
        string ValidateMasterFilterSql(string whereClause);
        /// <summary>
        /// Both out values must be assigned on every normal return; the event args carry the
        /// patient, the group, the group type and whether duplicates are ignored.
        /// </summary>
        bool AddPatientToGroup(AddPatientToGroupEventArgs addPatientToGroupEventArgs, out bool duplicated, out string failedToAddMessage);
        DataTable getPatientScheduling(decimal dPersonKey, decimal dScreeningGroupTypeKey);
        DataSet RunGroupFilter(string filterFieldPanelXMLstring, decimal template_key, bool excludeDuplicates, decimal screenGroupTypeKey);
        DataSet ReRunGroupFilter(decimal screen_group_key, bool excludeDuplicates);
        /// <summary>
        /// Returns one count and sets duplicatesCount, the same pair of numbers that
        /// MammographyFilterCounters holds as patientCount and duplicateCount.
        /// </summary>
        int GetNumberOfPatientsMatchFilter(string filterFieldPanelXMLstring, decimal template_key, decimal screenGroupTypeKey, out int duplicatesCount);
        /// <summary>
        /// Takes only the group key, while GetNumberOfPatientsMatchFilter takes the filter XML, a
        /// template key and a type key.
        /// </summary>
        int GetNumberOfNewPatientsInMammographyFilter(decimal screenGroupKey, out int duplicatesCount);
        void UpdateScreenGroupXPatientTable(decimal screening_group_key, DataSet patients);
    }
}
