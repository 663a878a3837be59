// Stand-in for the maker's UI-automation designer library: the designer metadata base that a package's
// DesignerMetadata derives from, the activity metadata it registers (designer, toolbox factory, category, colour
// and property editors per studio profile) written into the designer's attribute table, the designer base with
// its view model and preview control, and the design-time service resolver. No designer host runs here.
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using UiPath.Shared.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.UIAutomationNext.Activities.Design
{
    /// <summary>
    /// What the studio tells a designer package: its profile, the project kind, and how to reach the studio's
    /// design contracts by feature name.
    /// </summary>
    public abstract class DesignerMetadataCore
    {
        // Internal, as the shared contract type is: the designer packages see it through InternalsVisibleTo.
        internal static Func<string, DesignerContract> ContractRetriever { get; set; }

        public static bool IsStudioX { get; set; }

        public static bool IsPortableProject { get; set; }

        public static bool UseStudioXCategories { get; set; }

        public static StudioProfile CurrentProfile => IsStudioX ? StudioProfile.StudioX : StudioProfile.Studio;

        /// <summary>The assemblies whose activities and designers the package holds.</summary>
        protected abstract IEnumerable<Assembly> GetAssemblies();
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Models
{
    public enum StudioProfile
    {
        Studio,
        StudioX
    }

    /// <summary>The designer metadata of one activity type, built fluently.</summary>
    public class ActivityMetadata<T> : IActivityMetadata
    {
        private readonly List<(string Property, Type Editor, StudioProfile Profile)> _editors = new List<(string, Type, StudioProfile)>();

        public Type ActivityType => typeof(T);
        public Type FactoryType { get; private set; }
        public Type DesignerType { get; private set; }
        public string Category { get; private set; }
        public string Color { get; private set; }

        public ActivityMetadata<T> WithFactory<TFactory>() { FactoryType = typeof(TFactory); return this; }

        public ActivityMetadata<T> WithDesigner<TDesigner>() { DesignerType = typeof(TDesigner); return this; }

        public ActivityMetadata<T> WithCategory(string category) { Category = category; return this; }

        public ActivityMetadata<T> WithColor(string color) { Color = color; return this; }

        /// <summary>The editor of the property, used only under the given profile.</summary>
        public ActivityMetadata<T> WithEditor<TEditor>(string property, StudioProfile profile)
        {
            _editors.Add((property, typeof(TEditor), profile));
            return this;
        }

        public void Register(AttributeTableBuilder builder, StudioProfile profile)
        {
            if (DesignerType != null)
            {
                builder.AddCustomAttributes(ActivityType, new DesignerAttribute(DesignerType));
            }

            if (Category != null)
            {
                builder.AddCustomAttributes(ActivityType, new CategoryAttribute(Category));
                if (FactoryType != null)
                {
                    builder.AddCustomAttributes(FactoryType, new CategoryAttribute(Category));
                }
            }

            foreach (var editor in _editors)
            {
                if (editor.Profile == profile)
                {
                    builder.AddCustomAttributes(ActivityType, editor.Property, new EditorAttribute(editor.Editor, typeof(PropertyValueEditor)));
                }
            }
        }
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Contracts
{
    public interface IActivityMetadata
    {
        Type ActivityType { get; }

        void Register(AttributeTableBuilder builder, StudioProfile profile);
    }

    /// <summary>Marks a designer that the studio's newer designer services handle.</summary>
    public interface IActivityDesigner2
    {
    }

    /// <summary>Marks a designer that follows the scope (application card) it is dropped in.</summary>
    public interface IActivityScopeAwareDesigner
    {
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Extensions
{
    public static class AttributeTableBuilderExtensions
    {
        /// <summary>Writes each activity's metadata into the table, for the studio's current profile.</summary>
        public static void Register(this AttributeTableBuilder builder, IEnumerable<IActivityMetadata> activities)
        {
            foreach (var activity in activities)
            {
                activity.Register(builder, DesignerMetadataCore.CurrentProfile);
            }
        }
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.PropertyEditors
{
    /// <summary>The editor of an activity's timeout inputs.</summary>
    public class TimeoutInputsEditor : PropertyValueEditor
    {
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.ViewModels
{
    /// <summary>The view model behind an activity designer.</summary>
    public class ActivityViewModel
    {
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Controls
{
    /// <summary>Shows the target that a UI activity points at.</summary>
    public class TargetPreviewControl : Control
    {
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Designers
{
    using UiPath.UIAutomationNext.Activities.Design.Controls;
    using UiPath.UIAutomationNext.Activities.Design.ViewModels;

    /// <summary>The designer base: its view model is the designer's data context.</summary>
    public class BaseActivityDesigner : ActivityDesigner
    {
        private ActivityViewModel _viewModel;

        public ActivityViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        /// <summary>The control that shows the activity's target.</summary>
        protected virtual TargetPreviewControl TargetPreviewControl => null;
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Services
{
    using UiPath.UIAutomationNext.Services;

    /// <summary>
    /// The designer packages' one service container; each package registers its services into it. The library's own
    /// services are there from the start: the file system, the environment, the loggers, the window placement, the UI
    /// thread's dispatcher, the host services (HostServices.cs of both stand-ins), Win32, and the driver's services,
    /// which throw where no driver runs.
    /// </summary>
    public static class ServiceResolver
    {
        private static readonly ServiceContainer Container = CreateContainer();

        private static ServiceContainer CreateContainer()
        {
            var container = new ServiceContainer();
            container.RegisterSingleton<UiPath.UIAutomationNext.Contracts.IFileSystemService>(_ => new UiPath.UIAutomationNext.Services.FileSystemService());
            container.RegisterSingleton<UiPath.UIAutomationNext.Contracts.IEnvironmentService>(_ => new UiPath.UIAutomationNext.Services.EnvironmentService());
            container.RegisterSingleton<UiPath.UIAutomationNext.Logger.ITaggedLoggerFactory>(r => new UiPath.UIAutomationNext.Logger.TaggedLoggerFactory(r.Get<UiPath.UIAutomationNext.Contracts.IEnvironmentService>()));
            container.RegisterSingleton<Contracts.IWindowPositionService>(_ => new WindowPositionService());
            container.RegisterSingleton<UiPath.Shared.Activities.Design.Contracts.IDispatcherService>(_ => new DispatcherService());
            container.RegisterSingleton<UiPath.UIAutomationNext.Logger.ITaggedLogger>(r => r.Get<UiPath.UIAutomationNext.Logger.ITaggedLoggerFactory>().Create("UIAutomationNext"));
            container.RegisterSingleton<UiPath.UIAutomationNext.Logger.IBaseLogger>(r => r.Get<UiPath.UIAutomationNext.Logger.ITaggedLogger>());
            container.RegisterSingleton<IWindowsRegistryService>(_ => new WindowsRegistryService());
            container.RegisterSingleton<IApplicationFilterService>(_ => new ApplicationFilterService());
            container.RegisterSingleton<IUrlFilterService>(_ => new UrlFilterService());
            container.RegisterSingleton<IDomainParserService>(_ => new DomainParserService());
            container.RegisterSingleton<IEmbeddedResourceService>(_ => new EmbeddedResourceService());
            container.RegisterSingleton<IImageService>(_ => new ImageService());
            container.RegisterSingleton<IVisionService>(_ => new ImageService());
            container.RegisterSingleton<IDocumentUnderstandingProjectService>(_ => new DocumentUnderstandingProjectService());
            container.RegisterSingleton<IProjectService>(_ => new ProjectService());
            container.RegisterSingleton<ISynchronizationContextService>(_ => new SynchronizationContextService());
            container.RegisterSingleton<StandaloneHostService>(_ => new StandaloneHostService());
            container.RegisterSingleton<IStudioService>(r => r.Get<StandaloneHostService>());
            container.RegisterSingleton<IWebViewService>(r => r.Get<StandaloneHostService>());
            container.RegisterSingleton<IUserSettingsService>(r => r.Get<StandaloneHostService>());
            container.RegisterSingleton<IAccessProviderService>(_ => new AccessProviderService());
            container.RegisterSingleton<IWin32Service>(_ => new UiPath.UIAutomationNext.Win32.Win32Service());
            container.RegisterSingleton<NoDriverService>(_ => new NoDriverService());
            container.RegisterSingleton<IDriverService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IDriverAsyncService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IDriverBrowserService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IDriverApplicationService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<UiPath.UIAutomationNext.Contracts.ActivityActions.IActivityActionService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IUiHighlightService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IUiInputService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IUiSystemService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IDataExtractionService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IEventMonitorFactory>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<IApplicationWindowsService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<ICvClientService>(r => r.Get<NoDriverService>());
            container.RegisterSingleton<Contracts.IWindowService>(r => new WindowService(r.GetLazy<Contracts.IMessageBoxService>()));
            container.RegisterSingleton<Contracts.IWindowBuilderService>(_ => new WindowBuilderService());
            container.RegisterSingleton<NoSelectionService>(_ => new NoSelectionService());
            container.RegisterSingleton<Contracts.IUISelectionService>(r => r.Get<NoSelectionService>());
            container.RegisterSingleton<Contracts.ISelectionBuilder>(r => r.Get<NoSelectionService>());
            container.RegisterSingleton<UiPath.Shared.Recorder.Services.Contracts.IUiDpiService>(_ => new UiDpiService());
            return container;
        }

        public static IServiceResolver Instance => Container;

        public static void Register(Action<IServiceRegister> register) => register(Container);

        public static T Get<T>() where T : class => Container.Get<T>();
    }

    /// <summary>Runs work on the UI thread (the application's dispatcher, else the calling thread's).</summary>
    internal sealed class DispatcherService : UiPath.Shared.Activities.Design.Contracts.IDispatcherService
    {
        private static System.Windows.Threading.Dispatcher Dispatcher =>
            System.Windows.Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;

        public void Invoke(Action action) => Dispatcher.Invoke(action);

        public T Invoke<T>(Func<T> action) => Dispatcher.Invoke(action);

        public System.Threading.Tasks.Task InvokeAsync(Action action) => Dispatcher.InvokeAsync(action).Task;

        public System.Threading.Tasks.Task InvokeAsync(Func<System.Threading.Tasks.Task> func) =>
            System.Threading.Tasks.TaskExtensions.Unwrap(Dispatcher.InvokeAsync(func).Task);

        public System.Threading.Tasks.Task<T> InvokeAsync<T>(Func<T> func) => Dispatcher.InvokeAsync(func).Task;

        public System.Threading.Tasks.Task<T> InvokeAsync<T>(Func<System.Threading.Tasks.Task<T>> func) =>
            System.Threading.Tasks.TaskExtensions.Unwrap(Dispatcher.InvokeAsync(func).Task);

        /// <summary>Runs the work waiting on the dispatcher, down to background priority.</summary>
        public void DoEvents() => Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
    }
}

namespace UiPath.Activities.Presentation
{
    /// <summary>Picks the path of a file.</summary>
    public class FilePathControl : Control
    {
    }
}
