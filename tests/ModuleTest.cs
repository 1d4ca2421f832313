/*
 * Provides the fixture every test class derives from. Its constructor reloads the data store, sets
 * the signed-in user and default modality schedule group, then loads the module into a new root
 * WorkItem and keeps the returned map from type to service. Service reads that map, while
 * PatientKeys and Keys build and read the DataSet and DataTable shapes the tests pass in and
 * compare. Parallel runs are switched off for the assembly because every test works on the same
 * static store and user context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MassScheduling.Example;
using Microsoft.Practices.CompositeUI;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.r2Common.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MassScheduling.Tests
{
    /// <summary>
    /// Each test runs on a fresh copy of the sample data, signed in as jdoe with modality schedule
    /// group 1, through the services that the start's loading registers.
    /// </summary>
    public abstract class ModuleTest
    {
        protected readonly WorkItem Root = new WorkItem();
        protected readonly Dictionary<Type, object> Services;

        protected ModuleTest()
        {
            // Runs first in every test's constructor, before the user settings and the module
            // load.
            RISDataStore.Load();
            UserContext.getInstance().userID = "jdoe";
            UserContext.getInstance().DefaultModalityScheduleGroupKey = 1;
            Services = Program.LoadModule(Root);
        }

        protected T Service<T>()
        {
            // Throws KeyNotFoundException for a type the module did not register.
            return (T)Services[typeof(T)];
        }

        /// <summary>
        /// Patient keys in the one-column shape that UpdateScreenGroupXPatientTable reads.
        /// </summary>
        protected static DataSet PatientKeys(params decimal[] keys)
        {
            DataSet patients = new DataSet();
            patients.Tables.Add().Columns.Add("patient_key", typeof(decimal));
            foreach (decimal key in keys)
            {
                patients.Tables[0].Rows.Add(key);
            }
            return patients;
        }

        protected static decimal[] Keys(DataTable table, string column)
        {
            // Deleted rows are skipped because reading a field of a deleted row throws; sorting
            // makes the comparison independent of row order.
            return table.Rows.Cast<DataRow>().Where(row => row.RowState != DataRowState.Deleted)
                .Select(row => (decimal)row[column]).OrderBy(key => key).ToArray();
        }
    }

    public class ModuleLoadTests : ModuleTest
    {
        [Fact]
        public void LoadingRegistersTheFiveServicesAndRunsBothServiceWorkItems()
        {
            // Sorted by name so that the check does not depend on registration order.
            Assert.Equal(new[] { "IAdminGroupsService", "IDuplicatesData", "IFilterData", "IGroupBatchData", "ISchedulingData" },
                Services.Keys.Select(type => type.Name).OrderBy(name => name));
            Assert.All(Services, service => Assert.IsAssignableFrom(service.Key, service.Value));
            Assert.Equal(new[] { "FilterServiceWorkItem", "SchedulingServiceWorkItem" },
                Root.WorkItems.Select(workItem => workItem.GetType().Name).OrderBy(name => name));
            // Each work item must be running and be a direct child of Root.
            Assert.All(Root.WorkItems, workItem => Assert.True(workItem.Running && workItem.Parent == Root));
        }
    }
}
