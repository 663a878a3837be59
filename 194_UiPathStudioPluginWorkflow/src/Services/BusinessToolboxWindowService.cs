using System;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class BusinessToolboxWindowService : ToolboxWindowServiceBase
    {
        private readonly Func<IToolboxWindowService, BusinessToolboxControlViewModel> _toolboxFactory;
        private readonly IAnalyticsProvider _analyticsProvider;

        private BusinessToolboxControl _toolboxControl;
        private readonly IActivitiesSearchLocationService _activitiesSearchLocationService;

        public BusinessToolboxWindowService(IDesignerRepository designerRepository,
            IActivitiesSearchLocationService activitiesSearchLocationService,
            Func<IToolboxWindowService, BusinessToolboxControlViewModel> toolboxFactory,
            IAnalyticsProvider analyticsProvider) : base(designerRepository)
        {
            _activitiesSearchLocationService = activitiesSearchLocationService;
            _toolboxFactory = toolboxFactory;
            _analyticsProvider = analyticsProvider;
        }

        /// <summary>
        /// The control, its view model and the search-location connection are created once on first
        /// request; later calls wrap the same control.
        /// </summary>
        public override IUIElementAddInContract GetToolboxWindow()
        {
            if (_toolboxControl == null)
            {
                _toolboxControl = new BusinessToolboxControl();
                var context = _toolboxFactory.Invoke(this);
                _toolboxControl.DataContext = context;

                var activitiesSearchLocation = new BusinessToolboxSearchLocation(context, _analyticsProvider);
                _activitiesSearchLocationService.Connect(activitiesSearchLocation);
            }

            return new UIElementAddInContract(_toolboxControl);
        }

        /// <summary>
        /// Throws NullReferenceException if the toolbox window has not been requested yet.
        /// </summary>
        public override void FocusSearchActivities()
        {
            OnActivateTriggered(EventArgs.Empty);
            _toolboxControl.FocusSearchTextBox();
        }

        /// <summary>
        /// Web service references are ignored by this toolbox.
        /// </summary>
        public override void FocusWebService(IWebServiceReference webService)
        {
        }
    }
}
