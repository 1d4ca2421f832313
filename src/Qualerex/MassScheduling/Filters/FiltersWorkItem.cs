using Microsoft.Practices.CompositeUI;
using log4net;

namespace Qualerex.MassScheduling.Filters
{
    /// <summary>
    /// Work item of the filters; its Logger is used by FilterDataService.
    /// </summary>
    public class FiltersWorkItem : WorkItem
    {
        public static readonly ILog Logger = Velneto.RISr2.Lib.LogWriter.LogManager.GetCachedLogger("MassScheduling.Filters");
    }
}
