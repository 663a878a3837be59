/*
 * Child activities placed inside FormatSlideContent. Each one turns its own setting into a model
 * and appends it to the shared descriptor's Modifications list. Nothing touches the presentation
 * here; the parent applies the models later, in the order the children appended them.
 */
using System.Activities;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities
{
    public class ZIndexFormatSlideModification : FormatSlideContentModification
    {
        /// <summary>
        /// Gets or sets the type of the zIndex change.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.ZIndexModification_ActionDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.ZIndexModification_ActionDescription))]
        [RequiredArgument]
        public ZIndexChangeType Action { get; set; }

        /// <summary>
        /// Action is a plain property rather than an argument, so its design-time value goes
        /// straight into the model without reading the context.
        /// </summary>
        protected override void ExecuteDoWork(ActivityContext context, FormatSlideContentDescriptor descriptor)
        {
            descriptor.Modifications.Add(new ZIndexModificationModel(Action));
        }

        /// <summary>
        /// Left empty; the only setting is a design-time enum value.
        /// </summary>
        protected override void ValidateArguments(ActivityContext context)
        {
            // No need to validate the arguments
        }
    }

    public class FontSizeFormatSlideContentModification : FormatSlideContentModification
    {
        /// <summary>
        /// Gets or sets the new font size for the format slide modification.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FormatSlideContent_FontSizeDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FormatSlideContent_FontSizeDescription))]
        [RequiredArgument]
        public InArgument<int> FontSize { get; set; }

        protected override void ExecuteDoWork(ActivityContext context, FormatSlideContentDescriptor descriptor)
        {
            // FontSize is not range-checked here. A zero or negative size goes into the model
            // unchanged, and any rejection is left to ChangeFontSize.
            var fontSize = FontSize.Get(context);

            // Appending the model only queues the change. The font size is applied when the parent
            // runs its models.
            descriptor.Modifications.Add(new FontSizeModificationModel(fontSize));
        }

        protected override void ValidateArguments(ActivityContext context)
        {
            // No need to validate the arguments
        }
    }

    public class ChangeShapeNameSlideContentModification : FormatSlideContentModification
    {
        /// <summary>
        /// Gets or sets the new shape name that will replace the old one.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FormatSlideContent_NewShapeNameDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FormatSlideContent_NewShapeNameDescription))]
        [RequiredArgument]
        public InArgument<string> NewShapeName { get; set; }

        protected override void ExecuteDoWork(ActivityContext context, FormatSlideContentDescriptor descriptor)
        {
            // A null or empty new name throws with the resource message before anything is
            // appended, so a failing child leaves no entry in the descriptor.
            var shapeName =
                ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(
                    NewShapeName,
                    context,
                    UiPath_Presentations_Activities.FormatSlideContent_ShapeNameError);

            // The rename takes effect when the parent applies the models. Models appended after
            // this one still target the parent's original shape name.
            descriptor.Modifications.Add(new ChangeShapeNameModel(shapeName));
        }

        protected override void ValidateArguments(ActivityContext context)
        {
            // No need to validate the arguments
        }
    }
}
