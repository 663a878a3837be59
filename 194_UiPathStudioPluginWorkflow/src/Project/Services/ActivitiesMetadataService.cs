/*
 * Builds lookup tables of activity metadata from newly loaded activity assemblies and answers
 * queries from them. Initialize walks each new assembly. It parses metadata through the injected
 * reader, keeps any API registration, files every activity under its full name with the metadata
 * and origin assembly it came from, and collects concrete exported classes that implement the
 * designer activity factory interface. A second pass over the same assemblies then chooses one
 * metadata entry per assembly name and records each assembly's origin assembly. The getters only
 * read these tables, so they reflect whatever Initialize has filled.
 */
using System.Collections.Concurrent;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Project.Services;

public class ActivitiesMetadataService : IActivitiesMetadataService
{
    /// <summary>
    /// One entry per activity full name, holding a record for every assembly that declared it,
    /// since different versions of a package can ship the same activity.
    /// </summary>
    private readonly ConcurrentDictionary<string, List<ActivityMetadataInfo>> _activityNameToMetadata = new();
    /// <summary>
    /// Maps an assembly to the origin assembly whose parsed metadata was chosen for it; this can be
    /// the assembly itself or one that references it.
    /// </summary>
    private readonly ConcurrentDictionary<IAssemblyInfo, IAssemblyInfo> _activitiesAssemblyToResourceAssembly = new();
    private readonly ConcurrentDictionary<string, ActivitiesAssemblyInformation> _assemblyNameToMetadata = new();
    private readonly ConcurrentDictionary<string, Type> _activityFactories = new();
    private readonly List<IRegisterWorkflowDesignApi> _apiRegistrations = new();
    private readonly IActivitiesMetadataReader _metadataReader;

    public ActivitiesMetadataService(IActivitiesMetadataReader metadataReader)
    {
        _metadataReader = metadataReader;
    }

    public void Initialize(ActivitiesContext context, CancellationToken token)
    {
        // Only the registration list is reset per call; the dictionaries keep earlier entries, and
        // their TryAdd calls keep the first value stored for a key.
        _apiRegistrations.Clear();
        foreach (var activitiesAssembly in context.NewAssemblies)
        {
            token.ThrowIfCancellationRequested();
            // A null result means the assembly yields no activity metadata, so it adds no
            // registrations, activity records or factories.
            var activitiesAssemblyInformation = _metadataReader.ParseActivityMetadata(activitiesAssembly.Assembly);
            if (activitiesAssemblyInformation is null)
                continue;

            AddToApiRegistrations(activitiesAssembly, activitiesAssemblyInformation, context);

            foreach (var activityInformation in activitiesAssemblyInformation.Activities)
            {
                var activityFullName = activityInformation.FullName;

                // If two versions of a package both contain activity A.B, the list for A.B ends up
                // with two records, one per origin assembly.
                var currentMetadataInfo = _activityNameToMetadata.GetOrAdd(activityFullName, _ => new List<ActivityMetadataInfo>());

                currentMetadataInfo.Add(new ActivityMetadataInfo
                {
                    ActivityMetadata = activityInformation,
                    AssemblyMetadata = activitiesAssemblyInformation,
                    OriginAssembly = activitiesAssembly,
                });
            }

            InitializeActivitiesFactories(activitiesAssembly, token);
        }

        // Runs after the loop so every activity name from all new assemblies is known before
        // assemblies are matched to metadata.
        InitializeAssemblyNameToMetadata(context, token);
    }

    public bool TryGetMetadataForAssembly(string assemblyInfoName, out ActivitiesAssemblyInformation activitiesAssemblyInformation)
    {
        return _assemblyNameToMetadata.TryGetValue(assemblyInfoName, out activitiesAssemblyInformation);
    }

    public IEnumerable<ActivitiesAssemblyInformation> GetAllMetadata()
    {
        return _assemblyNameToMetadata.Values;
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy.
    /// </summary>
    public ConcurrentDictionary<string, Type> GetActivitiesFactoriesFromMetadata()
    {
        return _activityFactories;
    }

    public IReadOnlyCollection<IRegisterWorkflowDesignApi> GetApiRegistrationsFromMetadata()
    {
        // A read-only view over the list that the next Initialize call clears and refills.
        return _apiRegistrations.AsReadOnly();
    }

    public bool TryGetResourceAssembly(IAssemblyInfo activitiesAssembly, out IAssemblyInfo resourceAssembly)
    {
        return _activitiesAssemblyToResourceAssembly.TryGetValue(activitiesAssembly, out resourceAssembly);
    }

    private void InitializeActivitiesFactories(IAssemblyInfo assemblyInfo, CancellationToken token)
    {
        var activityFactoryTypes = assemblyInfo.ExportedTypes
            .Where(t => t is { IsAbstract: false, IsClass: true });

        foreach (var type in activityFactoryTypes)
        {
            token.ThrowIfCancellationRequested();

            if (typeof(Designer.BackEnd.IActivityFactory).IsAssignableFrom(type))
            {
                if (type.FullName != null)
                {
                    // The first type seen for a full name wins; later types with the same name are
                    // ignored.
                    _activityFactories.TryAdd(type.FullName, type);
                }
            }
        }
    }

    private void AddToApiRegistrations(IAssemblyInfo assemblyInfo, ActivitiesAssemblyInformation info, ActivitiesContext context)
    {
        // Receives every assembly in the context, not only the new ones.
        var api = ActivitiesMetadataApiRegistrationService.GetApiRegistrationIfAvailable(assemblyInfo.Assembly, info, context.Assemblies.Select(s => s.Assembly));
        if (api is null)
            return;

        _apiRegistrations.Add(api);
    }

    /// <summary>
    /// Matching has two stages. First it looks for a record whose origin is exactly this assembly.
    /// Failing that, it takes the first record whose origin assembly references an assembly with
    /// the same full name, which includes the version. It returns null if neither matches.
    /// </summary>
    private static ActivityMetadataInfo? GetMetadataForCurrentAssembly(IAssemblyInfo currentAssembly, List<ActivityMetadataInfo> metadataInfoList)
    {
        foreach (var metadataInfo in metadataInfoList)
        {
            if (metadataInfo.OriginAssembly == currentAssembly)
            {
                return metadataInfo;
            }
        }

        foreach (var metadataInfo in metadataInfoList)
        {
            var matchedReferencedAssemblyName = metadataInfo.OriginAssembly.Assembly.GetReferencedAssemblies().FirstOrDefault(p => p.FullName == currentAssembly.FullName);
            if (matchedReferencedAssemblyName is not null)
            {
                return metadataInfo;
            }
        }
        return null;
    }

    private void InitializeAssemblyNameToMetadata(ActivitiesContext context, CancellationToken token)
    {
        // Workflow files only reference the activity type full name and assembly - not the assembly version etc.
        // The project dependency graph can have multiple assemblies with the same name and different versions, each containing the same activity
        // Therefore, need to select the right one.
        foreach (var currentAssembly in context.NewAssemblies)
        {
            token.ThrowIfCancellationRequested();

            // The first concrete exported class whose full name has metadata stands in for the
            // whole assembly.
            var activityFullNameInAssembly = currentAssembly.ExportedTypes.FirstOrDefault(t =>
                t is { IsAbstract: false, IsClass: true } && t.FullName != null && _activityNameToMetadata.ContainsKey(t.FullName));

            if (activityFullNameInAssembly is not null && _activityNameToMetadata.TryGetValue(activityFullNameInAssembly.FullName!, out var metadataInfoList))
            {
                IAssemblyInfo originAssembly;
                // With a single candidate, its metadata is taken without any version check.
                if (metadataInfoList.Count == 1)
                {
                    _assemblyNameToMetadata.TryAdd(currentAssembly.Name, metadataInfoList.First().AssemblyMetadata);
                    originAssembly = metadataInfoList.First().OriginAssembly;
                }
                else
                {
                    var matchedMetadataInfo = GetMetadataForCurrentAssembly(currentAssembly, metadataInfoList);
                    if (matchedMetadataInfo is null)
                    {
                        // When several candidates exist and none matches, the assembly gets no
                        // name or resource mapping.
                        continue;
                    }

                    originAssembly = matchedMetadataInfo.Value.OriginAssembly;
                    _assemblyNameToMetadata.TryAdd(currentAssembly.Name, matchedMetadataInfo.Value.AssemblyMetadata);
                }

                _activitiesAssemblyToResourceAssembly.TryAdd(currentAssembly, originAssembly);
            }
        }
    }

}
