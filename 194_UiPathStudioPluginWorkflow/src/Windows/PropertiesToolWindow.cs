using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Windows
{
    /// <summary>
    /// The designer's properties panel: the property inspector of the active workflow's designer,
    /// which the designers' domain hands over as an add-in element.
    /// </summary>
    internal sealed class PropertiesToolWindow : WorkflowDetailsWindow
    {
        public PropertiesToolWindow(IDesignerViewService designerViewService, IProjectLoaderService projectLoaderService, IDispatcherService dispatcherService, IAddInShellService addInService, IDocumentService documentService)
            : base(designerViewService, projectLoaderService, dispatcherService, addInService, documentService)
        {
        }

        public override string DisplayName => strings.PropertiesToolWindow_DisplayName;

        protected override Task<UiElementMarshalToken> GetContent(WorkflowDocument document)
            => _designerViewService.GetPropertyInspectorView(document.WorkflowId);
    }
}
