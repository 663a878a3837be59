/*
 * Tree leaf for an Orchestrator process. It keeps its own reference to the resource in order to
 * expose ProcessKey, which drag-and-drop serializes instead of the name.
 */
using UiPath.Studio.Orchestrator.Common.Models;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;
using Strings = UiPath.Studio.Orchestrator.Desktop.LocalizationResources.strings;

namespace UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels
{
    public sealed class ProcessResourceViewModel : ResourceViewModel<ProcessResource>
    {
        private readonly ProcessResource _resource;

        public ProcessResourceViewModel(ITreeNodeViewModel parent, ProcessResource resource)
            : base(parent, resource)
        {
            _resource = resource;
        }

        /// <summary>
        /// Replaces the base tooltip entirely, combining name, process key and version, so the
        /// resource's Description text is not shown.
        /// </summary>
        public override string Description => string.Format(Strings.Resources_ProcessTooltipFormat, Name, _resource.ProcessKey, _resource.ProcessVersion);

        public string ProcessKey => _resource?.ProcessKey;
    }
}
