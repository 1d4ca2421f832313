/*
 * Child work item whose run start only defers to the base WorkItem behaviour.
 */
using Microsoft.Practices.CompositeUI;

namespace Qualerex.MassScheduling.Services
{
    class SchedulingServiceWorkItem : WorkItem
    {
        protected override void OnRunStarted()
        {
            base.OnRunStarted();
        }
    }
}
