/*
 * Copies one slide from a source presentation into a destination presentation and, when Move is
 * set, deletes the original afterwards. ExecuteAsync reads and null-checks both presentation
 * handles and both slide indexes, then runs CopyPasteSlideInternal on a thread-pool task; the
 * returned callback sets no outputs. The destination pulls the slide from the source's Location,
 * so the deletion that follows is the only step issued against the source presentation itself.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    public class CopyPasteSlide : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.CopyPasteSlide_SourcePresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.CopyPasteSlide_SourcePresentationDescription))]
        [RequiredArgument]
        public InArgument<IPresentationQuickHandle> SourcePresentation { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.CopyPasteSlide_SlideToCopyDisplayName))]
        [LocalizedDescription(nameof(Resources.CopyPasteSlide_SlideToCopyDescription))]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        [MetadataInfo(Key = "DependsOn", Value = "SourcePresentation", Type = "PresentationType")]
        [RequiredArgument]
        public InArgument<int> SlideToCopy { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.CopyPasteSlide_DestinationPresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.CopyPasteSlide_DestinationPresentationDescription))]
        [RequiredArgument]
        public InArgument<IPresentationQuickHandle> DestinationPresentation { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.CopyPasteSlide_WhereToInsertDisplayName))]
        [LocalizedDescription(nameof(Resources.CopyPasteSlide_WhereToInsertDescription))]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        [MetadataInfo(Key = "DependsOn", Value = "DestinationPresentation", Type = "PresentationType")]
        [RequiredArgument]
        public InArgument<int> WhereToInsert { get; set; }

        /// <summary>
        /// A plain bool rather than an argument, so it is fixed when the workflow is designed and
        /// read directly inside the background task.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.CopyPasteSlide_MoveDisplayName))]
        [LocalizedDescription(nameof(Resources.CopyPasteSlide_MoveDescription))]
        public bool Move { get; set; }

        public CopyPasteSlide() : this(new ConstraintsService())
        {            
        }

        internal CopyPasteSlide(IConstraintsService constraintsService)
        {
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var sourcePresentation = ActivityArgumentHelper
                .GetNotNullOrThrow(SourcePresentation, context, Resources.CopyPasteSlide_SourceIsInvalid).AsInternal().GetPresentation();
            var destinationPresentation = ActivityArgumentHelper
                .GetNotNullOrThrow(DestinationPresentation, context, Resources.CopyPasteSlide_DestinationIsInvalid).AsInternal().GetPresentation();
            // Both indexes go through the same null check as the handles before any work starts,
            // and they are not range-checked here.
            var sourceSlide = ActivityArgumentHelper.GetNotNullOrThrow(SlideToCopy, context, Resources.CopyPasteSlide_InvalidSourceSlideIndex);
            var destIndex = ActivityArgumentHelper.GetNotNullOrThrow(WhereToInsert, context, Resources.CopyPasteSlide_InvalidDestinationSlideIndex);

            await Task.Run(() => 
            {
                CopyPasteSlideInternal(sourcePresentation, destinationPresentation, sourceSlide, destIndex, Move);
            }, cancellationToken);

            return _ =>
            {
                // Nothing to set here
            };
        }

        internal static void CopyPasteSlideInternal(IPresentation sourcePresentation, IPresentation destinationPresentation, int sourceSlideIndex,
            int destinationSlideIndex, bool move = false)
        {
            // Passing sourceSlideIndex as both the start and the end of the range copies exactly
            // one slide.
            destinationPresentation.SlideOperations.CopySlides(destinationSlideIndex, sourcePresentation.Location, sourceSlideIndex, sourceSlideIndex);

            // The delete has to come after the copy, because the copy reads the slide from the
            // source location.
            if (move)
            {
                var slideIndexToDelete = sourceSlideIndex;
                // When both handles share a Location they are the same file, and inserting the
                // copy ahead of the original pushes the original down one place. Example: moving
                // slide 5 to position 2 in one file leaves the original at 6, so slide 6 is
                // deleted; moving slide 2 to position 5 deletes slide 2 as given.
                if (destinationPresentation.Location == sourcePresentation.Location && destinationSlideIndex < sourceSlideIndex)
                {
                    slideIndexToDelete += 1;
                }

                sourcePresentation.SlideOperations.DeleteSlide(slideIndexToDelete);
            }
        }
    }
}
