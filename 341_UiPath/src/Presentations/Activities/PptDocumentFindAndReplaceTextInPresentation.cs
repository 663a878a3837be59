/*
 * Activity that replaces occurrences of a search string across a presentation and reports how many
 * were replaced. ExecuteAsync validates the search text and defaults the replacement to empty. It
 * resolves the file path from FilePath or PathResource, and rejects whole-word searches that
 * contain non-alphanumeric characters before opening the file. The replacement runs on a worker
 * thread through ReplaceTextInPresentationInternal, which forwards every option to
 * IPptOpenXmlDocument.ReplaceTextInPresentation. The returned count is kept in a local and written
 * to NumberOfReplacements by the resume callback.
 */
using System;
using System.Activities;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.ConnectionService;
using UiPath.Shared.Activities.ConnectionService.Contracts;
using UiPath.Platform.ResourceHandling;

namespace UiPath.Presentations.Activities
{
    public class PptDocumentFindAndReplaceTextInPresentation : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FindAndReplaceTextInPresentation_PresentationDisplayName")]
        [LocalizedDescription("FindAndReplaceTextInPresentation_PresentationDescription")]
        [RequiredArgument]
        [OverloadGroup("File")]
        public InArgument<string> FilePath { get; set; }

        [LocalizedCategory("File")]
        [LocalizedDisplayName("File")]
        [OverloadGroup("PathResource")]
        [RequiredArgument]
        public InArgument<IResource> PathResource { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FindAndReplaceTextInPresentation_SearchForDisplayName")]
        [LocalizedDescription("FindAndReplaceTextInPresentation_SearchForDescription")]
        [RequiredArgument]
        public InArgument<string> SearchFor { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FindAndReplaceTextInPresentation_ReplaceWithDisplayName")]
        [LocalizedDescription("FindAndReplaceTextInPresentation_ReplaceWithDescription")]
        public InArgument<string> ReplaceWith { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FindAndReplaceTextInPresentation_MatchCaseDisplayName")]
        [LocalizedDescription("FindAndReplaceTextInPresentation_MatchCaseDescription")]
        public bool MatchCase { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FindAndReplaceTextInPresentation_WholeWordsOnlyDisplayName")]
        [LocalizedDescription("FindAndReplaceTextInPresentation_WholeWordsOnlyDescription")]
        public bool WholeWordsOnly { get; set; }

        /// <summary>
        /// Defaults to true. The flag is passed through unchanged, so what a false value limits is
        /// decided by ReplaceTextInPresentation.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("Activity_FindAndReplaceTextInPresentation_Property_ReplaceAll_Name")]
        [LocalizedDescription("Activity_FindAndReplaceTextInPresentation_ReplaceAll_Description")]
        public bool ReplaceAll { get; set; } = true;

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("FindAndReplaceTextInPresentation_NumberOfReplacementsDisplayName")]
        [LocalizedDescription("FindAndReplaceTextInPresentation_NumberOfReplacementsDescription")]
        public OutArgument<int> NumberOfReplacements { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // A null or empty search string throws with the SearchForCannotBeEmpty message before
            // the file path is resolved.
            var oldText = SearchFor.GetNotNullOrEmptyOrThrow(context, UiPath_Presentations_Activities.FindAndReplaceTextInPresentation_SearchForCannotBeEmpty);
            // ReplaceWith may be left unset or empty, in which case the matched text is removed.
            var newText = ReplaceWith.Get(context) ?? string.Empty;
            var presentation = FilePath.Get(context);
            var presentationResource = PathResource.Get(context);
            if (presentation == null)
            {
                var localResource = presentationResource?.ToLocalResource();
                await localResource?.ResolveAsync(false, cancellationToken);
                presentation = localResource?.LocalPath;
            }
            // Both closures capture this local: the worker lambda assigns it and the resume
            // callback reads it afterwards.
            var result = 0;
            // Checked before the file is opened, so an unsupported search fails without touching
            // the presentation.
            if (WholeWordsOnly)
            {
                // Any character that is not a letter or digit makes whole-word mode throw. For
                // example, the space in "annual report" or the hyphen in "e-mail" fails, while
                // "Q3" passes.
                if (oldText.Any(p => !Char.IsLetterOrDigit(p)))
                {
                    throw new PptOpenXmlException(UiPath_Presentations_Activities.Exception_WholeWordsOnlyNotSupportedWithNonAlphanumericCharacters);
                }
            }
            await Task.Run(
                () =>
                {
                    // The document is created and disposed on the worker thread, around the single
                    // replacement call.
                    using (var pptOpenXmlDocument = new PptOpenXmlDocument(presentation))
                    {
                        result = ReplaceTextInPresentationInternal(pptOpenXmlDocument, oldText, newText, MatchCase, WholeWordsOnly, ReplaceAll);
                    }
                },
                cancellationToken);

            // The output argument is set in the resume callback, after the awaited work has
            // finished, using the count captured from the worker.
            return resumeContext =>
            {
                NumberOfReplacements.SetArgumentResult(resumeContext, result);
            };
        }

        /// <summary>
        /// Pass-through to the document that works with any IPptOpenXmlDocument. It returns
        /// whatever replacement count the document reports.
        /// </summary>
        internal static int ReplaceTextInPresentationInternal(IPptOpenXmlDocument presentation, string oldText, string newText,
                                                                    bool matchCase, bool wholeWordsOnly, bool replaceAll)
        {
            var numberOfReplacements = presentation.ReplaceTextInPresentation(
                oldText, newText, matchCase, wholeWordsOnly, replaceAll);
            return numberOfReplacements;
        }
    }
}
