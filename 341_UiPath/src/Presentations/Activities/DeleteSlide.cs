/*
 * Removes one slide from an open presentation as an asynchronous workflow activity. The
 * constructor registers a scope constraint. ExecuteAsync resolves the presentation handle and a
 * deletion position that must pass the positive-integer check, then deletes the slide on a
 * background task through the static DeleteSlideInternal, which forwards to the presentation's
 * slide operations. Nothing is written back, so the completion callback is empty.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Deletes a slide identified by its index
    /// </summary>
    public class DeleteSlide : AsyncTaskCodeActivity
    {
        /// <summary>
        /// Gets or sets an existing presentation handle.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.DeleteSlide_PresentationDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.DeleteSlide_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Gets or sets the delete position of the slide.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.DeleteSlide_DeletePositionDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.DeleteSlide_DeletePositionDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> DeletePosition { get; set; }

        /// <summary>
        /// The public constructor used by the designer chains to the internal one with a default
        /// ConstraintsService, so another IConstraintsService can be supplied without changing the
        /// activity.
        /// </summary>
        public DeleteSlide() : this(new ConstraintsService())
        {
        }

        internal DeleteSlide(IConstraintsService constraintsService)
        {
            // The constraint from the service goes into the activity's Constraints collection,
            // which workflow validation evaluates before the activity runs.
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
            AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // All argument values are read here, before Task.Run, so the background work gets
            // plain values and never touches the activity context.
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();
            // A zero or negative position throws with the resource message, and the presentation
            // is left untouched.
            var deletePosition = ActivityArgumentHelper.GetPositiveIntegerOrThrow(
                DeletePosition,
                context,
                UiPath_Presentations_Activities.DeleteSlide_PositionGreaterThanZero);

            // The token only cancels the task if it has not started yet; a deletion already
            // running is not interrupted.
            await Task.Run(() => DeleteSlideInternal(presentation, deletePosition), cancellationToken);

            // The activity has no output, so the completion callback does nothing.
            return _ => { };
        }

        /// <summary>
        /// Static and internal, so the deletion can be called with an IPresentation alone, without
        /// building an activity context.
        /// </summary>
        internal static void DeleteSlideInternal(IPresentation presentation, int deletePosition) =>
            presentation.SlideOperations.DeleteSlide(deletePosition);
    }
}
