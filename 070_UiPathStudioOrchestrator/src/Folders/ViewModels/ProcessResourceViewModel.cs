/*
 * Wraps a process resource as a tree leaf and adds process details. Its description fills the
 * localized tooltip format with the name, process key and process version. ProcessKey exposes the
 * key directly.
 */
using UiPath.Studio.Orchestrator.Common.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;

namespace UiPath.Studio.Orchestrator.Folders.ViewModels
{
    public class ProcessResourceViewModel : ResourceViewModel<ProcessResource>
    {
        private readonly ProcessResource _resource;

        public ProcessResourceViewModel(Common.ViewModels.ITreeNodeViewModel parent, ProcessResource resource)
            : base(parent, resource)
        {
            _resource = resource;
        }

        public override string Description => string.Format(LocalizationResources.strings.Resources_ProcessTooltipFormat, Name, _resource.ProcessKey, _resource.ProcessVersion);
        
        /// <summary>
        /// A null resource gives a null key here instead of an exception.
        /// </summary>
        public string ProcessKey => _resource?.ProcessKey;
    }
}
