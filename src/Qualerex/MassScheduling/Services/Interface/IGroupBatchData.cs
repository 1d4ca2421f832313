/*
 * Declares the reads for a screening group's batches: the batch set, the application-user lookup
 * and the detail rows of one batch.
 */
using System.Data;
using Velneto.RISr2.Datastore.WebReference;

namespace Qualerex.MassScheduling.Services.Interface
{
    public interface IGroupBatchData
    {
        /// <summary>
        /// The returned MammoGroupBatch holds one table, MM_SCREEN_GRP_BATCH.
        /// </summary>
        MammoGroupBatch GetMammoGroupBatchData(decimal screeningGroupService);
        ApplicationUser GetAppUserLookup();
        DataTable GetGroupBatchDetails(decimal scrGrpBatchKey);
    }
}
