using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.CompositeUI;
using Qualerex.MassScheduling.Services;
using Velneto.RISr2.r2Common.Utils;

namespace MassScheduling.Example
{
    /// <summary>
    /// The start: does the system shell's part in loading the module, against the stand-ins.
    /// Arguments: the user id and the default modality schedule group key to sign in with.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            UserContext.getInstance().userID = args.Length > 0 ? args[0] : "jdoe";
            UserContext.getInstance().DefaultModalityScheduleGroupKey = args.Length > 1 ? decimal.Parse(args[1]) : 1;

            WorkItem root = new WorkItem();
            foreach (KeyValuePair<Type, object> service in LoadModule(root))
            {
                Console.WriteLine("service {0} registered as {1}", service.Value.GetType().FullName, service.Key.FullName);
            }
            foreach (WorkItem workItem in root.WorkItems)
            {
                Console.WriteLine("work item {0} {1}", workItem.GetType().FullName, workItem.Running ? "running" : "not running");
            }
        }

        /// <summary>
        /// Creates each [Service] class of the module and registers it under the type that its
        /// attribute names, then sets each ModuleInit's [ServiceDependency] work item to the root
        /// and loads it.
        /// </summary>
        public static Dictionary<Type, object> LoadModule(WorkItem root)
        {
            Type[] types = typeof(AdminGroupsService).Assembly.GetTypes();
            Dictionary<Type, object> services = new Dictionary<Type, object>();
            foreach (Type type in types.Where(type => type.IsDefined(typeof(ServiceAttribute))))
            {
                services[type.GetCustomAttribute<ServiceAttribute>().RegisterAs] = Activator.CreateInstance(type);
            }
            foreach (Type type in types.Where(type => typeof(ModuleInit).IsAssignableFrom(type)))
            {
                ModuleInit moduleInit = (ModuleInit)Activator.CreateInstance(type);
                foreach (PropertyInfo property in type.GetProperties().Where(property => property.IsDefined(typeof(ServiceDependencyAttribute))))
                {
                    property.SetValue(moduleInit, root);
                }
                moduleInit.Load();
            }
            return services;
        }
    }
}
