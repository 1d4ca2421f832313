// Part of the stand-in for the system's data store: its application server's web service,
// doing the server's work on an in-memory database read from an XML data file. Results are
// copies with their changes accepted, as data that crossed the wire; the database changes only
// through the update calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Velneto.RISr2.Datastore.WebReference
{
    public partial class ServiceWse
    {
        /// <summary>
        /// The server's named queries, fills and updates of the filter groups, one table each.
        /// </summary>
        private static readonly Dictionary<string, string> namedTables = new Dictionary<string, string>
        {
            { "GetScreenGroupTemplate", "MM_SCREEN_GRP_TEMPLATE" },
            { "GetMasterFilters", "MM_MASTER_FILTER" },
            { "FillMMScreenGroupTemplateTable", "MM_SCREEN_GRP_TEMPLATE" },
            { "FillMMScreenGroupTable", "MM_SCREEN_GROUP" },
            { "FillMMMasterFilterTable", "MM_MASTER_FILTER" },
            { "UpdateMMScreenGroupTemplateTable", "MM_SCREEN_GRP_TEMPLATE" },
            { "UpdateMMMasterFilterTable", "MM_MASTER_FILTER" },
            { "UpdateMMScreeGroupXPatientTable", "MM_SCREEN_GRP_X_PATIENT" },
            { "UpdateMMScreenGroupTable", "MM_SCREEN_GROUP" }
        };

        protected readonly DataSet db = new DataSet("RIS");

        /// <summary>
        /// The database holds a table of each typed data set's schema; the data file holds a row
        /// a element, its columns as attributes.
        /// </summary>
        public ServiceWse(string dataFile)
        {
            foreach (DataTable table in LookupSets().Concat(new DataSet[] { new MassSchedulingFilterGroups(), new MammoGroupBatch(),
                new SPSDetail(), new PersonDetail(), new PatientDetail() }).SelectMany(set => set.Tables.Cast<DataTable>()))
            {
                DataTable copy = table.Clone();
                foreach (DataColumn column in copy.Columns)
                {
                    column.ColumnMapping = MappingType.Attribute;
                }
                db.Tables.Add(copy);
            }
            db.ReadXml(dataFile, XmlReadMode.IgnoreSchema);
            db.AcceptChanges();
        }

        /// <summary>
        /// The sets that the data store caches as lookups.
        /// </summary>
        protected static DataSet[] LookupSets()
        {
            return new DataSet[] { new SPSCodes(), new ProcedurePlan(), new ModalityScheduleGroup(), new Modality(), new OrganizationStructure(),
                new MammoDefaultTimeslot(), new ApplicationUser(), new MMStatusColumnMappings(), new Status() };
        }

        #region Groups

        public DataSet ActiveMassSchedulingGroupsDataSet(decimal sgTypeKey)
        {
            return GroupsDataSet(sgTypeKey, true);
        }

        public DataSet MassSchedulingGroupsDataSet(decimal sgTypeKey)
        {
            return GroupsDataSet(sgTypeKey, false);
        }

        public bool LockMassSchedulingGroup(decimal groupKey, string userID)
        {
            DataRow group = Find("MM_SCREEN_GROUP", groupKey);
            if (group == null || LockedByOther(group, userID))
            {
                return false;
            }
            group["LOCKED_BY"] = userID;
            db.AcceptChanges();
            return true;
        }

        public bool UnLockMassSchedulingGroup(decimal groupKey, string userID)
        {
            if (!CheckUserLockedMassSchedulingGroup(groupKey, userID))
            {
                return false;
            }
            AdminUnLockMassSchedulingGroup(groupKey);
            return true;
        }

        public bool CheckUserLockedMassSchedulingGroup(decimal groupKey, string userID)
        {
            DataRow group = Find("MM_SCREEN_GROUP", groupKey);
            return group != null && Equals(group["LOCKED_BY"], userID);
        }

        public void AdminUnLockMassSchedulingGroup(decimal groupKey)
        {
            DataRow group = Find("MM_SCREEN_GROUP", groupKey);
            if (group != null)
            {
                group["LOCKED_BY"] = DBNull.Value;
                db.AcceptChanges();
            }
        }

        public bool DeleteMassSchedulingGroup(decimal groupKey, string userID)
        {
            DataRow group = Find("MM_SCREEN_GROUP", groupKey);
            if (group == null || LockedByOther(group, userID))
            {
                return false;
            }
            foreach (DataRow link in Links(groupKey).ToList())
            {
                link.Delete();
            }
            group.Delete();
            db.AcceptChanges();
            return true;
        }

        /// <summary>
        /// A row a group of the type (active only, or all): its key, NAME, NOT_SCHEDULED (its patients without an SPS) and a
        /// COLUMN_NAME_TOTALSTATUS column a status column mapping of the type, counting its
        /// patients whose SPS has that status.
        /// </summary>
        private DataSet GroupsDataSet(decimal screeningGroupTypeKey, bool activeOnly)
        {
            DataTable result = new DataTable("MM_SCREEN_GROUP");
            result.Columns.Add("MM_SCREEN_GROUP_KEY", typeof(decimal));
            result.Columns.Add("NAME", typeof(string));
            result.Columns.Add("NOT_SCHEDULED", typeof(decimal));
            List<DataRow> mappings = Rows("MM_STATUS_COLUMN_MAPPINGS")
                .Where(mapping => Equals(mapping["SCREENING_GROUP_TYPE_KEY"], screeningGroupTypeKey)).ToList();
            foreach (DataRow mapping in mappings)
            {
                result.Columns.Add(mapping["COLUMN_NAME"] + "_TOTALSTATUS", typeof(decimal));
            }
            foreach (DataRow group in Groups(screeningGroupTypeKey).Where(group => !activeOnly || IsActive(group)))
            {
                List<DataRow> links = Links((decimal)group["MM_SCREEN_GROUP_KEY"]).ToList();
                DataRow row = result.Rows.Add(group["MM_SCREEN_GROUP_KEY"], group["NAME"], links.Count(link => link.IsNull("SPS_ID")));
                foreach (DataRow mapping in mappings)
                {
                    row[mapping["COLUMN_NAME"] + "_TOTALSTATUS"] = links.Count(link => !link.IsNull("SPS_ID")
                        && Equals(Find("SPS", link["SPS_ID"])["STATUS_KEY"], mapping["STATUS_KEY"]));
                }
            }
            return Result(result);
        }

        private static bool LockedByOther(DataRow group, string userID)
        {
            return !group.IsNull("LOCKED_BY") && (string)group["LOCKED_BY"] != userID;
        }

        #endregion

        #region Filter groups

        /// <summary>
        /// The groups, the templates and the master filters.
        /// </summary>
        public MassSchedulingFilterGroups GetFilterGroups()
        {
            return FilterGroups(Rows("MM_SCREEN_GROUP"));
        }

        public MassSchedulingFilterGroups GetFilterGroupsByType(decimal screeningGroupTypeKey)
        {
            return FilterGroups(Groups(screeningGroupTypeKey));
        }

        public MassSchedulingFilterGroups GetPatientsByScreenGroup(decimal screenGroupKey)
        {
            return Copy(new MassSchedulingFilterGroups(), "MM_SCREEN_GRP_X_PATIENT", Links(screenGroupKey));
        }

        public void FillFilterGroupsPatientsByScreenGroup(MassSchedulingFilterGroups ds, decimal screenGroupKey)
        {
            Copy(ds, "MM_SCREEN_GRP_X_PATIENT", Links(screenGroupKey));
        }

        public MassSchedulingFilterGroups GetMassSchedulingFilterGroupsByName(string queryName)
        {
            string table = NamedTable(queryName, "Get");
            return Copy(new MassSchedulingFilterGroups(), table, Rows(table));
        }

        public void FillFilterGroupsTableByName(MassSchedulingFilterGroups ds, string fillName)
        {
            string table = NamedTable(fillName, "Fill");
            Copy(ds, table, Rows(table));
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the named update's table; an added row
        /// gets a new key. Returns the last new key, 0 when none.
        /// </summary>
        public decimal UpdateMassSchedulingFilterGroupsByName(MassSchedulingFilterGroups ds, string updateName)
        {
            DataTable changes = ds.Tables[NamedTable(updateName, "Update")];
            DataTable table = db.Tables[changes.TableName];
            decimal lastKey = 0;
            foreach (DataRow row in changes.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                {
                    table.Rows.Find(row[0, DataRowVersion.Original])?.Delete();
                }
                else if (row.RowState == DataRowState.Modified)
                {
                    table.Rows.Find(row[0]).ItemArray = row.ItemArray;
                }
                else if (row.RowState == DataRowState.Added)
                {
                    lastKey = (decimal)Insert(table, row.ItemArray)[0];
                }
            }
            db.AcceptChanges();
            return lastKey;
        }

        private MassSchedulingFilterGroups FilterGroups(IEnumerable<DataRow> groups)
        {
            MassSchedulingFilterGroups ds = Copy(new MassSchedulingFilterGroups(), "MM_SCREEN_GROUP", groups);
            Copy(ds, "MM_SCREEN_GRP_TEMPLATE", Rows("MM_SCREEN_GRP_TEMPLATE"));
            return Copy(ds, "MM_MASTER_FILTER", Rows("MM_MASTER_FILTER"));
        }

        private static string NamedTable(string name, string kind)
        {
            string table;
            if (!name.StartsWith(kind) || !namedTables.TryGetValue(name, out table))
            {
                throw new ArgumentException("No such " + kind + " on the server: " + name);
            }
            return table;
        }

        #endregion

        #region Patients

        /// <summary>
        /// The group's patients without an SPS; Count is how many of them are VIP.
        /// </summary>
        public FilteredMassSchedulingPatientList getMMPatientListByScreenGroup(decimal dMMScreenGroupKey, string sDBViewName)
        {
            return PatientList(Links(dMMScreenGroupKey).Where(link => link.IsNull("SPS_ID")), sDBViewName);
        }

        public FilteredMassSchedulingPatientList getDuplicatesPatientListByScreenGroupType(decimal dMMScreenGroupKey, string sDBViewName)
        {
            return PatientList(Duplicates(dMMScreenGroupKey), sDBViewName);
        }

        public int getUniqueDuplicatePatientsCount(decimal dMMScreenGroupKey)
        {
            return Duplicates(dMMScreenGroupKey).Select(link => link["PATIENT_PERSON_KEY"]).Distinct().Count();
        }

        /// <summary>
        /// A row a group of the type that the person is in: the group, its SPS_ID and Active
        /// 'Y' when the group is active, else 'N'.
        /// </summary>
        public DataSet getPatientScheduling(decimal dPersonKey, decimal dScreeningGroupTypeKey)
        {
            DataTable result = new DataTable("PATIENT_SCHEDULING");
            result.Columns.Add("MM_SCREEN_GROUP_KEY", typeof(decimal));
            result.Columns.Add("SPS_ID", typeof(decimal));
            result.Columns.Add("Active", typeof(string));
            foreach (DataRow group in Groups(dScreeningGroupTypeKey))
            {
                foreach (DataRow link in Links((decimal)group["MM_SCREEN_GROUP_KEY"]).Where(link => Equals(link["PATIENT_PERSON_KEY"], dPersonKey)))
                {
                    result.Rows.Add(group["MM_SCREEN_GROUP_KEY"], link["SPS_ID"], IsActive(group) ? "Y" : "N");
                }
            }
            return Result(result);
        }

        public PersonDetail getPersonDetails(decimal dPersonKey)
        {
            return Copy(new PersonDetail(), "PERSON", Rows("PERSON").Where(person => Equals(person["PERSON_KEY"], dPersonKey)));
        }

        /// <summary>
        /// A row a link: PATIENT_PERSON_KEY and the person's columns, in a table named after the
        /// view.
        /// </summary>
        private FilteredMassSchedulingPatientList PatientList(IEnumerable<DataRow> links, string viewName)
        {
            DataTable persons = db.Tables["PERSON"];
            DataTable list = new DataTable(viewName);
            list.Columns.Add("PATIENT_PERSON_KEY", typeof(decimal));
            foreach (DataColumn column in persons.Columns.Cast<DataColumn>().Skip(1))
            {
                list.Columns.Add(column.ColumnName, column.DataType);
            }
            int vipCount = 0;
            foreach (DataRow link in links)
            {
                list.Rows.Add(persons.Rows.Find(link["PATIENT_PERSON_KEY"]).ItemArray);
                DataRow patient = Find("PATIENT", link["PATIENT_PERSON_KEY"]);
                vipCount += patient != null && Equals(patient["VIP"], "Y") ? 1 : 0;
            }
            DataSet result = Result(list);
            return new FilteredMassSchedulingPatientList { PatientList = result, Count = vipCount };
        }

        /// <summary>
        /// The group's patients who are in another active group of its type too.
        /// </summary>
        private IEnumerable<DataRow> Duplicates(decimal groupKey)
        {
            decimal type = (decimal)Find("MM_SCREEN_GROUP", groupKey)["SCREENING_GROUP_TYPE_KEY"];
            return Links(groupKey).Where(link => IsDuplicate((decimal)link["PATIENT_PERSON_KEY"], type, groupKey)).ToList();
        }

        /// <summary>
        /// A duplicate is a patient who is already in an active group of the screening group type
        /// (other than the given one).
        /// </summary>
        private bool IsDuplicate(decimal personKey, decimal screeningGroupTypeKey, decimal exceptGroupKey = -1)
        {
            return Groups(screeningGroupTypeKey).Where(group => IsActive(group) && (decimal)group["MM_SCREEN_GROUP_KEY"] != exceptGroupKey)
                .SelectMany(group => Links((decimal)group["MM_SCREEN_GROUP_KEY"]))
                .Any(link => (decimal)link["PATIENT_PERSON_KEY"] == personKey);
        }

        #endregion

        #region Batches

        public MammoGroupBatch getMammoGroupBatch(decimal screeningGroupKey)
        {
            return Copy(new MammoGroupBatch(), "MM_SCREEN_GRP_BATCH",
                Rows("MM_SCREEN_GRP_BATCH").Where(batch => Equals(batch["MM_SCREEN_GROUP_KEY"], screeningGroupKey)));
        }

        /// <summary>
        /// A row an SPS of the batch, with its patient's name.
        /// </summary>
        public DataTable getMammoGroupBatchDetails(decimal scrGrpBatchKey)
        {
            DataTable details = db.Tables["SPS"].Clone();
            details.Columns.Add("FIRST_NAME", typeof(string));
            details.Columns.Add("LAST_NAME", typeof(string));
            foreach (DataRow sps in Rows("SPS").Where(sps => Equals(sps["MM_SCREEN_GRP_BATCH_KEY"], scrGrpBatchKey)))
            {
                DataRow person = Find("PERSON", sps["PATIENT_PERSON_KEY"]);
                details.Rows.Add(sps.ItemArray.Concat(new[] { person["FIRST_NAME"], person["LAST_NAME"] }).ToArray());
            }
            details.AcceptChanges();
            return details;
        }

        #endregion

        #region Database

        private IEnumerable<DataRow> Rows(string table)
        {
            return db.Tables[table].Rows.Cast<DataRow>();
        }

        private DataRow Find(string table, object key)
        {
            return db.Tables[table].Rows.Find(key);
        }

        private IEnumerable<DataRow> Groups(decimal screeningGroupTypeKey)
        {
            return Rows("MM_SCREEN_GROUP").Where(group => (decimal)group["SCREENING_GROUP_TYPE_KEY"] == screeningGroupTypeKey);
        }

        private IEnumerable<DataRow> Links(decimal groupKey)
        {
            return Rows("MM_SCREEN_GRP_X_PATIENT").Where(link => (decimal)link["MM_SCREEN_GROUP_KEY"] == groupKey);
        }

        private static bool IsActive(DataRow group)
        {
            return Equals(group["ACTIVE"], "Y");
        }

        /// <summary>
        /// Adds a row of the given values under a new key, one past the largest.
        /// </summary>
        private static DataRow Insert(DataTable table, object[] values)
        {
            DataRow row = table.NewRow();
            row.ItemArray = values;
            row[0] = table.Rows.Cast<DataRow>().Where(other => other.RowState != DataRowState.Deleted)
                .Select(other => (decimal)other[0]).DefaultIfEmpty(0).Max() + 1;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Loads copies of the rows into the set's table, replacing rows of the same key.
        /// </summary>
        private static T Copy<T>(T ds, string table, IEnumerable<DataRow> rows) where T : DataSet
        {
            foreach (DataRow row in rows)
            {
                ds.Tables[table].LoadDataRow(row.ItemArray, LoadOption.OverwriteChanges);
            }
            return ds;
        }

        private static DataSet Result(DataTable table)
        {
            DataSet result = new DataSet();
            result.Tables.Add(table);
            result.AcceptChanges();
            return result;
        }

        #endregion
    }
}
