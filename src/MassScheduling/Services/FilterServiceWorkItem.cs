/*
 * Work item with no behaviour of its own; running it only performs the base start-up.
 */
using Microsoft.Practices.CompositeUI;

namespace MassScheduling.Services
{
    class FilterServiceWorkItem : WorkItem
    {
        protected override void OnRunStarted()
        {
            base.OnRunStarted();
        }
    }
}
