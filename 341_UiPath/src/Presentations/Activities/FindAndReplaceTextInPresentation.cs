/*
 * Replaces occurrences of a search string in an open presentation and reports how many
 * replacements were made. ExecuteAsync reads the presentation, a search string that must not be
 * null or empty, and an optional replacement. It runs CheckParams, which rejects whole-word
 * searches containing anything other than letters or digits, then performs the replacement on a
 * background task through ReplaceTextInternal. The count is captured in a local variable and
 * written to NumberOfReplacements in the completion callback. MatchCase, WholeWordsOnly and
 * ReplaceAll are plain properties rather than arguments, so their values are fixed when the
 * workflow is designed.
 */
using System;
using System.Activities;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities
{
    public class FindAndReplaceTextInPresentation : AsyncTaskCodeActivity
    {
        /// <summary>
        /// Gets or sets an existing presentation handle.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_PresentationDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Gets or sets the text that's being replaced.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_SearchForDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_SearchForDescription))]
        [RequiredArgument]
        public InArgument<string> SearchFor { get; set; }

        /// <summary>
        /// Gets or sets the text that will replace old one.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_ReplaceWithDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_ReplaceWithDescription))]
        public InArgument<string> ReplaceWith { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the search for text will be case sensitive.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_MatchCaseDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_MatchCaseDescription))]
        public bool MatchCase { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether only a complete match should be searched.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_WholeWordsOnlyDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_WholeWordsOnlyDescription))]
        public bool WholeWordsOnly { get; set; }

        /// <summary>
        /// Determines whether all matches or only the first one must be replaced.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.Activity_FindAndReplaceTextInPresentation_Property_ReplaceAll_Name))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.Activity_FindAndReplaceTextInPresentation_ReplaceAll_Description))]
        public bool ReplaceAll { get; set; } = true;

        /// <summary>
        /// Gets or sets the number of items that matched the search criteria.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Output))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_NumberOfReplacementsDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_NumberOfReplacementsDescription))]
        public OutArgument<int> NumberOfReplacements { get; set; }

        /// <summary>
        /// Chains to the internal constructor with a default ConstraintsService; the internal
        /// constructor accepts any IConstraintsService.
        /// </summary>
        public FindAndReplaceTextInPresentation() : this(new ConstraintsService())
        {
        }

        internal FindAndReplaceTextInPresentation(IConstraintsService constraintsService)
        {
            // Adds the scope constraint from the service, so workflow validation checks where the
            // activity is placed.
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
            AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // The handle is unwrapped to the internal presentation on the calling thread, before
            // any background work starts.
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();

            // A null or empty search string throws here with the resource message, before
            // CheckParams runs or the presentation is touched.
            var oldText = ActivityArgumentHelper.GetNotNullOrEmptyOrThrow(
                SearchFor,
                context,
                UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_SearchForCannotBeEmpty);
            // The replacement may be null or empty and is passed on unchanged.
            var newText = ReplaceWith.Get(context); // New text can be empty

            // The lambda captures this local. The background task assigns it, and the callback
            // reads it only after the awaited task has finished.
            var numberOfReplacements = 0;

            // Checked before Task.Run, so an unsupported combination fails without modifying any
            // slide.
            CheckParams(oldText, WholeWordsOnly);

            await Task.Run(() =>
            {
                // ReplaceAll defaults to true. When it is false, the count reflects a single
                // replacement at most, if the slide operations honour the flag.
                numberOfReplacements = ReplaceTextInternal(presentation, oldText, newText, MatchCase, WholeWordsOnly, ReplaceAll);
            }, cancellationToken);

            // The output is assigned in the callback rather than in the background task, because
            // the callback is given a context it can use to set arguments.
            return resumeContext =>
            {
                ActivityArgumentHelper.SetArgumentResult(NumberOfReplacements, resumeContext, numberOfReplacements);
            };
        }

        /// <summary>
        /// With wholeWordsOnly false, no check is made. With it true, every character must satisfy
        /// char.IsLetterOrDigit. "Q3" passes, but "foo-bar" and "two words" both throw, because '-'
        /// and the space are not letters or digits.
        /// </summary>
        internal static void CheckParams(string oldText, bool wholeWordsOnly)
        {
            if (wholeWordsOnly && oldText.Any(c => !char.IsLetterOrDigit(c)))
            {
                throw new PowerPointException(UiPath_Presentations_Activities.Exception_WholeWordsOnlyNotSupportedWithNonAlphanumericCharacters);
            }
        }

        /// <summary>
        /// Passes every flag straight to SlideOperations.ReplaceText and returns the replacement
        /// count it reports.
        /// </summary>
        internal static int ReplaceTextInternal(IPresentation presentation, string oldText, string newText,
            bool matchCase, bool wholeWordsOnly, bool replaceAll) =>
            presentation.SlideOperations.ReplaceText(oldText, newText, matchCase, wholeWordsOnly, replaceAll);
    }
}
