// Part of the stand-in for the system's data store: the shared base of the typed tables and
// typed data sets of its application server's web service.
using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace Velneto.RISr2.Datastore.WebReference
{
    /// <summary>
    /// A table of the columns named in its constructor, the first one its key, whose rows are
    /// TRow: Select returns TRow arrays and the table enumerates its rows. A column ending in
    /// _KEY, _ID, _COUNT or DURATION holds decimals, one ending in _DATE or _TIME dates, any other
    /// text.
    /// </summary>
    public class TypedTable<TRow> : DataTable, IEnumerable where TRow : DataRow
    {
        public TypedTable()
        {
        }

        public TypedTable(string name, string columns) : base(name)
        {
            foreach (string column in columns.Split(' '))
            {
                Columns.Add(column, column.EndsWith("_KEY") || column.EndsWith("_ID") || column.EndsWith("_COUNT") || column.EndsWith("DURATION")
                    ? typeof(decimal)
                    : column.EndsWith("_DATE") || column.EndsWith("_TIME") ? typeof(DateTime) : typeof(string));
            }
            PrimaryKey = new[] { Columns[0] };
            Columns[0].AutoIncrement = true;
            Columns[0].AutoIncrementSeed = -1;
            Columns[0].AutoIncrementStep = -1;
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return Rows.GetEnumerator();
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return (DataRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { builder }, null);
        }
    }

    /// <summary>
    /// A data set named after its class, holding the given tables.
    /// </summary>
    public class TypedDataSet : DataSet
    {
        protected TypedDataSet(params DataTable[] tables)
        {
            DataSetName = GetType().Name;
            Tables.AddRange(tables);
        }
    }
}
