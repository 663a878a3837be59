// Stand-in for the activities API package: the design API that the studio hands to activity
// packages, the registrations that packages export, and the services the studio implements.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Activities.Api.Analyzer;

namespace UiPath.Studio.Activities.Api
{
    public interface IWorkflowDesignApi : UiPath.Api.IHasFeature
    {
        /// <summary>Where packages add their analyzer rules; null when the host has none.</summary>
        IAnalyzerConfigurationService WorkflowAnalyzerConfigService { get; }

        /// <summary>The signed-in user's access to the cloud services.</summary>
        UiPath.Activities.Api.Base.IAccessProvider AccessProvider { get; }

        /// <summary>The values of the open project's settings.</summary>
        Settings.IDesignSettingsService Settings { get; }

        /// <summary>Where a package hands in its mocking of activities; null when the host has none.</summary>
        Mocking.IMockActivityService MockActivityService { get; }

        /// <summary>The open project's properties.</summary>
        IProjectPropertiesService ProjectPropertiesService { get; }
#if !NET

        /// <summary>Where a package registers activities made from a name (an asset, a queue, a process).</summary>
        IActivityFactoryService ActivityFactory { get; }

        /// <summary>The studio's main window; null when the host has none.</summary>
        IWindowOperationsService WindowOperations { get; }
#endif
#if NET
        // Members that newer hosts offer; a host that doesn't answers no feature and no service.

        /// <summary>Whether the host offers a feature (a named, versioned service of this API).</summary>
        bool UiPath.Api.IHasFeature.HasFeature(string feature) => false;

        /// <summary>Where a package registers activities made from a name; null when the host has none.</summary>
        IActivityFactoryService ActivityFactory => null;

        /// <summary>The server folder of the open project; null when the host has none.</summary>
        IOrchestratorFolderService OrchestratorFolderService => null;

        /// <summary>The open project's workflow files; null when the host has none.</summary>
        Workflow.IWorkflowOperationsService WorkflowOperationsService => null;

        /// <summary>Expands the variables and arguments of a design-time expression into a plain text (feature
        /// DesignTimeExpressionExpanderServiceV1); null when the host has none.</summary>
        IDesignTimeExpressionExpanderService DesignTimeExpressionExpanderService => null;
#endif
    }

#if !NET
    /// <summary>
    /// What newer hosts offer on .NET Framework, where an interface has no default members (part 379): the host
    /// object that offers a service implements its interface as well; without it there is no expander, no target
    /// framework and no metadata collection.
    /// </summary>
    public static class WorkflowDesignApiExtensions
    {
        extension(IWorkflowDesignApi api)
        {
            /// <summary>The host's expander (feature DesignTimeExpressionExpanderServiceV1); null when it has none.</summary>
            public IDesignTimeExpressionExpanderService DesignTimeExpressionExpanderService => api as IDesignTimeExpressionExpanderService;

            /// <summary>The host's installer of studio extensions (part 013); null when it has none.</summary>
            public IExtensionsInstallerService ExtensionsInstallerService => api as IExtensionsInstallerService;

            /// <summary>The host's expression tokenizer (feature ExpressionServiceV1, part 013); null when it has none.</summary>
            public Expressions.IExpressionService ExpressionService => api as Expressions.IExpressionService;

            /// <summary>Where a package says which activities go in a scope (feature ScopedActivitiesV1, part 013); null
            /// when the host has none.</summary>
            public IScopedActivitiesService ScopedActivitiesService => api as IScopedActivitiesService;
        }

        /// <summary>The open project's target framework; null when the host doesn't say.</summary>
        public static string GetTargetFramework(this IProjectPropertiesService service) =>
            (service as IProjectTargetFrameworkService)?.GetTargetFramework();

        /// <summary>Adds a metadata collector; a host without metadata collection keeps none.</summary>
        public static void AddMetadata<T>(this Analyzer.IAnalyzerConfigurationService service, Analyzer.Rules.Metadata<T> metadata) =>
            (service as Analyzer.IAnalyzerMetadataService)?.AddMetadata(metadata);
    }

    /// <summary>The host's installer of studio extensions (the Excel add-in, ...); its install methods are looked up by
    /// name, as each host version offers its own.</summary>
    public interface IExtensionsInstallerService
    {
    }

    /// <summary>The activities that the studio offers inside a scope activity (its toolbox while the scope is selected).</summary>
    public interface IScopedActivitiesService
    {
        void SetScopedActivities(Type scopeType, IEnumerable<Type> activityTypes);
    }

    /// <summary>A project properties service that knows the project's target framework ("Windows", "Portable", ...).</summary>
    public interface IProjectTargetFrameworkService
    {
        string GetTargetFramework();
    }
#endif

    /// <summary>The host's expander of design-time expressions (a file path built from variables).</summary>
    public interface IDesignTimeExpressionExpanderService
    {
        /// <summary>The expression's text with what the host knows expanded; unchanged where it knows nothing.</summary>
        string ExpandString(string originalExpression);
    }

    /// <summary>The names of the features that a host reports through HasFeature, by the version that brought them.</summary>
    public static class Features
    {
        public static class V17
        {
            public const string WorkflowAnalyzerV17 = "WorkflowAnalyzerV17";
        }

        public static class V18
        {
            public const string ProjectPropertiesV2 = "ProjectPropertiesV2";
            public const string StudioDesignSettingsV2 = "StudioDesignSettingsV2";
        }
    }

    /// <summary>What a package may do to the studio's main window while it shows its own.</summary>
    public interface IWindowOperationsService
    {
        void DisableMainWindow();
        void EnableMainWindow();
        void MinimizeMainWindow();
        void RestoreMainWindow();
        IntPtr GetMainWindowHandle();
    }

    /// <summary>Activities that the studio creates from a name that the user picks (an asset, a queue, a process).</summary>
    public interface IActivityFactoryService
    {
        /// <summary>Adds a factory under a group's display name.</summary>
        void Register(Func<string, System.Activities.Activity> factory, string displayName);
    }

    public interface IOrchestratorFolderService
    {
        /// <summary>The id of the server folder that the open project runs in; null when none is set.</summary>
        Task<long?> GetCurrentOrchestratorFolderId();
    }

    public interface IProjectPropertiesService
    {
        ExpressionLanguage GetExpressionLanguage();
#if NET

        /// <summary>The open project's target framework ("Windows", "Portable", ...); null when the host doesn't say.</summary>
        string GetTargetFramework() => null;
#endif
    }

    /// <summary>The language of the open project's expressions.</summary>
    public enum ExpressionLanguage
    {
        VisualBasic,
        CSharp
    }

    /// <summary>Exported by an activity package to receive the design API.</summary>
    public interface IRegisterWorkflowDesignApi
    {
        void Initialize(IWorkflowDesignApi api);
    }

    /// <summary>Exported by an activity package to configure the workflow analyzer.</summary>
    public interface IRegisterAnalyzerConfiguration
    {
        void Initialize(IAnalyzerConfigurationService workflowAnalyzerConfigService);
    }
}

namespace UiPath.Studio.Activities.Api.Analyzer
{
    public interface IAnalyzerConfigurationService
    {
        /// <summary>Adds a rule that the analyzer runs on each object of its kind.</summary>
        void AddRule<T>(Rules.Rule<T> rule) where T : UiPath.Studio.Analyzer.Models.IInspectionObject;
#if NET

        /// <summary>Adds a metadata collector that the analyzer runs on each object of its kind; a host without
        /// metadata collection keeps none.</summary>
        void AddMetadata<T>(Rules.Metadata<T> metadata) { }
#endif
    }
}

#if !NET
namespace UiPath.Studio.Activities.Api.Analyzer
{
    /// <summary>An analyzer configuration that also collects metadata (.NET Framework hosts; see WorkflowDesignApiExtensions).</summary>
    public interface IAnalyzerMetadataService
    {
        void AddMetadata<T>(Rules.Metadata<T> metadata);
    }
}
#endif

namespace UiPath.Studio.Activities.Api.Licensing
{
    public class Entitlement
    {
        public bool IsSet { get; set; }

        public string MetadataJson { get; set; }
    }

    public interface IEntitlementsService
    {
        Task<Entitlement> GetEntitlement(string entitlement);
    }
}

namespace UiPath.Studio.Activities.Api.PackageBindings
{
    /// <summary>What an activity type binds to (a connection, a queue, ...).</summary>
    public class PackageBindingMetadata
    {
        public string ActivityType { get; set; }

        public string BindingType { get; set; }
    }

    public interface IPackageBindingsService
    {
        void AddPackageBindingMetadata(PackageBindingMetadata packageBindingMetadata);
    }
}

namespace UiPath.Studio.Activities.Api.Locations
{
    using System;
    using System.Activities;

    /// <summary>An argument of a workflow that an activity invokes, with its default expression.</summary>
    public class ArgumentInfo
    {
        public string Name { get; set; }

        public Type Type { get; set; }

        public ArgumentDirection Direction { get; set; }

        public bool IsRequired { get; set; }

        public ActivityWithResult Default { get; set; }
    }
}

namespace UiPath.Studio.Activities.Api.Mocking
{
    /// <summary>
    /// The designer's mocking: a package sets how an activity is surrounded with a mock, how the mocks of a
    /// workflow are listed (mocked activity's id to its mock) and the type of its mock activity.
    /// </summary>
    public interface IMockActivityService
    {
        System.Action<System.Activities.Presentation.Model.ModelItem, System.Activities.Activity> OnSurroundWithMock { get; set; }

        System.Func<System.Activities.Activity, System.Collections.Generic.Dictionary<string, System.Activities.Activity>> OnGetMockActivityInfo { get; set; }

        System.Type MockActivityType { get; set; }
    }
}

namespace UiPath.Studio.Activities.Api.Workflow
{
    /// <summary>The open project's workflow files: their paths and arguments, opening one, and changes to them.</summary>
    public interface IWorkflowOperationsService
    {
        /// <summary>The project's workflow files, by path relative to the project.</summary>
        Task<IEnumerable<string>> GetWorkflowsFilePathsAsync();

        /// <summary>The arguments of a workflow file.</summary>
        Task<IEnumerable<Locations.ArgumentInfo>> GetArgumentsAsync(string workflowFilePath);

        /// <summary>Opens a workflow file in the designer; false when it can't.</summary>
        Task<bool> TryOpenAsync(string workflowFilePath);

        /// <summary>Raised when a workflow file changes, with what changed by name.</summary>
        event Func<Dictionary<string, object>, Task> OnWorkflowFileChanged;
    }
}

namespace UiPath.Studio.Activities.Api.AiRobot
{
    /// <summary>What the healing agent recorded for one workflow file (the studio only passes it on).</summary>
    public class HealingFilesSummary
    {
    }
}

namespace UiPath.Studio.Api.Telemetry
{
    /// <summary>The host's telemetry switch (the user's or the policy's choice).</summary>
    public interface ITelemetryService
    {
        bool IsEnabled { get; }
    }
}

namespace UiPath.Studio.Api.Theme
{
    /// <summary>The studio's theme as the activity packages see it.</summary>
    public interface IThemeService
    {
        /// <summary>0 for the light theme, 1 for the dark one.</summary>
        int GetThemeType();
    }
}

namespace UiPath.Studio.Activities.Api.Widgets
{
    /// <summary>Whether the studio can show a widget (an activity's designer part) of the kind named.</summary>
    public interface IWidgetSupportInfoService
    {
        bool IsWidgetSupported(string widgetType);

        bool IsWidgetFeatureSupported(string widgetFeature);
    }
}
