/*
 * Whenever a model change has any type other than None, asks the designer decorator service to
 * hide the header message of the designer identified by the owner's UniqueId. The message
 * therefore goes away after the first real model change.
 */
using System.Activities.Presentation.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    internal class HideDesignerHeaderMesssageBehavior : ModelService_ModelChangedBehavior
    {
        private readonly IDesignerDecoratorService _designerDecoratorService;

        public HideDesignerHeaderMesssageBehavior(IDesignerDecoratorService designerDecoratorService)
        {
            _designerDecoratorService = designerDecoratorService;
        }

        public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
        {
            if (contextObject.ModelChangeInfo.ModelChangeType != ModelChangeType.None)
            {
                _designerDecoratorService.HideHeaderMessage(designerOwner.UniqueId);
            }
        }
    }
}
