/*
 * Supplies the business toolbox window to the host through the add-in service. GetToolboxWindow
 * runs on the dispatcher; on the first call it builds the control and its view model and connects
 * the activities search location. On every call it marshals the cached control.
 * FocusSearchActivities activates the window and focuses its search box, and FocusWebService
 * completes without doing anything.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class BusinessToolboxWindowService : ToolboxWindowServiceBase
    {
        private readonly Func<IToolboxWindowService, BusinessToolboxControlViewModel> _toolboxFactory;
        private readonly Func<IToolboxWindowService, ToolboxControlViewModel> _activitiesTreeFactory;
        private readonly Func<ToolboxControlViewModel, BusinessToolboxSearchLocation> _searchLocationFactory;
        private readonly IAddInProjectService _addInService;

        /// <summary>
        /// Created on the first GetToolboxWindow call and reused for every later call.
        /// </summary>
        private BusinessToolboxControl _toolboxControl;
        private readonly IActivitiesSearchLocationService _activitiesSearchLocationService;

        public BusinessToolboxWindowService(IDesignerRepository designerRepository,
            IDispatcherService dispatcherService,
            IActivitiesSearchLocationService activitiesSearchLocationService,
            Func<IToolboxWindowService, BusinessToolboxControlViewModel> toolboxFactory,
            Func<IToolboxWindowService, ToolboxControlViewModel> activitiesTreeFactory,
            Func<ToolboxControlViewModel, BusinessToolboxSearchLocation> searchLocationFactory,
            IAddInProjectService addInService) : base(designerRepository, dispatcherService)
        {
            _activitiesSearchLocationService = activitiesSearchLocationService;
            _toolboxFactory = toolboxFactory;
            _activitiesTreeFactory = activitiesTreeFactory;
            _searchLocationFactory = searchLocationFactory;
            _addInService = addInService;
        }

        /// <summary>
        /// The control, its view model and the search-location connection are created once on first
        /// request; later calls marshal the same control. The search location looks through the
        /// activities' tree. Runs on the dispatcher, where the control must be created.
        /// </summary>
        public override Task<UiElementMarshalToken> GetToolboxWindow() => _dispatcherService.InvokeAsync(() =>
        {
            // The null check means the factories and Connect run only once per service instance.
            if (_toolboxControl == null)
            {
                _toolboxControl = new BusinessToolboxControl();
                var context = _toolboxFactory.Invoke(this);
                _toolboxControl.DataContext = context;

                // This tree view model comes from its own factory call and only feeds the search
                // location; it is never assigned to the control.
                var activitiesSearchLocation = _searchLocationFactory(_activitiesTreeFactory(this));
                _activitiesSearchLocationService.Connect(activitiesSearchLocation);
            }

            // Each call produces a marshal token, while the control behind it stays the same.
            return _addInService.Marshal(_toolboxControl);
        });

        /// <summary>
        /// Relies on GetToolboxWindow having created _toolboxControl before this runs.
        /// </summary>
        public override async Task<Void> FocusSearchActivities()
        {
            await OnActivateTriggered(EventArgs.Empty);
            _toolboxControl.FocusSearchTextBox();
            return new Void();
        }

        /// <summary>
        /// Returns an already completed task.
        /// </summary>
        public override Task<Void> FocusWebService(JsonValue<IWebServiceReference> webService) => Task.FromResult(new Void());
    }
}
