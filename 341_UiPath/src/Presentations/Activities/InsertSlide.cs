/*
 * Workflow activity that adds a slide built from a named slide master and layout to an open
 * presentation, and reports the 1-based position it was inserted at. ExecuteAsync reads and checks
 * the arguments on the workflow thread and resolves the target position with
 * ComputeSlideInsertionIndex. It then runs the insertion through InsertSlideInternal on a
 * thread-pool task. The resolved position is written to InsertedAtPosition only in the callback
 * returned after that task, because outputs are set through the resume context. CacheMetadata adds
 * a design-time error when the index mode is chosen but no position is bound.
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
    public class InsertSlide : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// The default is PowerPointConstants.DefaultSlideMasterPlaceHolder, so the argument is
        /// filled until the user changes it. LayoutName has no default, and its DependsOn metadata
        /// ties it to the master chosen here.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_SlideMasterNameDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_SlideMasterNameDescription))]
        [MetadataInfo(Key = "RealType", Value = "SlideMasterType")]
        [RequiredArgument]
        public InArgument<string> SlideMasterName { get; set; } = PowerPointConstants.DefaultSlideMasterPlaceHolder;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_LayoutNameDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_LayoutNameDescription))]
        [MetadataInfo(Key = "RealType", Value = "LayoutType")]
        [MetadataInfo(Key = "DependsOn", Value = "SlideMasterName", Type = "SlideMasterType")]
        [RequiredArgument]
        public InArgument<string> LayoutName { get; set; }

        /// <summary>
        /// Defaults to End. InsertPosition is read only when this is SpecifiedIndex.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertAtDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_InsertAtDescription))]
        [RequiredArgument]
        public InsertPositionType InsertType { get; set; } = InsertPositionType.End;

        /// <summary>
        /// Not marked required; CacheMetadata demands it only in SpecifiedIndex mode.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertPositionDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_InsertPositionDescription))]
        public InArgument<int> InsertPosition { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertedAtPositionDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_InsertedAtPositionDescription))]
        public OutArgument<int> InsertedAtPosition { get; set; }

        public InsertSlide() : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// The public constructor passes a new ConstraintsService here, and this overload lets
        /// another service be supplied. Either way the presentation-scope constraint is added.
        /// </summary>
        internal InsertSlide(IConstraintsService constraintsService) : base()
        {
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if (InsertType == InsertPositionType.SpecifiedIndex)
            {
                // Only checks that an expression is bound, not its value. A value of zero or less
                // is caught at run time by GetPositiveIntegerOrThrow.
                if (InsertPosition?.Expression == null)
                {
                    metadata.AddValidationError(Resources.InsertSlide_NeedsInsertPosition);
                }
            }
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();
            var slideMasterName = SlideMasterName.GetNotNullOrEmptyOrThrow(context, Resources.InsertSlide_SlideMasterNeeded);
            var layoutName = LayoutName.GetNotNullOrEmptyOrThrow(context, Resources.InsertSlide_LayoutNameNeeded);
            // For Beginning and End the placeholder 1 is passed on, and ComputeSlideInsertionIndex
            // replaces it.
            var insertPosition = InsertType == InsertPositionType.SpecifiedIndex ? InsertPosition.GetPositiveIntegerOrThrow(context, Resources.InsertSlide_PositionGreaterThanZero) : 1;
            // Example: with 5 slides and End, the result is 6. With SpecifiedIndex and 3, it stays
            // 3.
            insertPosition = ComputeSlideInsertionIndex(presentation, InsertType, insertPosition);
            // The token only stops the task if cancellation comes before it starts; a running
            // insertion is not interrupted.
            await Task.Run(() => InsertSlideInternal(presentation, slideMasterName, layoutName, insertPosition), cancellationToken);
            return (resumeContext) =>
            {
                InsertedAtPosition.SetArgumentResult(resumeContext, insertPosition);
            };
        }

        /// <summary>
        /// SpecifiedIndex returns the given value unchanged, with no check against the slide count
        /// here. Beginning is always 1, and End is one past the current count. Any other enum value
        /// throws ArgumentException.
        /// </summary>
        internal static int ComputeSlideInsertionIndex(IPresentation presentation, InsertPositionType insertPositionType, int insertPosition = 1)
        {
            return insertPositionType switch
            {
                InsertPositionType.SpecifiedIndex => insertPosition,
                InsertPositionType.Beginning => 1,
                InsertPositionType.End => presentation.NumberOfSlides + 1,
                _ => throw new ArgumentException($"Type {insertPositionType} is not supported."),
            };
        }

        internal static void InsertSlideInternal(IPresentation presentation, string slideMasterName, string layoutName, int insertPosition = 1)
        {
            presentation.SlideOperations.InsertSlideWithLayout(slideMasterName, layoutName, insertPosition);
        }
    }
}
