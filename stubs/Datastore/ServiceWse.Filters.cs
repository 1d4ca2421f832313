// Part of the stand-in for the system's data store: the server's evaluation of the filters that
// build a group's patients, with the data set's own expression engine.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Velneto.RISr2.Datastore.WebReference
{
    public partial class ServiceWse
    {
        /// <summary>
        /// The persons that match every clause, without the duplicates of the type when asked;
        /// a table whose first column holds their keys.
        /// </summary>
        public DataSet performMammographyFilter(decimal screenGroupTypeKey, bool excludeDuplicates, string tables, string[] whereClauses)
        {
            DataTable result = db.Tables["PERSON"].Clone();
            foreach (decimal personKey in Match(tables, whereClauses).Where(key => !excludeDuplicates || !IsDuplicate(key, screenGroupTypeKey)))
            {
                result.ImportRow(Find("PERSON", personKey));
            }
            return Result(result);
        }

        public MammographyFilterCounters GetNumberOfPatientInMammographyFilter(string tables, decimal screenGroupTypeKey, string[] whereClauses)
        {
            return Counters(Match(tables, whereClauses), screenGroupTypeKey);
        }

        public MammographyFilterCounters GetNumberOfNewPatientsInMammographyFilter(decimal screenGroupTypeKey, decimal screenGroupKey,
            string tables, string[] whereClauses)
        {
            return Counters(Match(tables, whereClauses).Except(Links(screenGroupKey).Select(link => (decimal)link["PATIENT_PERSON_KEY"])),
                screenGroupTypeKey);
        }

        /// <summary>
        /// An empty string when the clause runs on the persons, else the error's message.
        /// </summary>
        public string ValidateMasterFilterSql(string whereClause)
        {
            try
            {
                Persons().Select(whereClause);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private MammographyFilterCounters Counters(IEnumerable<decimal> personKeys, decimal screenGroupTypeKey)
        {
            List<decimal> keys = personKeys.ToList();
            return new MammographyFilterCounters
            {
                patientCount = keys.Count,
                duplicateCount = keys.Count(key => IsDuplicate(key, screenGroupTypeKey))
            };
        }

        /// <summary>
        /// The keys of the persons that satisfy every clause; each TABLE.FIELD that the tables
        /// list names must exist.
        /// </summary>
        private List<decimal> Match(string tables, string[] whereClauses)
        {
            DataTable persons = Persons();
            foreach (string column in tables.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!persons.Columns.Contains(column))
                {
                    throw new ArgumentException("No such column: " + column);
                }
            }
            return persons.Select(string.Join(" AND ", whereClauses.Select(clause => "(" + clause + ")")))
                .Select(person => (decimal)person["PERSON.PERSON_KEY"]).ToList();
        }

        /// <summary>
        /// A row a person with its PERSON and PATIENT columns named TABLE.FIELD, and again as
        /// SITE_PERSON.FIELD and SITE_PATIENT.FIELD.
        /// </summary>
        private DataTable Persons()
        {
            DataTable persons = new DataTable();
            DataTable[] sources = { db.Tables["PERSON"], db.Tables["PATIENT"] };
            foreach (string prefix in new[] { "", "SITE_" })
            {
                foreach (DataColumn column in sources.SelectMany(source => source.Columns.Cast<DataColumn>()))
                {
                    persons.Columns.Add(prefix + column.Table.TableName + "." + column.ColumnName, column.DataType);
                }
            }
            foreach (DataRow person in sources[0].Rows)
            {
                DataRow patient = sources[1].Rows.Find(person[0]);
                object[] values = person.ItemArray.Concat(patient != null ? patient.ItemArray : new object[sources[1].Columns.Count]).ToArray();
                persons.Rows.Add(values.Concat(values).ToArray());
            }
            return persons;
        }
    }
}
