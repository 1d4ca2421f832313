/*
 * Module entry point. Once CompositeUI injects the parent work item, Load adds a
 * SchedulingServiceWorkItem under it and runs it.
 */
using Microsoft.Practices.CompositeUI;
using Qualerex.MassScheduling.Services;
using Qualerex.MassScheduling.Services.Interface;

namespace Qualerex.MassScheduling.Services
{
    class SchedulingServiceModuleInit : ModuleInit
    {
        /// <summary>
        /// Set through injection of ParentWorkItem, and Load depends on it being set first.
        /// </summary>
        private WorkItem parentWorkItem;

        [ServiceDependency]
        public WorkItem ParentWorkItem
        {
            set
            {
                parentWorkItem = value;
            }
        }

        public override void Load()
        {
            base.Load();
            
            // AddNew creates the child work item and attaches it to the parent's WorkItems
            // collection before Run is called.
            SchedulingServiceWorkItem schedulingServiceWorkItem = parentWorkItem.WorkItems.AddNew<SchedulingServiceWorkItem>();
            schedulingServiceWorkItem.Run();
	    }
    }
}
