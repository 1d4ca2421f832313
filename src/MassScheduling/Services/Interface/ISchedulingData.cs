/*
 * Declares the data calls for scheduling a screening group's patients: reading the unscheduled
 * patients, procedures, modalities and default timeslots, scheduling the selected patients, and
 * reading or removing one patient. Its return and parameter types include the data store's typed
 * sets MammoDefaultTimeslot and PersonDetail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Velneto.RISr2.Datastore.WebReference;

namespace MassScheduling.Services.Interface
{
    public interface ISchedulingData
    {
        decimal getDurationBySPS(decimal dSPSCode);
        /// <summary>
        /// vipCount is an out parameter, so every implementation must assign it before it returns
        /// the table.
        /// </summary>
        DataTable getUnscheduledPatientsByScreenGroup(decimal dMMScreenGroupKey, out int vipCount, string sDBViewName);
        DataTable getProceduresData(string sMassSchedulingSPSCodes);
        DataTable getModalitiesData(decimal SPSCode);
        /// <summary>
        /// Returns the typed MAMMO_DEFAULT_TIMESLOT table, whose rows expose settable FROM_TIME and
        /// TO_TIME values.
        /// </summary>
        MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTDataTable getDefaultTimeslotsData(decimal dScreeningGroupTypeKey);
        /// <summary>
        /// Takes the whole MammoDefaultTimeslot set rather than only its table, along with lists of
        /// patient and modality keys and an int array; the decimal is its only result.
        /// </summary>
        decimal ScheduleSelected(MammoDefaultTimeslot mds, List<decimal> wdPatientPersonKey, int[] AvlIndc,
                                 List<decimal> wdModalityList, decimal dSpsCodeKey, DateTime dtSchedStart,
                                 DateTime dtSchedEnd, decimal dDefaultDuration, decimal dMMScreenGroupKey,
                                 decimal dScreeningGroupTypeKey);
        decimal[] SaveMammoMassSearchResults(decimal dMMScreenGroupKey, decimal dScreeningGroupTypeKey);
        DataTable getPatientScheduling(decimal dPersonKey, decimal dScreeningGroupTypeKey);
        PersonDetail getPatientDetails(decimal dPersonKey);
        /// <summary>
        /// Takes the person key first and the group key second, unlike IDuplicatesData's method of
        /// the same name, which takes the group key and a list of rows.
        /// </summary>
        void RemovePatientFromScreeningGroup(decimal dPersonKey, decimal dScreeningGroupKey);
    }
}
