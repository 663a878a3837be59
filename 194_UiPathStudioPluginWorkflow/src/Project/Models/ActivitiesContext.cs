/*
 * Holds a project's activity-type lookups together with its loaded assemblies, and tracks which
 * assemblies are new since the last update. On the first AddAssemblies call every assembly counts
 * as new. On later calls only those that were not in the previous collection count. Consumers such
 * as the metadata registration service scan NewAssemblies, not Assemblies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using AssemblyInfo = UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IAssemblyInfo;

namespace UiPath.Studio.Plugin.Workflow.Project.Models
{
    public sealed class ActivitiesContext
    {
        public List<Type> BrowsableActivitiesTypes { get; } = new List<Type>();
        public Dictionary<Type, Type> ActivityFactoryTypes { get; } = new Dictionary<Type, Type>();
        public ConcurrentDictionary<Type, IActivityTypeInformation> BrowsableActivitiesTypesInfo { get; } = new ConcurrentDictionary<Type, IActivityTypeInformation>();
        public ConcurrentDictionary<Type, ActivityInformation> BrowsableActivitiesMetadata { get; } = new ConcurrentDictionary<Type, ActivityInformation>();
        public HashSet<Type> BusinesActivities { get; } = new HashSet<Type>();

        public ActivitiesContext()
        {
        }

        public ActivitiesContext(IReadOnlyCollection<AssemblyInfo> assemblies)
        {
            AddAssemblies(assemblies);
        }

        public IReadOnlyCollection<AssemblyInfo> Assemblies { get; private set; }
        public IEnumerable<AssemblyInfo> NewAssemblies { get; private set; }
        /// <summary>
        /// True after the first AddAssemblies call, because both properties then refer to the same
        /// collection, and also before any call, since both are null. False after any later call,
        /// which replaces NewAssemblies with an Except query.
        /// </summary>
        public bool IsNew => ReferenceEquals(NewAssemblies, Assemblies);

        public void AddAssemblies(IReadOnlyCollection<AssemblyInfo> assemblies)
        {
            if (Assemblies is null)
            {
                Assemblies = assemblies;
                NewAssemblies = assemblies;
                return;
            }

            // Except reads the previous collection now but runs lazily, with default equality and
            // distinct results. For example, previous {A, B} and new {B, C} make NewAssemblies
            // yield only C.
            NewAssemblies = assemblies.Except(Assemblies);
            Assemblies = assemblies;
        }
    }
}
