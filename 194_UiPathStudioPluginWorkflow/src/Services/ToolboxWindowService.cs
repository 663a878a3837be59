/*
 * Builds the toolbox panel on first request and hands it to the add-in host as a marshal token.
 * The first call creates the control and gets its view model from the injected factory. It then
 * builds three search locations from their factories and connects them to the project's search
 * location service, with the activities tree as the default, before setting the data context.
 * Later calls reuse the same control. The focus methods raise activation first and then move
 * focus. ChangeSettings stores and announces options only when they differ from the current ones.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.ScopedActivities;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using System.Windows;
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal sealed class ToolboxWindowService : ToolboxWindowServiceBase
    {
        private readonly IActivitiesSearchLocationProjectService _activitiesSearchLocationService;
        private readonly IScopedActivitiesLoader _scopedActivitiesLoader;
        private readonly IExclusiveScopedActivitiesLoader _exclusiveScopedActivitiesLoader;
        private readonly ISimpleDocumentService _simpleDocumentService;
        private readonly IAddInProjectService _addInService;
        /// <summary>
        /// Null until GetToolboxWindow first runs; FocusSearchActivities uses it without a null
        /// check, so it expects the window to exist already.
        /// </summary>
        private ToolboxControl _toolboxControl;

        private readonly Func<IToolboxWindowService, ToolboxControlViewModel> _toolboxFunc;
        private readonly Func<ToolboxControlViewModel, ISimpleDocumentService, IDesignerRepository, ActivitiesToolWindowTreeSearchLocation> _activitiesTreeSearchLocation;
        private readonly Func<ToolboxControlViewModel, IScopedActivitiesLoader, IExclusiveScopedActivitiesLoader, ISimpleDocumentService, IDesignerRepository, ActivityRecommendationsTreeSearchLocation> _recommendationsTreeSearchLocation;
        private readonly Func<ToolboxControlViewModel, ActivityTypeCacheSearchLocation> _typeCacheTreeSearchLocation;

        public ToolboxWindowService(IDesignerRepository designerRepository,
            IDispatcherService dispatcherService,
            IActivitiesSearchLocationProjectService activitiesSearchLocationService,
            IScopedActivitiesLoader scopedActivitiesLoader,
            IExclusiveScopedActivitiesLoader exclusiveScopedActivitiesLoader,
            ISimpleDocumentService simpleDocumentService,
            IAddInProjectService addInService,
            Func<IToolboxWindowService, ToolboxControlViewModel> toolboxFunc,
            Func<ToolboxControlViewModel, ISimpleDocumentService, IDesignerRepository, ActivitiesToolWindowTreeSearchLocation> activitiesTreeSearchLocation,
            Func<ToolboxControlViewModel, IScopedActivitiesLoader, IExclusiveScopedActivitiesLoader, ISimpleDocumentService, IDesignerRepository, ActivityRecommendationsTreeSearchLocation> recommendationsTreeSearchLocation,
            Func<ToolboxControlViewModel, ActivityTypeCacheSearchLocation> typeCacheTreeSearchLocation) : base(designerRepository, dispatcherService)
        {
            _activitiesSearchLocationService = activitiesSearchLocationService;
            _scopedActivitiesLoader = scopedActivitiesLoader;
            _exclusiveScopedActivitiesLoader = exclusiveScopedActivitiesLoader;
            _simpleDocumentService = simpleDocumentService;
            _addInService = addInService;
            _toolboxFunc = toolboxFunc;
            _activitiesTreeSearchLocation = activitiesTreeSearchLocation;
            _recommendationsTreeSearchLocation = recommendationsTreeSearchLocation;
            _typeCacheTreeSearchLocation = typeCacheTreeSearchLocation;
            // Reads the view model from the control's DataContext on each call. It gives null
            // before the control exists or if the DataContext has another type, and the internal
            // setter lets this lookup be replaced.
            GetViewModel = () => _toolboxControl?.DataContext as ToolboxControlViewModel;
        }

        internal Func<IToolboxControlViewModel> GetViewModel { get; set; }

        /// <summary>
        /// Runs on the dispatcher because WPF controls must be created and used on the thread that
        /// owns them.
        /// </summary>
        public override Task<UiElementMarshalToken> GetToolboxWindow()
            => _dispatcherService.InvokeAsync(GetToolboxWindowInternal);

        private async Task<UiElementMarshalToken> GetToolboxWindowInternal()
        {
            // Only the first call builds the control and its search locations; later calls skip to
            // marshalling.
            if (_toolboxControl is null)
            {
                _toolboxControl = new ToolboxControl();
                var viewModel = _toolboxFunc(this);
                // Activation is queued on the dispatcher rather than awaited, so the event handler
                // returns at once.
                viewModel.ActivateTriggered += (_, _) => _dispatcherService.BeginInvoke(async () => await OnActivateTriggered(EventArgs.Empty), false);

                var treeSearchLocation = _activitiesTreeSearchLocation(viewModel, _simpleDocumentService, _designerRepository);
                var activityRecommendationsTreeSearchLocation = _recommendationsTreeSearchLocation(viewModel, _scopedActivitiesLoader, _exclusiveScopedActivitiesLoader, _simpleDocumentService, _designerRepository);
                var activityTypeCacheSearchLocation = _typeCacheTreeSearchLocation(viewModel);

                // The recommendations and activities tree locations register under their own
                // LocationId, while the type cache uses a fixed id.
                _activitiesSearchLocationService.Connect(activityRecommendationsTreeSearchLocation, activityRecommendationsTreeSearchLocation.LocationId);
                _activitiesSearchLocationService.Connect(treeSearchLocation, treeSearchLocation.LocationId);
                _activitiesSearchLocationService.Connect(activityTypeCacheSearchLocation, "ActivityTypeCacheLocation");
                // Searches with no explicit location go to the activities tree.
                _activitiesSearchLocationService.SetDefaultLocation(treeSearchLocation);

                // The DataContext is assigned last, so GetViewModel returns null until the
                // locations are connected.
                _toolboxControl.DataContext = viewModel;
            }

            // Runs on every call, including calls that reuse the existing control.
            return _addInService.Marshal(_toolboxControl, CreateAddInSettings());
        }

        /// <summary>
        /// The panel keeps the host's default marshalling: its search box takes keyboard focus on a
        /// click like any other panel.
        /// </summary>
        private static AddInMarshalSettings CreateAddInSettings() => new AddInMarshalSettings();

        public override async Task<Void> FocusSearchActivities()
        {
            await OnActivateTriggered(EventArgs.Empty);
            // Runs only after activation has finished, so the search box is focused in a panel
            // that is already shown.
            _toolboxControl.GenericTreeView.FocusSearchControl();

            return new Void();
        }

        public override async Task<Void> FocusWebService(JsonValue<IWebServiceReference> webService)
        {
            await OnActivateTriggered(EventArgs.Empty);
            // Queued and not awaited, so the method returns before focus moves; a null view model
            // makes the call do nothing.
            _dispatcherService.BeginInvokeAsync(() => GetViewModel()?.FocusWebService(webService.Unwrap()));

            return new Void();
        }

        public override async Task ChangeSettings(ToolboxViewOptions viewOptions)
        {
            // The condition is true when CurrentSettings is null (null != true) or differs from
            // viewOptions; equal settings cause no store and no OnSettingsChanged.
            if (CurrentSettings?.Equals(viewOptions) != true)
            {
                SetCurrentSettings(viewOptions);
                await OnSettingsChanged(viewOptions);
            }
        }
    }
}
