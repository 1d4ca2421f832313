// Part of the stand-in for the system's data store: the one data store of the program, a client
// of the application server that here is the in-memory server itself, with its lookup cache.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.Datastore
{
    public class RISDataStore : ServiceWse
    {
        /// <summary>
        /// The environment variable that names the data file; without it, ris-data.xml beside the
        /// program.
        /// </summary>
        public const string DataFileVariable = "RIS_DATA_FILE";

        private static RISDataStore instance;

        private readonly Dictionary<string, DataSet> lookups = new Dictionary<string, DataSet>();

        private RISDataStore(string dataFile) : base(dataFile)
        {
        }

        public static RISDataStore getInstance()
        {
            return instance ?? Load();
        }

        /// <summary>
        /// Makes a fresh copy of the data file the data store.
        /// </summary>
        public static RISDataStore Load()
        {
            instance = new RISDataStore(Environment.GetEnvironmentVariable(DataFileVariable)
                ?? Path.Combine(AppContext.BaseDirectory, "ris-data.xml"));
            return instance;
        }

        /// <summary>
        /// The cached lookup set of that DataSetName.
        /// </summary>
        public DataSet getLookupTable(string dataSetName)
        {
            DataSet lookup;
            if (!lookups.TryGetValue(dataSetName, out lookup))
            {
                lookup = LookupSets().Single(set => set.DataSetName == dataSetName);
                foreach (DataTable table in lookup.Tables)
                {
                    table.Merge(db.Tables[table.TableName]);
                }
                lookup.AcceptChanges();
                lookups[dataSetName] = lookup;
            }
            return lookup;
        }
    }
}
