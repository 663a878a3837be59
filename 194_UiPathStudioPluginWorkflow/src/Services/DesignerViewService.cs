using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Hands the views of the open designers to the shell: each is marshalled on the workflow
    /// domain's dispatcher, where the designer's controls live.
    /// </summary>
    internal class DesignerViewService : MarshalByRefServiceBase, IDesignerViewService, IExpressionEditorObserver
    {
        private readonly IDesignerRepository _designerRepository;
        private readonly IAddInProjectService _addInService;
        private readonly IDispatcherService _dispatcherService;

        public DesignerViewService(IDesignerRepository designerRepository, IAddInProjectService addInService, IDispatcherService dispatcherService)
        {
            _designerRepository = designerRepository;
            _addInService = addInService;
            _dispatcherService = dispatcherService;
        }

        public Task<UiElementMarshalToken> GetPropertyInspectorView(string workflowId)
        {
            if (!(_designerRepository.TryGetDesigner(workflowId) is DesignerWrapper designer))
            {
                return Task.FromResult<UiElementMarshalToken>(null);
            }

            return _dispatcherService.InvokeAsync(() => _addInService.Marshal(designer.PropertyInspectorView));
        }
    }
}
