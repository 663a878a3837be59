/*
 * Tree node for one Data Service entity. Its children are field leaves sorted by name. It builds
 * the records-view URL, a record-count label and a tooltip description from the entity. Search
 * matches against the entity's own searchable text rather than its name.
 */
using System.Linq;
using UiPath.DataService.Core.Models;
using UiPath.Shared.Extensions;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Orchestrator.Common.ViewModels;
using UiPath.Studio.Orchestrator.LocalizationResources;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Orchestrator.Entities.ViewModels
{
    public class EntityNodeViewModel : ResourcesNodeViewModel<EntityFieldResourceViewModel>, IEntityNodeViewModel
    {
        public EntityNodeViewModel(ITreeNodeViewModel parent, Entity entity)
            : base(parent, entity.Name)
        {
            Model = entity;

            // Fields are wrapped with this node as their parent, so a matching field opens this
            // node. They are then ordered by name.
            var fields = entity.Fields.Select(o => new EntityFieldResourceViewModel(this, o)).OrderBy(o => o.Name);

            Items.AddRange(fields);
        }

        public Entity Model { get; private set; }

        /// <summary>
        /// Url is set from outside. While it is null the result is just "?view=data_view".
        /// </summary>
        public string RecordsUrl => this.Url + "?view=data_view";

        public string RecordsLabel => string.Format(strings.Resources_EntityRecords, Model.RecordCount);

        public override string Description => GetDescription();

        public override string ActionLabel => strings.Resources_Import;

        /// <summary>
        /// A null Model yields null, which the base Matches tests as an empty string.
        /// </summary>
        protected override string GetSearchableText() => Model?.GetSearchableText();

        private string GetDescription()
        {
            // The short format is used when there is no description. Doubled blank lines are then
            // removed and the result is trimmed.
            return (string.IsNullOrWhiteSpace(Model.Description)
                ? string.Format(strings.Resources_EntityTooltipFormatShort, Model.DisplayName)
                : string.Format(strings.Resources_EntityTooltipFormat, Model.DisplayName, Model.Description))
                .RemoveDoubledNewLine()?.Trim();
        }
    }
}
