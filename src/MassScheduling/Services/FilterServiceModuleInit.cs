/*
 * Module initializer that, when the composite UI module loads, creates a FilterServiceWorkItem
 * under the injected parent work item and runs it.
 */
using Microsoft.Practices.CompositeUI;
using MassScheduling.Services.Interface;

namespace MassScheduling.Services
{
    class FilterServiceModuleInit : ModuleInit
    {
        private WorkItem parentWorkItem;

        /// <summary>
        /// Set by dependency injection before Load runs; Load needs it to reach the parent's
        /// WorkItems collection.
        /// </summary>
        [ServiceDependency]
        public WorkItem ParentWorkItem
        {
            set { parentWorkItem = value; }
        }

        public override void Load()
        {
            base.Load();

            FilterServiceWorkItem filterServiceWorkItem;
            filterServiceWorkItem = parentWorkItem.WorkItems.AddNew<FilterServiceWorkItem>();
            filterServiceWorkItem.Run();
        }
    }
}
