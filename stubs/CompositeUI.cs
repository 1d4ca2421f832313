// Stand-in for the Composite UI Application Block that the system's shell hosts the module in:
// only the work items, the module entry point and the attributes that the module uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.CompositeUI
{
    public class WorkItem
    {
        public WorkItem()
        {
            WorkItems = new WorkItemCollection(this);
        }

        public WorkItem Parent { get; internal set; }

        public WorkItemCollection WorkItems { get; private set; }

        public bool Running { get; private set; }

        public void Run()
        {
            Running = true;
            OnRunStarted();
        }

        protected virtual void OnRunStarted()
        {
        }
    }

    /// <summary>
    /// The child work items of a work item, in the order they were added.
    /// </summary>
    public class WorkItemCollection : IEnumerable<WorkItem>
    {
        private readonly WorkItem owner;
        private readonly List<WorkItem> items = new List<WorkItem>();

        internal WorkItemCollection(WorkItem owner)
        {
            this.owner = owner;
        }

        public T AddNew<T>() where T : WorkItem, new()
        {
            T item = new T();
            item.Parent = owner;
            items.Add(item);
            return item;
        }

        public IEnumerator<WorkItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class ModuleInit
    {
        public virtual void Load()
        {
        }
    }

    /// <summary>
    /// Marks a class that the shell creates and registers as a service under RegisterAs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public ServiceAttribute(Type registerAs)
        {
            RegisterAs = registerAs;
        }

        public Type RegisterAs { get; private set; }
    }

    /// <summary>
    /// Marks a property that the shell sets before the module is loaded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ServiceDependencyAttribute : Attribute
    {
    }
}
