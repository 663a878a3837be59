/*
 * Inserts a new slide built from a named slide master and layout into a presentation file opened
 * through PptOpenXmlDocument, and reports the position where the slide ended up. CacheMetadata
 * rejects a SpecifiedIndex insert that has no InsertPosition at design time. ExecuteAsync then
 * checks the names, turns InsertType into a nullable index with ComputeSlideInsertionIndex, and
 * performs the insert on a thread-pool task. The resulting position is kept in a local and written
 * to InsertedAtPosition only in the returned callback.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    [ToolboxItemFilter("Development")]
    public class PptDocumentInsertSlide : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_PresentationDescription))]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_LayoutNameDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_LayoutNameDescription))]
        [MetadataInfo(Key = "RealType", Value = "LayoutType")]
        [MetadataInfo(Key = "DependsOn", Type = "SlideMasterType", Value = "SlideMasterName")]
        [RequiredArgument]
        public InArgument<string> LayoutName { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_SlideMasterNameDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_SlideMasterNameDescription))]
        [MetadataInfo(Key = "RealType", Value = "SlideMasterType")]
        [RequiredArgument]
        public InArgument<string> SlideMasterName { get; set; } = PowerPointConstants.DefaultSlideMasterPlaceHolder;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertAtDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_InsertAtDescription))]
        [RequiredArgument]
        public InsertPositionType InsertType { get; set; } = InsertPositionType.End;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertPositionDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_InsertPositionDescription))]
        public InArgument<int> InsertPosition { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertedAtPositionDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertSlide_InsertedAtPositionDescription))]
        public OutArgument<int> InsertedAtPosition { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the presence of an expression is checked here; its value is validated at run
            // time by the positive-integer check in ExecuteAsync.
            if (InsertType == InsertPositionType.SpecifiedIndex && InsertPosition?.Expression == null)
            {
                metadata.AddValidationError(Resources.InsertSlide_NeedsInsertPosition);
            }
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // The file path is taken as given, with no null or empty check before the document is
            // opened.
            var presentation = context.GetValue(FilePath);
            var slideMasterName = ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(SlideMasterName, context, Resources.InsertSlide_SlideMasterNeeded);
            var layoutName = ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(LayoutName, context, Resources.InsertSlide_LayoutNameNeeded);
            // The 0 used for Beginning and End is a placeholder that ComputeSlideInsertionIndex
            // replaces at once, so it never reaches the insert.
            int? position = InsertType switch
            {
                InsertPositionType.SpecifiedIndex => ActivityArgumentHelper.GetPositiveIntegerOrThrow(InsertPosition, context, Resources.InsertSlide_PositionGreaterThanZero),
                _ => 0,
            };
            position = ComputeSlideInsertionIndex(InsertType, position);

            var resultPosition = 0;
            await Task.Run(() =>
            {
                // The document is opened and disposed inside the background task, so it lives only
                // for the single insert.
                using var presentationDoc = new PptOpenXmlDocument(presentation);
                resultPosition = InsertSlideInternal(presentationDoc, slideMasterName, layoutName, position);

            }, cancellationToken);
            return (AsyncCodeActivityContext resumeContext) =>
            {
                // Runs after the background task has finished, so resultPosition already holds the
                // inserted slide's position.
                ActivityArgumentHelper.SetArgumentResult(InsertedAtPosition, resumeContext, resultPosition);
            };
        }

        /// <summary>
        /// Maps the insert mode to an index: SpecifiedIndex keeps the given value (for example 3
        /// stays 3), Beginning gives 1, and End gives null, which InsertSlide receives as the
        /// index. Any other enum value throws ArgumentException.
        /// </summary>
        internal static int? ComputeSlideInsertionIndex(InsertPositionType insertPositionType, int? position = 1)
        {
            return insertPositionType switch
            {
                InsertPositionType.SpecifiedIndex => position,
                InsertPositionType.Beginning => 1,
                InsertPositionType.End => null,
                _ => throw new ArgumentException($"Type {insertPositionType} is not supported.")
            };
        }

        /// <summary>
        /// Returns the SlidePosition reported by the inserted slide rather than the requested
        /// index, which matters for End, where the request is null.
        /// </summary>
        internal static int InsertSlideInternal(IPptOpenXmlDocument presentation, string slideMastername, string layoutName, int? slideIndex = 1)
        {

            return presentation.InsertSlide(slideIndex, slideMastername, layoutName).SlidePosition;
        }
    }
}
