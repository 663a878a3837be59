/*
 * Tree node for one entity, whose children are leaf view models for its fields, sorted by name. It
 * derives a records link from Url and a localized records-count label. Its tooltip uses the
 * display name plus the description when one exists.
 */
using System;
using System.Linq;
using UiPath.DataService.Core.Models;
using UiPath.Shared.Extensions;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.LocalizationResources;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels
{
    public sealed class EntityNodeViewModel : ResourcesNodeViewModel<EntityFieldResourceViewModel>, IEntityNodeViewModel
    {
        public EntityNodeViewModel(ITreeNodeViewModel parent, Entity entity)
            : base(parent, entity.Name)
        {
            Model = entity;
            // Fields are wrapped and ordered before insertion, so Items starts sorted. Both entity
            // and entity.Fields must be non-null.
            var orderedItems = entity.Fields
                .Select(o => new EntityFieldResourceViewModel(this, o))
                .OrderBy(o => o.Name);
            Items.AddRange(orderedItems);
        }

        public Entity Model { get; private set; }

        /// <summary>
        /// Appends the data-view query to Url, so a Url of X becomes X?view=data_view. A null Url
        /// yields just the query part.
        /// </summary>
        public string RecordsUrl => $"{Url}?view=data_view";

        public string RecordsLabel => string.Format(strings.Resources_EntityRecords, Model.RecordCount);

        public override string Description => GetDescription();

        public override string ActionLabel => strings.Resources_Import;

        /// <summary>
        /// Search matches on the entity model's own searchable text rather than Name. A null Model
        /// gives null, which the base match treats as empty.
        /// </summary>
        protected override string GetSearchableText() => Model?.GetSearchableText();

        private string GetDescription()
        {
            // A blank description selects the short format with only the display name; otherwise
            // the longer format adds the description.
            var description = string.IsNullOrWhiteSpace(Model.Description)
                ? string.Format(strings.Resources_EntityTooltipFormatShort, Model.DisplayName)
                : string.Format(strings.Resources_EntityTooltipFormat, Model.DisplayName, Model.Description);

            return description?.RemoveDoubledNewLine()?.Trim();
        }
    }
}
