/*
 * Finds registration classes in newly loaded activity assemblies and runs them.
 * SetupActivitiesAsync first swaps in empty bags. It then scans the new assemblies in parallel,
 * creating each concrete exported class that implements IRegisterMetadata,
 * IRegisterWorkflowDesignApi or IRegisterAnalyzerConfiguration and adding it to the matching bag;
 * design-API registrations from IActivitiesMetadataService are appended as well. Registration then
 * runs through the dispatcher service: design APIs and analyzer configurations first, then
 * metadata classes, which get profile details by reflection. Each registration is wrapped, so one
 * failing class is traced and skipped rather than ending the pass.
 */
using System;
using System.Activities.Presentation.Metadata;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Activities.Api.Workflow.Interfaces;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Models;
using UiPath.Project.ProjectData;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal class MetadataApiRegistrationService : IMetadataApiRegistrationService
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IInstanceCreator _activator;
        private readonly IWorkflowDesignApiRegistration _apiRegistrationService;
        private readonly IPerformanceLog _performanceLog;
        private readonly IProfile _profile;
        private readonly IActivitiesMetadataService _activitiesMetadataService;

        /// <summary>
        /// These bags are filled from parallel worker threads in Initialize, so they must be
        /// concurrent collections; ResetCache replaces them instead of clearing them.
        /// </summary>
        private ConcurrentBag<IRegisterMetadata> _metadataList = new();
        private ConcurrentBag<IRegisterWorkflowDesignApi> _apiRegistrations = new();
        private ConcurrentBag<IRegisterAnalyzerConfiguration> _analyzerRegistrations = new();

        public MetadataApiRegistrationService(
            IDispatcherService dispatcherService,
            IInstanceCreator activator,
            IWorkflowDesignApiRegistration apiRegistration,
            IPerformanceLog performanceLog,
            IProfile profile,
            IActivitiesMetadataService activitiesMetadataService)
        {
            _dispatcherService = dispatcherService;
            _activator = activator;
            _apiRegistrationService = apiRegistration;
            _performanceLog = performanceLog;
            _profile = profile;
            _activitiesMetadataService = activitiesMetadataService;
        }

        public async Task SetupActivitiesAsync(ActivitiesContext context, ProjectProfile projectProfile)
        {
            // Starting from empty bags keeps objects found by an earlier setup from being
            // registered a second time.
            ResetCache();
            Initialize(context);
            // RegisterApisAsync returns void, so the whole registration pass happens inside this
            // one dispatched call, after the scan has finished on the calling thread.
            await _dispatcherService.InvokeAsync(() => RegisterApisAsync(projectProfile));
        }

        private void Initialize(ActivitiesContext context)
        {
            var newAssemblies = context.NewAssemblies;

            // With no new assemblies the parallel scan is skipped, but registrations from the
            // metadata service are still added below.
            if (newAssemblies.Length > 0)
            {
                // Ranges hold at most two indices: for 5 assemblies the ranges are [0,2), [2,4)
                // and [4,5), and each range is handled by one worker.
                System.Threading.Tasks.Parallel.ForEach(
                System.Collections.Concurrent.Partitioner.Create(0, newAssemblies.Length, 2),
                range =>
                {
                    for (int i = range.Item1; i < range.Item2; i++)
                    {
                        var assembly = newAssemblies[i];
                        Trace.TraceInformation("Found activities assembly: " + assembly.Assembly.FullName);
                        ProcessAssembly(assembly);
                    }
                });
            }

            // This runs only after the parallel scan, so these registrations end up in the same
            // bag as the ones found in assemblies.
            _activitiesMetadataService.GetApiRegistrationsFromMetadata().ForEach(a => _apiRegistrations.Add(a));
        }

        /// <summary>
        /// Returns null when exportedType does not implement T, when the activator throws (the
        /// message is traced), or when the result is not a T; ProcessAssembly relies on null to try
        /// the next interface.
        /// </summary>
        private T CreateInstance<T>(Type exportedType) where T : class
        {
            if (typeof(T).IsAssignableFrom(exportedType))
            {
                try
                {
                    var instance = _activator.CreateInstance(exportedType) as T;
                    if (instance != null) return instance;
                }
                catch (Exception e)
                {
                    Trace.TraceError($"{nameof(IInstanceCreator)}.{nameof(IInstanceCreator.CreateInstance)}: {e.Message}");
                }
            }
            return null;
        }

        /// <summary>
        /// Any exception from the action is traced with the concrete registry type and swallowed,
        /// so one faulty class does not stop the loops in RegisterApisAsync.
        /// </summary>
        private static void SafeRegister<T>(T registry, Action<T> registerAction) where T : class
        {
            Trace.TraceInformation("Registering contract: " + typeof(T).FullName);
            try
            {
                registerAction(registry);
            }
            catch (Exception e)
            {
                e.Trace($"{nameof(MetadataApiRegistrationService)}.{nameof(SafeRegister)} Error while registering {registry.GetType().FullName}");
            }
        }

        /// <summary>
        /// Design APIs and analyzer configurations are registered before any metadata class runs.
        /// </summary>
        private void RegisterApisAsync(ProjectProfile projectProfile)
        {
            void RegisterApi()
            {
                using (_performanceLog.TrackInterval(null, nameof(RegisterApi), false))
                {
                    foreach (var apiImplementation in _apiRegistrations)
                    {
                        SafeRegister(apiImplementation, api => _apiRegistrationService.Register(api));
                    }

                    foreach (var analyzerRegistration in _analyzerRegistrations)
                    {
                        SafeRegister(analyzerRegistration, api => _apiRegistrationService.Register(api));
                    }
                }
            }

            void RegisterMetadata(ProjectProfile projectProfile)
            {
                using (_performanceLog.TrackInterval(null, nameof(RegisterMetadata), false))
                {
                    foreach (var registerMetadata in _metadataList)
                    {
                        SafeRegister(registerMetadata, m =>
                        {
                            // Each metadata class gets its own timed interval, named after the
                            // class's namespace.
                            using (_performanceLog.TrackInterval(null, $"{nameof(RegisterMetadata)}_" + m.GetType().Namespace, false))
                            {
                                // Profile details are set before both Register calls, so they are
                                // already in place when the registrar and the class's own Register
                                // run.
                                TrySetProfileInformation(m, projectProfile);
                                _apiRegistrationService.Register(m);
                                m.Register();
                            }
                        });
                    }
                }
            }

            RegisterApi();
            RegisterMetadata(projectProfile);
        }

        /// <summary>
        /// Properties named Profile and ProjectType are looked up whether public or not, instance
        /// or static, and both are written only when both exist and are writable; otherwise the
        /// object is left as is. If a property's type does not accept the value, SetValue throws
        /// and SafeRegister skips that class.
        /// </summary>
        private void TrySetProfileInformation(IRegisterMetadata metadata, ProjectProfile projectProfile)
        {
            var bindingFlags = BindingFlags.Instance
                               | BindingFlags.Static
                               | BindingFlags.Public
                               | BindingFlags.NonPublic;

            var type = metadata.GetType();
            var profileProp = type.GetProperty("Profile", bindingFlags);
            var projectTypeProp = type.GetProperty("ProjectType", bindingFlags);

            if (profileProp is not null && profileProp.CanWrite && projectTypeProp is not null && projectTypeProp.CanWrite)
            {
                profileProp.SetValue(metadata, _profile.ProfileKey);
                projectTypeProp.SetValue(metadata, projectProfile.ToString());
            }
        }

        private void ProcessAssembly(IAssemblyInfo assemblyInfo)
        {
            // Only concrete classes can be created, so interfaces, abstract types and structs are
            // filtered out before any instantiation.
            var metadata = assemblyInfo.ExportedTypes
                .Where(t => !t.IsAbstract && t.IsClass);

            foreach (var exportedType in metadata)
            {
                // IRegisterMetadata is checked first: a class that implements several of these
                // interfaces goes only into the first matching bag, and a failed creation falls
                // through to the next interface.
                var instance = CreateInstance<IRegisterMetadata>(exportedType);
                if (instance is not null)
                {
                    _metadataList.Add(instance);
                    continue;
                }

                var instanceApi = CreateInstance<IRegisterWorkflowDesignApi>(exportedType);
                if (instanceApi is not null)
                {
                    _apiRegistrations.Add(instanceApi);
                    continue;
                }

                var analyzerRegistration = CreateInstance<IRegisterAnalyzerConfiguration>(exportedType);
                if (analyzerRegistration is not null)
                {
                    _analyzerRegistrations.Add(analyzerRegistration);
                }
            }
        }

        /// <summary>
        /// Replacing the references, rather than clearing the bags, gives each setup a fresh set of
        /// bags.
        /// </summary>
        private void ResetCache()
        {
            _metadataList = new ConcurrentBag<IRegisterMetadata>();
            _apiRegistrations = new ConcurrentBag<IRegisterWorkflowDesignApi>();
            _analyzerRegistrations = new ConcurrentBag<IRegisterAnalyzerConfiguration>();
        }
    }
}
