/*
 * Reads mammography group batch data and the application-user lookup through the RISDataStore
 * singleton, and keeps no state of its own. The batch and its details come from the web service
 * facade, while the user lookup is fetched by data set name through getLookupTable.
 */
using Qualerex.MassScheduling.Services.Interface;
using Velneto.RISr2.Datastore.WebReference;
using Microsoft.Practices.CompositeUI;
using WebReference = Velneto.RISr2.Datastore.WebReference;

namespace Qualerex.MassScheduling.Services
{
    /// <summary>
    /// Registered as the IGroupBatchData service in the CompositeUI container.
    /// </summary>
    [Service(typeof(IGroupBatchData))]
    public class GroupBatchDataService :IGroupBatchData
    {
        public MammoGroupBatch GetMammoGroupBatchData(decimal screeningGroupService)
        {
            WebReference.ServiceWse facade = Velneto.RISr2.Datastore.RISDataStore.getInstance() as WebReference.ServiceWse;
            return facade.getMammoGroupBatch(screeningGroupService);
        }

        public ApplicationUser GetAppUserLookup()
        {
            // The empty instance only supplies its DataSetName as the lookup key, and the cast
            // result then replaces it.
            ApplicationUser dsAppUser = new ApplicationUser();
            dsAppUser = (ApplicationUser)Velneto.RISr2.Datastore.RISDataStore.getInstance().getLookupTable(dsAppUser.DataSetName);
            return dsAppUser;
        }

        public System.Data.DataTable GetGroupBatchDetails(decimal scrGrpBatchKey)
        {
            WebReference.ServiceWse facade = Velneto.RISr2.Datastore.RISDataStore.getInstance() as WebReference.ServiceWse;
            return facade.getMammoGroupBatchDetails(scrGrpBatchKey);
        }
    }
}
