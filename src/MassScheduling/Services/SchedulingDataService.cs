/*
 * Supplies the mass scheduling screens with grid tables and runs the scheduling search and save
 * against the RIS datastore singleton. The constructor caches five lookup datasets once. The grid
 * methods filter them (procedures by an active default plan, modalities by schedule group and open
 * dates) and build plain DataTables with extra display columns such as "#", "Checked" and
 * "Location". Scheduling is two steps that share state: ScheduleSelected runs the search and keeps
 * its result in m_dscSearchResult, and SaveMammoMassSearchResults later writes that kept result,
 * so a save must follow a search on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.CompositeUI;
using MassScheduling.Services.Interface;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.r2Common.Utils;


namespace MassScheduling.Services
{
    /// <summary>
    /// Registered with the composite UI container as the ISchedulingData service.
    /// </summary>
    [Service(typeof(ISchedulingData))]
    public class SchedulingDataService : ISchedulingData       
    {
        #region Local Variables

        /// <summary>
        /// Result of the last ScheduleSelected search; null until a search runs and replaced by
        /// each new one, so a save writes the latest result.
        /// </summary>
        DataSetContainer m_dscSearchResult;
        /// <summary>
        /// These first instances only supply each DataSetName to the constructor, which replaces
        /// them with the lookup tables.
        /// </summary>
        private SPSCodes mdsSPSCodes = new SPSCodes();
        private ProcedurePlan mdsProcPlan = new ProcedurePlan();
        private ModalityScheduleGroup mdsModalityScheduleGroup = new ModalityScheduleGroup();
        private Modality mdsModalities = new Velneto.RISr2.Datastore.WebReference.Modality();
        private OrganizationStructure mdsOrgStruct = new OrganizationStructure();

        #endregion Local Variables

        #region Constructors

        public SchedulingDataService()
        {         
            // Each lookup is fetched from the datastore singleton by its dataset name and cast to
            // its typed dataset; the grid methods read these copies and this class does not reload
            // them.
            mdsSPSCodes = (SPSCodes)RISDataStore.getInstance().getLookupTable(mdsSPSCodes.DataSetName);
            mdsProcPlan = (ProcedurePlan)RISDataStore.getInstance().getLookupTable(mdsProcPlan.DataSetName);
            mdsModalityScheduleGroup = (ModalityScheduleGroup)RISDataStore.getInstance().getLookupTable(mdsModalityScheduleGroup.DataSetName);
            mdsModalities = (Velneto.RISr2.Datastore.WebReference.Modality)RISDataStore.getInstance().getLookupTable(mdsModalities.DataSetName);
            mdsOrgStruct = (Velneto.RISr2.Datastore.WebReference.OrganizationStructure)RISDataStore.getInstance().getLookupTable(mdsOrgStruct.DataSetName);
        }

        #endregion Constructors

        #region ISchedulingData Members

        /// <summary>
        /// Get duration value for a specific sps
        /// </summary>
        /// <param name="dSPSCode">sps code key</param>
        /// <returns>sps duration</returns>
        public decimal getDurationBySPS(decimal dSPSCode)
        {
            // Looks the SPS code up by primary key; an unknown key, such as 999 with no row,
            // returns 0 instead of raising an error.
            SPSCodes.SPS_CODERow drSPSRow = mdsSPSCodes.SPS_CODE.FindBySPS_CODE_KEY(dSPSCode);
            if (drSPSRow != null)
            {
                return drSPSRow.DURATION;
            }
            return 0;
        }

        /// <summary>
        /// Gets patients from database based on the given screening group type ID
        /// </summary>
        /// <param name="dMMScreenGroupKey">Screening group type id</param>
        /// <param name="vipCount">counter for VIP patient</param>
        /// <returns>Patient table</returns>
        public DataTable getUnscheduledPatientsByScreenGroup(decimal dMMScreenGroupKey, out int vipCount
            , string sDBViewName)
        {
            //un scheduled patients are cash patients with no SPS_ID key (not scheduled to any SPS).

            FilteredMassSchedulingPatientList filteredMassSchedulingPatientList = RISDataStore.getInstance().
                getMMPatientListByScreenGroup(dMMScreenGroupKey, sDBViewName);
            DataSet dsPATIENT_LIST = filteredMassSchedulingPatientList.PatientList;
            // vipCount is taken from the result's Count, not counted from the table rows.
            vipCount = filteredMassSchedulingPatientList.Count;
            
            // Only the first table of the returned dataset is used, and the new columns are added
            // to it in place.
            DataTable dtTableUnscheduledPatients = dsPATIENT_LIST.Tables[0];

            // Adds a decimal "#" column and moves it to the first position; its values are not
            // filled here.
            dtTableUnscheduledPatients.Columns.Add("#", typeof(decimal)).SetOrdinal(0);
            // A column added to existing rows starts as DBNull, so each patient is set to
            // unchecked explicitly.
            dtTableUnscheduledPatients.Columns.Add("Checked", typeof(bool));
            foreach (DataRow dr in dtTableUnscheduledPatients.Rows)
            {
                dr["Checked"] = false;
            }
            return dtTableUnscheduledPatients;
        }

        /// <summary>
        /// gets data for procedures grid
        /// </summary>
        /// <param name="sMassSchedulingSPSCodes">string of sps keys divided by ';'</param>
        /// <returns>datatable of sps list to bind to the grid.</returns>
        public DataTable getProceduresData(string sMassSchedulingSPSCodes)
        {
            // "12;40" splits into two keys; an empty input or a trailing ';' yields an empty
            // element.
            string[] sSPSCODE_KEYs = sMassSchedulingSPSCodes.Split(';');
            // The result table copies only the key and description column names and types from
            // SPS_CODE.
            DataTable dtProcedures = new DataTable();
            dtProcedures.Columns.Add(mdsSPSCodes.SPS_CODE.SPS_CODE_KEYColumn.ColumnName, mdsSPSCodes.SPS_CODE.SPS_CODE_KEYColumn.DataType);
            dtProcedures.Columns.Add(mdsSPSCodes.SPS_CODE.DESCRIPTIONColumn.ColumnName, mdsSPSCodes.SPS_CODE.DESCRIPTIONColumn.DataType);

            foreach (string keyString in sSPSCODE_KEYs)
            {
                decimal SPSCode;
                // The return value is ignored, so a key that does not parse is used as 0 in the
                // filter below.
                decimal.TryParse(keyString, out SPSCode);

                // Keeps the SPS only if some SPS_PLAN row for it is both the default plan
                // (USE_AS_DEFAULT = 'Y') and active.
                DataRow[] selectedRPRow = mdsProcPlan.SPS_PLAN.Select(mdsProcPlan.SPS_PLAN.SPS_CODE_KEYColumn + " = " + SPSCode + " and "
                                                             + mdsProcPlan.SPS_PLAN.USE_AS_DEFAULTColumn + " = 'Y'  and "
                                                             + mdsProcPlan.SPS_PLAN.ACTIVEColumn + " = 'Y'");

                //if an sps was not mapped to any RP, do not show it in mass search.
                if (selectedRPRow.Length > 0)
                {
                    SPSCodes.SPS_CODERow sps_row = mdsSPSCodes.SPS_CODE.FindBySPS_CODE_KEY(decimal.Parse(keyString));
                    // The SPS code itself must also exist and be active, compared exactly with
                    // "Y"; codes that fail are left out without notice.
                    if (sps_row != null && sps_row.ACTIVE == "Y")
                    {
                        DataRow newRow = dtProcedures.NewRow();
                        newRow[mdsSPSCodes.SPS_CODE.SPS_CODE_KEYColumn.ColumnName] = sps_row.SPS_CODE_KEY;
                        newRow[mdsSPSCodes.SPS_CODE.DESCRIPTIONColumn.ColumnName] = sps_row.DESCRIPTION;
                        dtProcedures.Rows.Add(newRow);
                    }
                }
            }
            return dtProcedures;
        }

        /// <summary>
        /// get data for modality config grid
        /// </summary>
        /// <param name="SPSCode">the selected sps code key</param>
        /// <returns>data table of modalities to bind to modality config grid.</returns>
        public DataTable getModalitiesData(decimal SPSCode)
        {
            // Selects schedule entries for this SPS within the user's default modality schedule
            // group, read from the UserContext singleton.
            ModalityScheduleGroup.MODALITY_SCHEDULERow[] msrRows 
                = (ModalityScheduleGroup.MODALITY_SCHEDULERow[])mdsModalityScheduleGroup.MODALITY_SCHEDULE.Select(mdsModalityScheduleGroup.MODALITY_SCHEDULE.SPS_CODE_KEYColumn.ColumnName 
                    + " = " + SPSCode + " and " + mdsModalityScheduleGroup.MODALITY_SCHEDULE.MODALITY_SCHEDULE_GROUP_KEYColumn.ColumnName 
                    + " = " + UserContext.getInstance().DefaultModalityScheduleGroupKey);

            // Clone copies the dataset's schema without rows, so this starts as an empty MODALITY
            // table with the same columns.
            Modality filteredModalityDataSet = (Velneto.RISr2.Datastore.WebReference.Modality)mdsModalities.Clone();

            foreach(ModalityScheduleGroup.MODALITY_SCHEDULERow msRow in msrRows)
            {
                Modality.MODALITYRow mRow = mdsModalities.MODALITY.FindByMODALITY_KEY(msRow.MODALITY_KEY);
                // A modality is kept only when ACTIVE is "Y" in any letter case, OPEN_DATE is
                // already past, and CLOSE_DATE is null or still ahead. For example, one opened
                // last year with no close date passes, and one that closed yesterday does not.
                if ((mRow.ACTIVE.ToUpper().Equals("Y")) && (mRow.OPEN_DATE.CompareTo(DateTime.Now) < 0) 
                    && (mRow.IsCLOSE_DATENull() || mRow.CLOSE_DATE.CompareTo(DateTime.Now) > 0))
                {
                    Modality.MODALITYRow newMRow = filteredModalityDataSet.MODALITY.NewMODALITYRow();
                    // The item array is cloned so the new row receives its own array of values
                    // from the cached modality row.
                    newMRow.ItemArray = (object[])mRow.ItemArray.Clone();
                    filteredModalityDataSet.MODALITY.AddMODALITYRow(newMRow);
                }
            }

            // The grid table takes its key, code and description column definitions from the
            // DSDetails modality schema and adds two display columns.
            DataTable dtModalityConfig = new DataTable();
           
            dtModalityConfig.Columns.Add(Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.MODALITY_KEYColumn.ColumnName
                                        , Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.MODALITY_KEYColumn.DataType);
            dtModalityConfig.Columns.Add(Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.CODEColumn.ColumnName
                                        , Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.CODEColumn.DataType);
            dtModalityConfig.Columns.Add(Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.DESCRIPTIONColumn.ColumnName
                                        , Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.DESCRIPTIONColumn.DataType);
            dtModalityConfig.Columns.Add("Location", typeof(string));
            dtModalityConfig.Columns.Add("Checked", typeof(bool));

            foreach(Modality.MODALITYRow mRow in filteredModalityDataSet.MODALITY)
            {
                OrganizationStructure.ORG_STRUCTURERow osRow = mdsOrgStruct.ORG_STRUCTURE.FindByORG_STRUCTURE_KEY(mRow.ORG_STRUCTURE_KEY);
                DataRow drNew = dtModalityConfig.NewRow();
                drNew[Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.MODALITY_KEYColumn.ColumnName] = mRow.MODALITY_KEY;
                drNew[Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.CODEColumn.ColumnName] = mRow.CODE;
                drNew[Velneto.RISr2.Datastore.DSDetails.Modality.MODALITY.DESCRIPTIONColumn.ColumnName] = mRow.DESCRIPTION;
                // Location joins the organisation's display path and its code with "/", e.g. path
                // "A/B" and code "C" give "A/B/C".
                drNew["Location"] = osRow.DISPLAY_PATH_NAME + "/" + osRow.CODE;
                // Unlike patients, every listed modality starts checked.
                drNew["Checked"] = true;
                dtModalityConfig.Rows.Add(drNew);
            }

            return dtModalityConfig;
        }

        /// <summary>
        /// gets default timeslots data
        /// </summary>
        public MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTDataTable getDefaultTimeslotsData(decimal dScreeningGroupTypeKey)
        {
            // Timeslots are loaded from the datastore on each call rather than cached by the
            // constructor.
            MammoDefaultTimeslot mdtDefaultTimeslots = new MammoDefaultTimeslot();
            mdtDefaultTimeslots = (MammoDefaultTimeslot)RISDataStore.getInstance().
                getLookupTable(mdtDefaultTimeslots.DataSetName);

            // Keeps only the default slots for the given screening group type.
            MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTRow[] mdtRowsArr = (MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTRow[])mdtDefaultTimeslots.
                        MAMMO_DEFAULT_TIMESLOT.Select(mdtDefaultTimeslots.MAMMO_DEFAULT_TIMESLOT.SCREENING_GROUP_TYPE_KEYColumn.ColumnName
                                    + " = " + dScreeningGroupTypeKey.ToString());
                                                      
                      
            MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTDataTable dtTable = new MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTDataTable();


            // With no matches the copy is skipped and the new typed table is returned empty.
            if (mdtRowsArr.Count<MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTRow>() > 0)
            {
                // OverwriteChanges sets both the current and the original values of the copied
                // rows from the source rows.
                mdtRowsArr.CopyToDataTable(dtTable, LoadOption.OverwriteChanges);

                foreach (MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTRow row in dtTable)
                {
                    // Moves each slot onto today's date and keeps its time of day, e.g. 09:30:00
                    // stored on any date becomes today at 09:30:00; fractions of a second are
                    // dropped.
                    row.TO_TIME = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day
                         , row.TO_TIME.Hour, row.TO_TIME.Minute, row.TO_TIME.Second);

                    row.FROM_TIME = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day
                     , row.FROM_TIME.Hour, row.FROM_TIME.Minute, row.FROM_TIME.Second);
                }               

            }              
            return dtTable;
        }

        /// <summary>
        /// gets the search results
        /// </summary>
        /// <param name="mds">MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTDataTable</param>
        /// <param name="wdPatientPersonKey">person key's</param>
        /// <param name="AvlIndc">array of available indication key's</param>
        /// <param name="wdModalityList">modality key's</param>
        /// <param name="dSpsCodeKey">the sps selected by the user</param>
        /// <param name="dtSchedStart">schedule start date - choosen by the user in search view</param>
        /// <param name="dtSchedEnd">schedule end date - choosen by the user in search view</param>
        /// <param name="dDefaultDuration">the duration of the selected sps</param>
        /// <param name="dMMScreenGroupKey">screening group key</param>
        /// <param name="dScreeningGroupTypeKey">screening screen group type key</param>
        public decimal ScheduleSelected(MammoDefaultTimeslot mds, List<decimal> wdPatientPersonKey, int[] AvlIndc,
                                     List<decimal> wdModalityList, decimal dSpsCodeKey, DateTime dtSchedStart,
                                     DateTime dtSchedEnd, decimal dDefaultDuration, decimal dMMScreenGroupKey
                                     , decimal dScreeningGroupTypeKey)
        {
            // Builds a one-row SPS and a one-row requested procedure that describe what to
            // schedule; they are passed to the search, not saved here.
            SPSDetail spsDetail = new SPSDetail();
            SPSDetail.SPSRow drNewSPSRow = spsDetail.SPS.NewSPSRow();
            SPSDetail.REQUESTED_PROCEDURERow drRP = spsDetail.REQUESTED_PROCEDURE.NewREQUESTED_PROCEDURERow();
            drNewSPSRow.SPS_CODE_KEY = dSpsCodeKey;
            // At least one RP_PLAN row must exist for the SPS code; the requested procedure takes
            // the RP code of the first match.
            DataRow[] drRPR = mdsProcPlan.RP_PLAN.Select(mdsProcPlan.RP_PLAN.SPS_CODE_KEYColumn + " = '" + dSpsCodeKey + "'");
            drRP.RP_CODE_KEY = (decimal)drRPR[0][mdsProcPlan.RP_PLAN.RP_CODE_KEYColumn];
            spsDetail.SPS.AddSPSRow(drNewSPSRow);
            spsDetail.REQUESTED_PROCEDURE.AddREQUESTED_PROCEDURERow(drRP);

            // The result is kept in the field so that a later SaveMammoMassSearchResults call can
            // write it.
            m_dscSearchResult = RISDataStore.getInstance().GetMammoMassSearchResults(wdPatientPersonKey.ToArray(),
                            AvlIndc, mds, wdModalityList.ToArray(), spsDetail, dtSchedStart, dtSchedEnd
                            , dDefaultDuration, dMMScreenGroupKey, dScreeningGroupTypeKey);

            // Returns the number of SPS rows in the search result.
            return m_dscSearchResult.spsDetail.SPS.Rows.Count;
        }

        /// <summary>
        /// write results to db.
        /// </summary>
        public decimal[] SaveMammoMassSearchResults(decimal dMMScreenGroupKey, decimal dScreeningGroupTypeKey)
        {
            // Writes whatever the last ScheduleSelected call stored, so ScheduleSelected must run
            // first on this instance; the returned keys come straight from the datastore.
            return RISDataStore.getInstance().SaveMammoMassSearchResults(m_dscSearchResult, dMMScreenGroupKey
                , dScreeningGroupTypeKey);
        }

        public DataTable getPatientScheduling(decimal dPersonKey, decimal dScreeningGroupTypeKey)
        {
            // Only the first table of the returned dataset is passed back.
            return RISDataStore.getInstance().getPatientScheduling(dPersonKey, dScreeningGroupTypeKey).Tables[0];                     
        }

        public Velneto.RISr2.Datastore.WebReference.PersonDetail getPatientDetails(decimal dPersonKey)
        {
            return RISDataStore.getInstance().getPersonDetails(dPersonKey);
        }
        
        public void RemovePatientFromScreeningGroup(decimal dPersonKey, decimal dScreeningGroupKey)
        {  
            // Loads the group's patient links, deletes the first row for this person, and sends
            // the change through the named update command.
            MassSchedulingFilterGroups filterGroups = RISDataStore.getInstance().GetPatientsByScreenGroup(dScreeningGroupKey);
            DataRow[] row = filterGroups.MM_SCREEN_GRP_X_PATIENT.Select(filterGroups.MM_SCREEN_GRP_X_PATIENT
                .PATIENT_PERSON_KEYColumn.ColumnName + " = " + dPersonKey.ToString());
            // The person must already be in the group; unlike the duplicates service, the link is
            // deleted whether or not SPS_ID is set.
            row[0].Delete();
            RISDataStore.getInstance().UpdateMassSchedulingFilterGroupsByName(filterGroups, "UpdateMMScreeGroupXPatientTable");
        }
        #endregion ISchedulingData Members

    }
}
