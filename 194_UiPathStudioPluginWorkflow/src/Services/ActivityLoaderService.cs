/*
 * Builds and keeps toolbox ActivityModel objects for the activity types in an ActivitiesContext
 * obtained from the registration service, and answers lookups of activity types by name, by
 * assembly-qualified name and through activity template factories. LoadActivitiesAsync must run
 * before most lookups: it fetches the context, adds models only for types not yet known, posts
 * ActivitiesChanged on the dispatcher, hands new assemblies to the syntax service without waiting
 * for it, and rebuilds the XAML schema context. GetActivityTypeInformation and GetActivityMetadata
 * return null before a load, while name lookups, SearchForActivityModel's factory step and
 * GetXamlType read the context or schema context directly. Package lookups are cached per assembly
 * location, and supported data ids accumulate across loads. A static helper tags System.Activities
 * types that lack ActivityInfoAttribute with the system category color.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Activities.Presentation;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xaml;
using System.Xaml.Schema;
using Humanizer;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.DataBaseServer.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Activities;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Project;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Shared.Threading;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Shared.Activities;
using UiPath.Studio.Project.Contracts;
using UiPath.Studio.Workflow.Shared;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

using UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal static class ActivityLoaderServiceBusinessUtils
    {
        /// <summary>
        /// One shared attribute instance carrying the system category color, attached to every
        /// System.Activities type that needs it.
        /// </summary>
        static readonly ActivityInfoAttribute[] s_commonActivityInfoAttribute = new[]
        {
            new ActivityInfoAttribute { Color = BusinessToolboxControlViewModel.SystemCategoryColorCode },
        };

        public static void EnsureActivityInfo(this Type activityType)
        {
            // The attribute is matched by full name, so an existing ActivityInfoAttribute is
            // respected without comparing to one specific Type object.
            if (activityType.TryGetAttributeByFullName("UiPath.Shared.Activities.ActivityInfoAttribute") != null)
            {
                return;
            }

            // Only System.Activities namespaces get the common color; other types without the
            // attribute are left unchanged.
            if (activityType.Namespace.StartsWith("System.Activities"))
            {
                TypeDescriptor.AddAttributes(activityType, s_commonActivityInfoAttribute);
            }
        }
    }

    internal sealed class ActivityLoaderService : IActivityLoaderService
    {
        /// <summary>
        /// Replaced on each call to SetContextAsync; stays null until the first load.
        /// </summary>
        private ActivitiesContext _context;
        private XamlSchemaContext _xamlSchemaContext;
        private readonly IActivitiesRegistrationService _activitiesRegistrationService;
        private readonly IActivityMetadataInformationService _activityMetadataInformationService;
        private readonly IActivitiesByDataIdProvider _activitiesByDataIdProvider;
        private readonly IActivityIconFinder _activityIconFinder;
        private readonly IActivitySynonymLoader _activitySynonymLoader;
        private readonly ISyntaxService _syntaxService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IProjectWrapper _projectProxy;
        private readonly IPerformanceLog _performanceLog;
        private readonly IAssemblyContainer _assemblyContainer;
        private readonly IProfile _profile;
        private readonly IPackageHelperService _packageHelperService;
        /// <summary>
        /// Filled by ProcessNewActivities; a type already present keeps the model created for it
        /// first.
        /// </summary>
        private readonly Dictionary<Type, ActivityModel> _activitiesDictionary = new Dictionary<Type, ActivityModel>();
        /// <summary>
        /// Concurrent cache from assembly location to package; a null package result is stored too,
        /// so it is not looked up again.
        /// </summary>
        private readonly ConcurrentDictionary<string, ProjectPackage> _packageCache = new ConcurrentDictionary<string, ProjectPackage>();
        /// <summary>
        /// Union of the data ids of every activity model created so far, read by
        /// HasCompatibleActivities.
        /// </summary>
        private readonly HashSet<string> _supportedActivitiesDataIds = new HashSet<string>();
        public ActivityLoaderService(IActivitiesRegistrationService activitiesRegistrationService,
            IActivityMetadataInformationService activityMetadataInformationService,
            IActivitiesByDataIdProvider activitiesByDataIdProvider,
            IActivityIconFinder activityIconFinder,
            IActivitySynonymLoader activitySynonymLoader,
            ISyntaxService syntaxService,
            IDispatcherService dispatcherService,
            IProjectWrapper projectProxy,
            IPerformanceLog performanceLog,
            IAssemblyContainer assemblyContainer,
            IProfile profile, 
            IPackageHelperService packageHelperService)
        {
            _activitiesRegistrationService = activitiesRegistrationService;
            _activityMetadataInformationService = activityMetadataInformationService;
            _activitiesByDataIdProvider = activitiesByDataIdProvider;
            _activityIconFinder = activityIconFinder;
            _activitySynonymLoader = activitySynonymLoader;
            _syntaxService = syntaxService;
            _dispatcherService = dispatcherService;
            _projectProxy = projectProxy;
            _performanceLog = performanceLog;
            _assemblyContainer = assemblyContainer;
            _profile = profile;
            _packageHelperService = packageHelperService;
        }

        public IReadOnlyCollection<ActivityModel> GetActivities()
        {
            // Returns a copy, so callers can enumerate it while later loads add entries.
            return _activitiesDictionary.Values.ToList();
        }

        /// <summary>
        /// Recovers the type of an activity knowing its name. Expected string arguments:
        ///
        /// * an activity with 'Activity' appended at the end of its type's name
        ///
        /// * an activity with 'Activity' and 'WithResult' appended at the end of its type's name
        ///
        /// * a generic activity with its name followed by type arguments 'S' and 'TResult' separated
        /// by '_'
        /// </summary>
        /// <param name="activityTypeName">
        /// The name of the activity type to find
        /// </param>
        /// <returns>
        /// The corresponding type (or null if it cannot be found)
        /// </returns>
        public Type GetActivityType(string activityTypeName)
        {
            // First compares the stripped class name against browsable type names, with and
            // without WithBodyFactory/WithDescription and generic arguments removed; if nothing
            // matches, it looks for a factory whose generic target's name equals the
            // namespace-stripped input.
            var strippedActivityType = activityTypeName.StripGenericArguments();
            var genericClassName = strippedActivityType.StripNamespace();
            var type = _context.BrowsableActivitiesTypes.FirstOrDefault(
                o =>
                    o.Name.StripWithBodyFactoryAndWithDescription() == genericClassName ||
                    o.Name.StripGenericArguments() == genericClassName
            );
            if (type == null)
            {
                var className = activityTypeName.StripNamespace();

                type = _context.BrowsableActivitiesTypes.FirstOrDefault(o => IsActivityFactoryFor(o, className));
            }

            return type;
        }

        public Type GetActivityTypeFromAssemblyQualifiedName(string activityAssemblyQualifiedName)
        {
            if (string.IsNullOrEmpty(activityAssemblyQualifiedName))
            {
                return null;
            }

            // Requires an exact assembly-qualified match, so a name that differs in version or
            // public key token gives null.
            return _context.BrowsableActivitiesTypes.FirstOrDefault(t => t.AssemblyQualifiedName == activityAssemblyQualifiedName);
        }

        private bool IsActivityFactoryFor(Type t, string activityTypeName)
        {
            var factoryInterface = t.GetInterfaces().FirstOrDefault(i =>
                i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IActivityTemplateFactory<>));

            // Only the generic IActivityTemplateFactory<T> is considered here; the non-generic
            // interface handled by IsActivityFactory never matches.
            return factoryInterface != null && factoryInterface.GetGenericArguments()[0].FullName.StripNamespace() == activityTypeName;
        }

        public IActivityTypeInformation GetActivityTypeInformation(Type workflowType)
        {
            if (_context == null)
            {
                return null;
            }

            // Keyed by Type, so a type not in the current context yields null rather than an
            // exception.
            return _context.BrowsableActivitiesTypesInfo.TryGetValue(workflowType, out var taskInfo) ?
                taskInfo :
                null;
        }

        public ActivityInformation GetActivityMetadata(Type type)
        {
            if (_context == null)
            {
                return null;
            }

            return _context.BrowsableActivitiesMetadata.TryGetValue(type, out var taskMetadata) ?
                taskMetadata :
                null;
        }

        public XamlType GetXamlType(string namespaceName, string localName, IEnumerable<XamlTypeName> typeArguments)
        {
            var xamlTypeName = new XamlTypeName(namespaceName, localName, typeArguments);
            // Relies on _xamlSchemaContext created by InitializeXamlSchemaContext at the end of
            // LoadActivitiesAsync.
            return _xamlSchemaContext.GetXamlType(xamlTypeName);
        }

        public async Task LoadActivitiesAsync()
        {
            using (_performanceLog.GetLog(PerformanceLogConstants.Open).TrackInterval(null, nameof(LoadActivitiesAsync)))
            {
                // The context must be set first, since ProcessNewActivities and the assembly list
                // below both read it.
                await SetContextAsync();

                ProcessNewActivities();

                // Not awaited, so loading finishes without waiting for the syntax service to take
                // in the new assemblies.
                _syntaxService.AddAssemblyReferences(_context.NewAssemblies.Select(a => a.Assembly).ToList()).DoNotAwait();

                // Built last from the assembly container's activity assemblies, so XAML lookups
                // see the assemblies of this load.
                InitializeXamlSchemaContext();
            }
        }

        internal async Task SetContextAsync()
        {
            _context = await _activitiesRegistrationService.GetContextAsync();
        }

        public Task WaitRegistrationAsync()
        {
            return _activitiesRegistrationService.WaitRegistrationAsync();
        }

        public event System.EventHandler<IReadOnlyCollection<ActivityModel>> ActivitiesChanged;

        private void ProcessNewActivities()
        {
            // ContainsKey is checked per element while iterating, so a type listed twice in the
            // context gets only one model.
            var newActivities = _context.BrowsableActivitiesTypes.Where(t => !_activitiesDictionary.ContainsKey(t));
            foreach (var newActivity in newActivities)
            {
                // When no factory is registered, factoryType stays null and the model's
                // FactoryClassName falls back to the activity's own name.
                _context.ActivityFactoryTypes.TryGetValue(newActivity, out var factoryType);
                _activitiesDictionary[newActivity] = CreateActivityModel(newActivity, factoryType);
            }

            // The event is posted through the dispatcher rather than raised inline, and handlers
            // receive a snapshot of all models, not only the new ones.
            _dispatcherService.BeginInvoke(() => ActivitiesChanged?.Invoke(this, GetActivities()));
        }

        internal ActivityModel CreateActivityModel(Type activityType, Type factoryType = null)
        {
            // Each data id of this activity is also added to the shared supported set used by
            // HasCompatibleActivities.
            var activityDataIds = _activitiesByDataIdProvider.GetActivityDataIds(activityType);

            activityDataIds.ForEach(d => _supportedActivitiesDataIds.Add(d));

            // The icon search runs only when the model's icon is first read, not while the toolbox
            // is being loaded.
            var activityModel = new ActivityModel(new Lazy<DrawingImage>(() => _activityIconFinder.FindActivityIcon(activityType)))
            {
                Type = activityType,
                ClassName = activityType.AssemblyQualifiedName,
                FactoryClassName = factoryType == null ? activityType.AssemblyQualifiedName : factoryType.AssemblyQualifiedName,
                SearchClassName = activityType.GetSearchClassNameFromDeclaringType().StripGenericArguments(),
                ActivityNameSynonyms = IsActivityFactory(activityType, out var type) ? _activitySynonymLoader.GetActivitySynonyms(type) : _activitySynonymLoader.GetActivitySynonyms(activityType),
                NamespaceString = activityType.Namespace,
                AssemblyName = activityType.Assembly.FullName.Split(',').FirstOrDefault(),
                DataIds = activityDataIds,
                FilterAttributes = GetFilterAttributes(activityType)
            };

            // IsResource is set only for the business profile and otherwise keeps its default.
            if (_profile.IsBusiness())
            {
                activityModel.IsResource = activityType.IsActivityCard();
            }

            // Without a display name from metadata the type name is used: "ForEach`1" loses its
            // arity suffix and Humanizer turns "ForEach" into "For Each".
            activityModel.Name = _activityMetadataInformationService.GetDisplayName(activityType) ?? activityType.Name.Split('`')[0].Humanize(LetterCasing.Title);
            activityModel.Description = _activityMetadataInformationService.GetDescription(activityType);
            activityModel.CategoryPath = _activityMetadataInformationService.GetCategoryPath(activityType);
            // A type is business either by its Business toolbox filter or by appearing in the
            // context's business activity set.
            activityModel.IsBusiness = activityModel.FilterAttributes.Contains("Business") || _context.BusinesActivities.Contains(activityType);
            activityModel.IsDevelopment = activityModel.FilterAttributes.Contains("Development");

            var package = GetPackage(activityType.Assembly.Location);

            // Activities not matched to any project dependency are grouped under the localized
            // default activities category.
            activityModel.PackageName = package?.Id ?? LocalizationResources.strings.DefaultActivities_CategoryName;
            activityModel.PackageVersion = package?.Version;

            return activityModel;
        }

        #region Method Pack(and its version) Retrieval of activity by type
        private IReadOnlyList<string> GetFilterAttributes(Type activityType)
        {
            // Reads attributes through TypeDescriptor, so filters added at runtime count as well
            // as compiled ones.
            return TypeDescriptor.GetAttributes(activityType).OfType<ToolboxItemFilterAttribute>().Select(a => a.FilterString).ToList() ?? new List<string>(0);
        }

        private ProjectPackage GetPackage(string assemblyLocation)
        {
            if (_packageCache.TryGetValue(assemblyLocation, out var package))
            {
                return package;
            }

            package = _packageHelperService.GetPackageName(_projectProxy.Dependencies, assemblyLocation);

            // If two threads resolve the same location together, the first value is stored and
            // each thread returns the value it computed.
            _packageCache.TryAdd(assemblyLocation, package);

            return package;
        }
        #endregion

        /// <summary>
        ///  Search the activity model from the <see cref="_activitiesDictionary"/> for
        /// the given activity type. 
        /// Any parent member is included in the search (if the type is NestedType (DeclaringType != null)).
        /// </summary>
        /// <param name="activityType">The declaring/outer activity type</param>
        /// <returns>The Activity object or null if not found.</returns>
        public ActivityModel SearchForActivityModel(Type activityType)
        {
            string activitySearchClassName = activityType.GetSearchClassNameFromActivityType();
            // Candidates are all known models with the same search class name; with none, every
            // step below yields null.
            List<ActivityModel> activityModels = _activitiesDictionary.Values.Where(a => a.SearchClassName.Equals(activitySearchClassName)).ToList();
            
            // for one and only activity with this type => return it
            if (activityModels.Count == 1)
            {
                return activityModels.First();
            }

            // find activity by namespace => return it
            ActivityModel returnActivity = activityModels.FirstOrDefault(dt => dt.NamespaceString.Equals(activityType.Namespace));
            if (returnActivity != null)
            {
                return returnActivity;
            }

            // otherwise we consider that activity is a factory => set declaring type as the type of activity used 
            // with this factory to return the good instance
            return activityModels.FirstOrDefault(dt => IsActivityFactory(dt.ClassName, out Type _));
        }

        private void InitializeXamlSchemaContext()
        {
            _xamlSchemaContext = new XamlSchemaContext(_assemblyContainer.GetActivitiesAssemblies());
        }

        public bool HasCompatibleActivities(string activityDataId)
        {
            // A null or empty data id places no requirement and counts as compatible.
            if (string.IsNullOrEmpty(activityDataId))
            {
                return true;
            }

            return _supportedActivitiesDataIds.Contains(activityDataId);
        }

        public string GetActivityClassName(Type type)
        {
            if (type == null)
            {
                return string.Empty;
            }

            // For a factory the result names the activity it creates, or is empty when a
            // non-generic factory's target could not be found.
            if (!IsActivityFactory(type, out var activityType))
            {
                return type.FullName.StripGenericArguments();
            }

            return activityType?.FullName.StripGenericArguments() ?? string.Empty;
        }

        private bool IsActivityFactory(Type type, out Type activityType)
        {
            activityType = null;

            if (type == null)
            {
                return false;
            }

            // The && binds tighter than ||, so this matches either the generic
            // IActivityTemplateFactory<T> or the non-generic IActivityTemplateFactory.
            var factoryInterface = type.GetInterfaces().FirstOrDefault(i =>
                i.IsGenericType &&
                i.GetGenericTypeDefinition() == typeof(IActivityTemplateFactory<>) ||
                i == typeof(IActivityTemplateFactory));

            if (factoryInterface == null)
            {
                return false;
            }

            // A generic factory names its target directly; a non-generic one is matched to a
            // browsable type whose name equals the factory's name without
            // WithBodyFactory/WithDescription, and true is returned even if that match is null.
            activityType = factoryInterface.IsGenericType
                ? factoryInterface.GetGenericArguments()[0]
                : _context.BrowsableActivitiesTypes.FirstOrDefault(o =>
                o.Name == type.Name.StripWithBodyFactoryAndWithDescription());
            return true;
        }

        private bool IsActivityFactory(string typeName, out Type activityType)
        {
            // A name that does not resolve to a type gives null, which the overload above treats
            // as not a factory.
            var type = typeName.TryGetType();
            return IsActivityFactory(type, out activityType);
        }
    }
}
