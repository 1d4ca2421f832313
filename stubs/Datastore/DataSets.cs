// Part of the stand-in for the system's data store: the typed data sets of its application
// server's web service, with the tables, rows and members that the module uses.
using System;
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class SPSCodes : TypedDataSet
    {
        public SPSCodes() : base(new SPS_CODEDataTable()) { }

        public SPS_CODEDataTable SPS_CODE { get { return (SPS_CODEDataTable)Tables["SPS_CODE"]; } }

        public class SPS_CODEDataTable : TypedTable<SPS_CODERow>
        {
            public SPS_CODEDataTable() : base("SPS_CODE", "SPS_CODE_KEY CODE DESCRIPTION DURATION ACTIVE") { }
            public DataColumn SPS_CODE_KEYColumn { get { return Columns["SPS_CODE_KEY"]; } }
            public DataColumn DESCRIPTIONColumn { get { return Columns["DESCRIPTION"]; } }
            public SPS_CODERow FindBySPS_CODE_KEY(decimal key) { return (SPS_CODERow)Rows.Find(key); }
        }

        /// <summary>
        /// The getters here cast the column value directly, so a DBNull value fails with
        /// InvalidCastException, where a row of a generated typed DataSet throws
        /// StrongTypingException instead; this holds for every row class in this file.
        /// </summary>
        public class SPS_CODERow : DataRow
        {
            internal SPS_CODERow(DataRowBuilder builder) : base(builder) { }
            public decimal SPS_CODE_KEY { get { return (decimal)this["SPS_CODE_KEY"]; } }
            public string DESCRIPTION { get { return (string)this["DESCRIPTION"]; } }
            public decimal DURATION { get { return (decimal)this["DURATION"]; } }
            public string ACTIVE { get { return (string)this["ACTIVE"]; } }
        }
    }

    public class ProcedurePlan : TypedDataSet
    {
        public ProcedurePlan() : base(new SPS_PLANDataTable(), new RP_PLANDataTable()) { }

        public SPS_PLANDataTable SPS_PLAN { get { return (SPS_PLANDataTable)Tables["SPS_PLAN"]; } }
        public RP_PLANDataTable RP_PLAN { get { return (RP_PLANDataTable)Tables["RP_PLAN"]; } }

        public class SPS_PLANDataTable : TypedTable<DataRow>
        {
            public SPS_PLANDataTable() : base("SPS_PLAN", "SPS_PLAN_KEY SPS_CODE_KEY USE_AS_DEFAULT ACTIVE") { }
            public DataColumn SPS_CODE_KEYColumn { get { return Columns["SPS_CODE_KEY"]; } }
            public DataColumn USE_AS_DEFAULTColumn { get { return Columns["USE_AS_DEFAULT"]; } }
            public DataColumn ACTIVEColumn { get { return Columns["ACTIVE"]; } }
        }

        public class RP_PLANDataTable : TypedTable<DataRow>
        {
            public RP_PLANDataTable() : base("RP_PLAN", "RP_PLAN_KEY SPS_CODE_KEY RP_CODE_KEY") { }
            public DataColumn SPS_CODE_KEYColumn { get { return Columns["SPS_CODE_KEY"]; } }
            public DataColumn RP_CODE_KEYColumn { get { return Columns["RP_CODE_KEY"]; } }
        }
    }

    public class ModalityScheduleGroup : TypedDataSet
    {
        public ModalityScheduleGroup() : base(new MODALITY_SCHEDULEDataTable()) { }

        public MODALITY_SCHEDULEDataTable MODALITY_SCHEDULE { get { return (MODALITY_SCHEDULEDataTable)Tables["MODALITY_SCHEDULE"]; } }

        public class MODALITY_SCHEDULEDataTable : TypedTable<MODALITY_SCHEDULERow>
        {
            public MODALITY_SCHEDULEDataTable()
                : base("MODALITY_SCHEDULE", "MODALITY_SCHEDULE_KEY MODALITY_SCHEDULE_GROUP_KEY SPS_CODE_KEY MODALITY_KEY") { }
            public DataColumn SPS_CODE_KEYColumn { get { return Columns["SPS_CODE_KEY"]; } }
            public DataColumn MODALITY_SCHEDULE_GROUP_KEYColumn { get { return Columns["MODALITY_SCHEDULE_GROUP_KEY"]; } }
        }

        public class MODALITY_SCHEDULERow : DataRow
        {
            internal MODALITY_SCHEDULERow(DataRowBuilder builder) : base(builder) { }
            public decimal MODALITY_KEY { get { return (decimal)this["MODALITY_KEY"]; } }
        }
    }

    public class Modality : TypedDataSet
    {
        public Modality() : base(new MODALITYDataTable()) { }

        public MODALITYDataTable MODALITY { get { return (MODALITYDataTable)Tables["MODALITY"]; } }

        public class MODALITYDataTable : TypedTable<MODALITYRow>
        {
            public MODALITYDataTable() : base("MODALITY", "MODALITY_KEY CODE DESCRIPTION ACTIVE OPEN_DATE CLOSE_DATE ORG_STRUCTURE_KEY") { }
            public DataColumn MODALITY_KEYColumn { get { return Columns["MODALITY_KEY"]; } }
            public DataColumn CODEColumn { get { return Columns["CODE"]; } }
            public DataColumn DESCRIPTIONColumn { get { return Columns["DESCRIPTION"]; } }
            public MODALITYRow FindByMODALITY_KEY(decimal key) { return (MODALITYRow)Rows.Find(key); }
            public MODALITYRow NewMODALITYRow() { return (MODALITYRow)NewRow(); }
            public void AddMODALITYRow(MODALITYRow row) { Rows.Add(row); }
        }

        public class MODALITYRow : DataRow
        {
            internal MODALITYRow(DataRowBuilder builder) : base(builder) { }
            public decimal MODALITY_KEY { get { return (decimal)this["MODALITY_KEY"]; } }
            public string CODE { get { return (string)this["CODE"]; } }
            public string DESCRIPTION { get { return (string)this["DESCRIPTION"]; } }
            public string ACTIVE { get { return (string)this["ACTIVE"]; } }
            public DateTime OPEN_DATE { get { return (DateTime)this["OPEN_DATE"]; } }
            public DateTime CLOSE_DATE { get { return (DateTime)this["CLOSE_DATE"]; } }
            public decimal ORG_STRUCTURE_KEY { get { return (decimal)this["ORG_STRUCTURE_KEY"]; } }
            public bool IsCLOSE_DATENull() { return IsNull("CLOSE_DATE"); }
        }
    }

    public class OrganizationStructure : TypedDataSet
    {
        public OrganizationStructure() : base(new ORG_STRUCTUREDataTable()) { }

        public ORG_STRUCTUREDataTable ORG_STRUCTURE { get { return (ORG_STRUCTUREDataTable)Tables["ORG_STRUCTURE"]; } }

        public class ORG_STRUCTUREDataTable : TypedTable<ORG_STRUCTURERow>
        {
            public ORG_STRUCTUREDataTable() : base("ORG_STRUCTURE", "ORG_STRUCTURE_KEY CODE DISPLAY_PATH_NAME") { }
            public ORG_STRUCTURERow FindByORG_STRUCTURE_KEY(decimal key) { return (ORG_STRUCTURERow)Rows.Find(key); }
        }

        public class ORG_STRUCTURERow : DataRow
        {
            internal ORG_STRUCTURERow(DataRowBuilder builder) : base(builder) { }
            public string CODE { get { return (string)this["CODE"]; } }
            public string DISPLAY_PATH_NAME { get { return (string)this["DISPLAY_PATH_NAME"]; } }
        }
    }

    public class MammoDefaultTimeslot : TypedDataSet
    {
        public MammoDefaultTimeslot() : base(new MAMMO_DEFAULT_TIMESLOTDataTable()) { }

        public MAMMO_DEFAULT_TIMESLOTDataTable MAMMO_DEFAULT_TIMESLOT { get { return (MAMMO_DEFAULT_TIMESLOTDataTable)Tables["MAMMO_DEFAULT_TIMESLOT"]; } }

        public class MAMMO_DEFAULT_TIMESLOTDataTable : TypedTable<MAMMO_DEFAULT_TIMESLOTRow>
        {
            public MAMMO_DEFAULT_TIMESLOTDataTable()
                : base("MAMMO_DEFAULT_TIMESLOT", "MAMMO_DEFAULT_TIMESLOT_KEY SCREENING_GROUP_TYPE_KEY FROM_TIME TO_TIME") { }
            public DataColumn SCREENING_GROUP_TYPE_KEYColumn { get { return Columns["SCREENING_GROUP_TYPE_KEY"]; } }
        }

        public class MAMMO_DEFAULT_TIMESLOTRow : DataRow
        {
            internal MAMMO_DEFAULT_TIMESLOTRow(DataRowBuilder builder) : base(builder) { }
            public DateTime FROM_TIME { get { return (DateTime)this["FROM_TIME"]; } set { this["FROM_TIME"] = value; } }
            public DateTime TO_TIME { get { return (DateTime)this["TO_TIME"]; } set { this["TO_TIME"] = value; } }
        }
    }

    public class ApplicationUser : TypedDataSet
    {
        public ApplicationUser() : base(new TypedTable<DataRow>("APPLICATION_USER", "APPLICATION_USER_KEY USER_NAME FULL_NAME")) { }
    }

    public class MMStatusColumnMappings : TypedDataSet
    {
        public MMStatusColumnMappings() : base(new MM_STATUS_COLUMN_MAPPINGSDataTable()) { }

        public MM_STATUS_COLUMN_MAPPINGSDataTable MM_STATUS_COLUMN_MAPPINGS { get { return (MM_STATUS_COLUMN_MAPPINGSDataTable)Tables["MM_STATUS_COLUMN_MAPPINGS"]; } }

        public class MM_STATUS_COLUMN_MAPPINGSDataTable : TypedTable<DataRow>
        {
            public MM_STATUS_COLUMN_MAPPINGSDataTable()
                : base("MM_STATUS_COLUMN_MAPPINGS", "MM_STATUS_COLUMN_MAPPINGS_KEY SCREENING_GROUP_TYPE_KEY STATUS_KEY COLUMN_NAME") { }
            public DataColumn SCREENING_GROUP_TYPE_KEYColumn { get { return Columns["SCREENING_GROUP_TYPE_KEY"]; } }
        }
    }

    public class Status : TypedDataSet
    {
        public Status() : base(new TypedTable<DataRow>("STATUS", "STATUS_KEY CODE DESCRIPTION")) { }

        public DataTable STATUS { get { return Tables["STATUS"]; } }
    }

    public class MassSchedulingFilterGroups : TypedDataSet
    {
        public MassSchedulingFilterGroups()
            : base(new TypedTable<MM_SCREEN_GROUPRow>("MM_SCREEN_GROUP",
                       "MM_SCREEN_GROUP_KEY NAME SCREENING_GROUP_TYPE_KEY FILTER_TEMPLATE_KEY PARAMETER_VALUES ACTIVE LOCKED_BY"),
                   new TypedTable<MM_SCREEN_GRP_TEMPLATERow>("MM_SCREEN_GRP_TEMPLATE", "MM_SCREEN_GRP_TEMPLATE_KEY NAME MM_MASTER_FILTER_KEY"),
                   new TypedTable<MM_MASTER_FILTERRow>("MM_MASTER_FILTER", "MM_MASTER_FILTER_KEY NAME VALUE"),
                   new MM_SCREEN_GRP_X_PATIENTDataTable()) { }

        public DataTable MM_SCREEN_GROUP { get { return Tables["MM_SCREEN_GROUP"]; } }
        public DataTable MM_SCREEN_GRP_TEMPLATE { get { return Tables["MM_SCREEN_GRP_TEMPLATE"]; } }
        public DataTable MM_MASTER_FILTER { get { return Tables["MM_MASTER_FILTER"]; } }
        public MM_SCREEN_GRP_X_PATIENTDataTable MM_SCREEN_GRP_X_PATIENT { get { return (MM_SCREEN_GRP_X_PATIENTDataTable)Tables["MM_SCREEN_GRP_X_PATIENT"]; } }

        public class MM_SCREEN_GROUPRow : DataRow
        {
            internal MM_SCREEN_GROUPRow(DataRowBuilder builder) : base(builder) { }
            public decimal SCREENING_GROUP_TYPE_KEY { get { return (decimal)this["SCREENING_GROUP_TYPE_KEY"]; } }
            public decimal FILTER_TEMPLATE_KEY { get { return (decimal)this["FILTER_TEMPLATE_KEY"]; } }
            public string PARAMETER_VALUES { get { return (string)this["PARAMETER_VALUES"]; } }
        }

        public class MM_SCREEN_GRP_TEMPLATERow : DataRow
        {
            internal MM_SCREEN_GRP_TEMPLATERow(DataRowBuilder builder) : base(builder) { }
            public decimal MM_MASTER_FILTER_KEY { get { return (decimal)this["MM_MASTER_FILTER_KEY"]; } }
        }

        public class MM_MASTER_FILTERRow : DataRow
        {
            internal MM_MASTER_FILTERRow(DataRowBuilder builder) : base(builder) { }
            public string VALUE { get { return (string)this["VALUE"]; } }
        }

        public class MM_SCREEN_GRP_X_PATIENTDataTable : TypedTable<MM_SCREEN_GRP_X_PATIENTRow>
        {
            public MM_SCREEN_GRP_X_PATIENTDataTable()
                : base("MM_SCREEN_GRP_X_PATIENT", "MM_SCREEN_GRP_X_PATIENT_KEY PATIENT_PERSON_KEY MM_SCREEN_GROUP_KEY SPS_ID") { }
            public DataColumn PATIENT_PERSON_KEYColumn { get { return Columns["PATIENT_PERSON_KEY"]; } }
            public DataColumn SPS_IDColumn { get { return Columns["SPS_ID"]; } }
            public MM_SCREEN_GRP_X_PATIENTRow NewMM_SCREEN_GRP_X_PATIENTRow() { return (MM_SCREEN_GRP_X_PATIENTRow)NewRow(); }
        }

        public class MM_SCREEN_GRP_X_PATIENTRow : DataRow
        {
            internal MM_SCREEN_GRP_X_PATIENTRow(DataRowBuilder builder) : base(builder) { }
            public decimal PATIENT_PERSON_KEY { get { return (decimal)this["PATIENT_PERSON_KEY"]; } set { this["PATIENT_PERSON_KEY"] = value; } }
            public decimal MM_SCREEN_GROUP_KEY { get { return (decimal)this["MM_SCREEN_GROUP_KEY"]; } set { this["MM_SCREEN_GROUP_KEY"] = value; } }
        }
    }

    public class MammoGroupBatch : TypedDataSet
    {
        public MammoGroupBatch()
            : base(new TypedTable<DataRow>("MM_SCREEN_GRP_BATCH", "MM_SCREEN_GRP_BATCH_KEY MM_SCREEN_GROUP_KEY CREATED_BY BATCH_TIME PATIENT_COUNT")) { }
    }

    public class SPSDetail : TypedDataSet
    {
        public SPSDetail()
            : base(new SPSDataTable(), new REQUESTED_PROCEDUREDataTable()) { }

        public SPSDataTable SPS { get { return (SPSDataTable)Tables["SPS"]; } }
        public REQUESTED_PROCEDUREDataTable REQUESTED_PROCEDURE { get { return (REQUESTED_PROCEDUREDataTable)Tables["REQUESTED_PROCEDURE"]; } }

        public class SPSDataTable : TypedTable<SPSRow>
        {
            public SPSDataTable()
                : base("SPS", "SPS_ID SPS_CODE_KEY PATIENT_PERSON_KEY MODALITY_KEY START_TIME DURATION STATUS_KEY REQUESTED_PROCEDURE_ID MM_SCREEN_GRP_BATCH_KEY") { }
            public SPSRow NewSPSRow() { return (SPSRow)NewRow(); }
            public void AddSPSRow(SPSRow row) { Rows.Add(row); }
        }

        public class SPSRow : DataRow
        {
            internal SPSRow(DataRowBuilder builder) : base(builder) { }
            public decimal SPS_CODE_KEY { get { return (decimal)this["SPS_CODE_KEY"]; } set { this["SPS_CODE_KEY"] = value; } }
        }

        public class REQUESTED_PROCEDUREDataTable : TypedTable<REQUESTED_PROCEDURERow>
        {
            public REQUESTED_PROCEDUREDataTable()
                : base("REQUESTED_PROCEDURE", "REQUESTED_PROCEDURE_ID RP_CODE_KEY PATIENT_PERSON_KEY INDICATION_KEYS") { }
            public REQUESTED_PROCEDURERow NewREQUESTED_PROCEDURERow() { return (REQUESTED_PROCEDURERow)NewRow(); }
            public void AddREQUESTED_PROCEDURERow(REQUESTED_PROCEDURERow row) { Rows.Add(row); }
        }

        public class REQUESTED_PROCEDURERow : DataRow
        {
            internal REQUESTED_PROCEDURERow(DataRowBuilder builder) : base(builder) { }
            public decimal RP_CODE_KEY { get { return (decimal)this["RP_CODE_KEY"]; } set { this["RP_CODE_KEY"] = value; } }
        }
    }

    public class PersonDetail : TypedDataSet
    {
        public PersonDetail() : base(new TypedTable<DataRow>("PERSON", "PERSON_KEY FIRST_NAME LAST_NAME SEX BIRTH_DATE")) { }
    }

    public class PatientDetail : TypedDataSet
    {
        public PatientDetail() : base(new TypedTable<DataRow>("PATIENT", "PERSON_KEY MRN VIP")) { }
    }

    /// <summary>
    /// A list of patients as the server returns it: the patients' set and a count that the
    /// call names (the VIP patients among them).
    /// </summary>
    public class FilteredMassSchedulingPatientList
    {
        public DataSet PatientList;
        public int Count;
    }

    public class DataSetContainer
    {
        public SPSDetail spsDetail;
    }

    public class MammographyFilterCounters
    {
        public int patientCount;
        public int duplicateCount;
    }
}
