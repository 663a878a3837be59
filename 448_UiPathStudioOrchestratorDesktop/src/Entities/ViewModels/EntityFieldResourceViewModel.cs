/*
 * Tree leaf for one entity field. Its name comes from the field, and Details gives the field's
 * .NET type name. Description is null when the field's description is blank, so no empty tooltip
 * text is produced.
 */
using UiPath.DataService.Core.Models;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;

namespace UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels
{
    public sealed class EntityFieldResourceViewModel : TreeItemViewModel<EntityField>, ITreeLeafViewModel
    {
        private readonly EntityField _resource;

        public EntityFieldResourceViewModel(ITreeNodeViewModel parent, EntityField resource)
            : base(parent, resource?.Name)
        {
            _resource = resource;
        }

        public string Details => _resource.GetDotNetTypeName();

        public string Description => string.IsNullOrWhiteSpace(_resource?.Description) ? null : _resource?.Description;
    }
}
