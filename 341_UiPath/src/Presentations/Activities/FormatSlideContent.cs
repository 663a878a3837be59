/*
 * Applies a list of formatting changes to one named shape on one slide. It is a parent activity:
 * each child activity (a FormatSlideContentModification subclass) appends a model to the shared
 * FormatSlideContentDescriptor. ExecuteDoWork then validates the presentation, slide index and
 * shape name, and applies every collected model through FormatSlideContentInternal. The children
 * must run before this ExecuteDoWork, because it only reads what they added to the descriptor.
 */
using System.Activities;
using System.Collections.Generic;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities
{
    public class FormatSlideContent : BaseParentActivityWithDescriptor<FormatSlideContentModification, FormatSlideContentDescriptor>
    {
        /// <summary>
        /// Gets or sets an existing presentation handle.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FormatSlideContent_PresentationName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FormatSlideContent_PresentationNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Gets or sets the index of the slide
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FormatSlideContent_SlideIndexDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FormatSlideContent_SlideIndexDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> SlideIndex { get; set; }

        /// <summary>
        /// Gets or sets the name of the shape which on the slide that we would like to format.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FormatSlideContent_ShapeNameDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FormatSlideContent_ShapeNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "AnyShapeObjectAndTables")]
        [MetadataInfo(Key = "DependsOn", Value = nameof(SlideIndex), Type = "SlideType")]
        public InArgument<string> ShapeName { get; set; }

        public FormatSlideContent() : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// Adds the scope constraint from the injected service; the public constructor supplies a
        /// default ConstraintsService.
        /// </summary>
        internal FormatSlideContent(IConstraintsService constraintsService) : base(true)
        {
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected override string DoDisplayName => UiPath_Presentations_Activities.Do;

        protected override string NoChildActivitiesFoundError => UiPath_Presentations_Activities.NoChildActivitiesFound;

        /// <summary>
        /// Runs synchronously. Unlike the task-based activities, the formatting happens on the
        /// workflow's own thread.
        /// </summary>
        protected override void ExecuteDoWork(ActivityContext context, FormatSlideContentDescriptor descriptor)
        {
            // Unlike the other activities, this one null-checks the presentation handle explicitly
            // and throws with a resource message.
            var presentation =
                ActivityArgumentHelper.GetNotNullOrThrow(
                    Presentation,
                    context,
                    UiPath_Presentations_Activities.FormatSlideContent_SourceIsInvalid);
            // The slide index must be positive, otherwise the resource message is thrown.
            var slideIndex = ActivityArgumentHelper.GetPositiveIntegerOrThrow(
                SlideIndex,
                context,
                UiPath_Presentations_Activities.FormatSlideContent_SlideIndexGreaterThanZero);
            // A null or empty shape name throws before any modification is applied.
            var shapeName = ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(
                ShapeName,
                context,
                UiPath_Presentations_Activities.FormatSlideContent_ShapeNameShouldNotBeEmpty);

            // The descriptor's list is passed as is. If it is empty, nothing changes on the slide.
            FormatSlideContentInternal(
                presentation.AsInternal()
                    .GetPresentation(),
                slideIndex,
                shapeName,
                descriptor.Modifications);
        }

        /// <summary>
        /// Left empty because ExecuteDoWork validates the arguments itself.
        /// </summary>
        protected override void ValidateArguments(ActivityContext context)
        {
            // No need to validate the arguments
        }

        /// <summary>
        /// Models are applied one by one in list order, which is the order the children added them.
        /// Every model receives the same shapeName, so if one model renames the shape, the models
        /// after it are still given the original name. If a model throws, the models before it have
        /// already been applied and the rest are skipped.
        /// </summary>
        internal static void FormatSlideContentInternal(IPresentation presentation, int slideIndex, string shapeName, List<IFormatSlideModicationModel> modifications)
        {
            modifications.ForEach(modification => { modification.Apply(presentation, slideIndex, shapeName); });
        }
    }
}
