/*
 * Builds in-memory lookups from newly loaded activity assemblies so callers can query metadata by
 * activity type name or assembly name, and get bindings, factory types and API registrations,
 * without rescanning types. Initialize parses each new assembly in parallel and fills the
 * activity-name map, bindings, registrations and factory types. Only after that parallel pass
 * returns does it resolve per-assembly metadata and translation resources, because that second
 * pass reads the activity-name map. Dictionary entries are added with TryAdd, so a repeated
 * Initialize keeps the first value for any name already present, while API registrations are reset
 * on every call.
 */
using System;
using System.Linq;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Service.Interfaces.Studio;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Constants;
using UiPath.Studio.IndexedDB.Helpers.Bindings;
using UiPath.Studio.IndexedDB.Helpers.PackageMetadata;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Models;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Services;
using UiPath.StudioWeb.StudioCommon.Bindings;
using Bindings = UiPath.StudioWeb.StudioCommon.Bindings;

namespace UiPath.Studio.Plugin.Workflow.Project.Services;

/// <summary>
/// Metadata topic data structure to hold metadata and origin assembly.
/// </summary>
/// <details>
/// OriginAssembly can be a reference of an activities assembly for which the current metadata were generated.
/// </details>
internal struct ActivityMetadataInfo
{
    /// <summary>
    /// One entry per pair of activity type and origin assembly, so several entries can share one
    /// activity full name.
    /// </summary>
    public ActivityInformation ActivityMetadata { get; set; }
    public ActivitiesAssemblyInformation AssemblyMetadata { get; set; }
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "ReSharper",
        "UnusedAutoPropertyAccessor.Local",
        Justification = "Used to track the assembly based on which the metadata were created for")]
    public IAssemblyInfo OriginAssembly { get; set; }
}

/// <summary>
/// An activity metadata cache service that allows accessing the activity metadata independently without iterating
/// through every type from the packages when needed.
/// </summary>
public class ActivitiesMetadataService : IActivitiesMetadataService
{
    private readonly Studio.Workflow.Shared.ActivitiesMetadata.IActivitiesMetadataReader _metadataReader;
    private readonly IPerformanceLog _performanceLog;

    /// <summary>
    /// Each list is mutated through Add from parallel workers after GetOrAdd, under a lock on the
    /// list, because the dictionary itself is only thread-safe for its own operations.
    /// </summary>
    private readonly ConcurrentDictionary<string, List<ActivityMetadataInfo>> _activityNameToMetadata = new();

    /// <summary>
    /// A helper cache to reduce the number of iterations over assemblies when translations are needed.
    /// </summary>
    private readonly ConcurrentDictionary<IAssemblyInfo, ActivitiesResources> _activitiesAssemblyToResourceAssembly = new();

    /// <summary>
    /// Keyed by assembly name and filled only by InitializeAssemblyNameToMetadata, where the first
    /// value stored for a name is kept.
    /// </summary>
    private readonly ConcurrentDictionary<string, ActivitiesAssemblyInformation> _assemblyNameToMetadata = new();
    private readonly ConcurrentDictionary<string, UiPath.StudioWeb.StudioCommon.Bindings.ActivityPackageBindings>
        _assemblyNameToBindings = new();
    /// <summary>
    /// Keyed by the factory type's full name, and the first type stored under a name is kept.
    /// </summary>
    private readonly ConcurrentDictionary<string, Type> _activityFactories = new();
    /// <summary>
    /// Not readonly because Initialize swaps in an empty bag; a ConcurrentBag because parallel
    /// workers add to it.
    /// </summary>
    private ConcurrentBag<IRegisterWorkflowDesignApi> _apiRegistrations = new();

    public ActivitiesMetadataService(Studio.Workflow.Shared.ActivitiesMetadata.IActivitiesMetadataReader metadataReader, IPerformanceLog performanceLog)
    {
        _metadataReader = metadataReader;
        _performanceLog = performanceLog;
    }

    public void Initialize(ActivitiesContext context)
    {
        using var track = _performanceLog.TrackInterval(null, nameof(Initialize), false);
        // The reset happens before the empty check, so a call with no new assemblies leaves no
        // registrations even though the other caches keep their earlier entries.
        _apiRegistrations = [];
        var newAssemblies = context.NewAssemblies;
        if (newAssemblies.Length == 0)
        {
            return;
        }

        // Index ranges hold at most two items each: for example, 5 assemblies give [0,2), [2,4)
        // and [4,5), and each range is handled by one worker.
        Parallel.ForEach(Partitioner.Create(0, newAssemblies.Length, 2), range =>
        {
            for (var i = range.Item1; i < range.Item2; i++)
            {
                var newAssembly = newAssemblies[i];
                var metadata = _metadataReader.ParseActivityMetadata(newAssembly.Assembly);
                // An assembly without parseable metadata is skipped entirely, so its factory types
                // are not collected either.
                if (metadata == null)
                {
                    continue;
                }

                if (metadata.BindingDefinition != null)
                {
                    // When two assemblies share a name, the worker that adds first wins, and that
                    // order between workers is not fixed.
                    _assemblyNameToBindings.TryAdd(newAssembly.Name, metadata.BindingDefinition);
                }

                AddToApiRegistrations(newAssembly, metadata, context);

                foreach (var activity in metadata.Activities)
                {
                    var key = activity.FullName;

                    // we need this data structure, because we can have multiple versions of assemblies
                    // with the same activities -- we might get the same activity type, but from different assemblies
                    var metadataInfoList = _activityNameToMetadata.GetOrAdd(key, _ => []);
                    lock (metadataInfoList)
                    {
                        metadataInfoList.Add(new ActivityMetadataInfo
                        {
                            ActivityMetadata = activity,
                            AssemblyMetadata = metadata,
                            OriginAssembly = newAssembly
                        });
                    }
                }
                InitializeActivitiesFactories(newAssembly);
            }
        });
        // Runs only after every worker has finished, so the activity-name map it reads is
        // complete.
        InitializeAssemblyNameToMetadata(newAssemblies, context.NewAssembliesUnfiltered);
    }

    public bool TryGetMetadataForAssembly(string assemblyInfoName,
        out ActivitiesAssemblyInformation activitiesAssemblyInformation)
        => _assemblyNameToMetadata.TryGetValue(assemblyInfoName, out activitiesAssemblyInformation);

    public IEnumerable<Bindings.ActivityPackageBindings> GetBindingsMetadata() => _assemblyNameToBindings.Values;

    public ConcurrentDictionary<string, Type> GetActivitiesFactoriesFromMetadata() => _activityFactories;
    
    /// <summary>
    /// Returns a copy, so later additions or a reset by the next Initialize do not change what a
    /// caller already holds.
    /// </summary>
    public IReadOnlyCollection<IRegisterWorkflowDesignApi> GetApiRegistrationsFromMetadata() => _apiRegistrations.ToList();

    public bool TryGetResources(IAssemblyInfo activitiesAssembly, out ActivitiesResources? resources)
        => _activitiesAssemblyToResourceAssembly.TryGetValue(activitiesAssembly, out resources);

    private void InitializeActivitiesFactories(IAssemblyInfo assemblyInfo)
    {
        var types = assemblyInfo.ExportedTypes;
        foreach (var type in types.Where(t => !t.IsAbstract && t.IsClass))
        {
            // A type without a full name cannot be used as a key, so it is skipped along with
            // non-factory classes.
            if (!typeof(Designer.BackEnd.IActivityFactory).IsAssignableFrom(type)
                || type.FullName == null)
            {
                continue;
            }
            _activityFactories.TryAdd(type.FullName, type);
        }
    }

    private void AddToApiRegistrations(IAssemblyInfo assemblyInfo, ActivitiesAssemblyInformation info, ActivitiesContext context)
    {
        // The registration is resolved against every assembly in the context, not only the new
        // ones.
        var registration = ActivitiesMetadataApiRegistrationService.GetApiRegistrationIfAvailable(assemblyInfo.Assembly, info, context.Assemblies.Select(s => s.Assembly));
        if (registration is null)
        {
            return;
        }

        _apiRegistrations.Add(registration);
    }

    /// <summary>
    /// Finds the metadata that belongs to the current assembly, either directly
    /// or through the single assembly that references it.
    /// </summary>
    private static ActivityMetadataInfo? GetMetadataForCurrentAssembly(
        IAssemblyInfo currentAssembly, List<ActivityMetadataInfo> metadataInfoList)
    {
        // If the assembly has specified metadata, we return it
        foreach (var metadataInfo in metadataInfoList)
        {
            // The first pass looks for an entry whose origin is this very IAssemblyInfo instance,
            // compared with ==.
            if (metadataInfo.OriginAssembly == currentAssembly)
            {
                return metadataInfo;
            }
        }

        // Otherwise, we return metadata for assemblies that reference it
        foreach (var metadataInfo in metadataInfoList)
        {
            // The second pass returns the first entry whose origin assembly references the current
            // one by full name, so the list order, which comes from the parallel adds, decides
            // between several matches.
            var isReference = metadataInfo.OriginAssembly.Assembly.GetReferencedAssemblies()
                .FirstOrDefault(p => p.FullName == currentAssembly.FullName);

            if (isReference != null)
            {
                return metadataInfo;
            }
        }
        // Null means no entry could be tied to this assembly, and the caller then skips it.
        return null;
    }

    private void InitializeAssemblyNameToMetadata(
        IAssemblyInfo[] newActivityAssemblies, IReadOnlyCollection<IAssemblyInfo> allNewAssemblies)
    {
        if (newActivityAssemblies.Length == 0)
        {
            return;
        }

        var activitiesResourcesFactorySession = ActivitiesResourcesFactory.CreateSession(allNewAssemblies);
        Parallel.ForEach(Partitioner.Create(0, newActivityAssemblies.Length, 2), range =>
        {
            for (var i = range.Item1; i < range.Item2; i++)
            {
                var activityAssembly = newActivityAssemblies[i];
                // The first concrete exported class that has metadata decides which metadata list
                // applies to the whole assembly.
                var activityClass = activityAssembly
                    .ExportedTypes
                    .FirstOrDefault(t => !t.IsAbstract && t.IsClass
                                                       && t.FullName != null
                                                       && _activityNameToMetadata.ContainsKey(t.FullName));
                if (activityClass is null
                    || !_activityNameToMetadata.TryGetValue(activityClass.FullName!, out var metadataInfoList))
                {
                    continue;
                }

                IAssemblyInfo originAssemblyInfo;

                // With a single entry, it is used even if its origin differs from this assembly,
                // as long as the origin is the only version loaded.
                if (metadataInfoList.Count == 1)
                {
                    _assemblyNameToMetadata.TryAdd(
                        activityAssembly.Name, metadataInfoList.First().AssemblyMetadata);

                    originAssemblyInfo = metadataInfoList.First().OriginAssembly;
                }
                else
                {
                    // With several versions of the same activity, the entry is chosen by origin
                    // identity first and by reference second.
                    var metadata = GetMetadataForCurrentAssembly(activityAssembly, metadataInfoList);
                    if (metadata == null)
                    {
                        continue;
                    }

                    originAssemblyInfo = metadata.Value.OriginAssembly;

                    _assemblyNameToMetadata.TryAdd(activityAssembly.Name, metadata.Value.AssemblyMetadata);
                }
                
                ActivitiesResources? resources = null;
                if (originAssemblyInfo is not null)
                {
                    // Resources are built from the whole metadata list, not only the chosen entry,
                    // so resource names and directories from every version are searched.
                    resources = activitiesResourcesFactorySession.Create(activityAssembly, originAssemblyInfo, metadataInfoList);
                    _activitiesAssemblyToResourceAssembly.TryAdd(
                        activityAssembly, resources);
                }
            }
        });
    }
}
