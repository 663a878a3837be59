/*
 * Sets line-number indicators when a designer is initialized. It waits for the dispatcher to go
 * idle, computes line numbers for the items under the root model item using the model service,
 * then applies them through the dispatcher.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    internal class InitializeLineNumbersBehavior : IDesignerInitializationBehavior
    {
        private readonly IDispatcherService _dispatcherService;

        public InitializeLineNumbersBehavior(IDispatcherService dispatcherService)
        {
            _dispatcherService = dispatcherService;
        }

        /// <summary>
        /// Because this is async void, the caller gets no task to await: Execute returns at the
        /// first await, and the numbers are applied later.
        /// </summary>
        public async void Execute(IDesignerOwner designerOwner, object contextObject)
        {
            IEnumerable<KeyValuePair<ModelItem, string>> lineNumbers = null;
            // The first render might happen later than the initialization call (unlike other designers)
            // Wait for it before setting the line number indicators
            await _dispatcherService.ObserveWhenIdle();
            lineNumbers = await designerOwner.GetRootModelItem().TryGetLineNumbers(((IWorkflowDesignerCommon)designerOwner).GetModelService(), _dispatcherService);
            _dispatcherService.BeginInvoke(() => lineNumbers.SetLineNumbers(), true);
        }
    }
}
