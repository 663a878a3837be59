/*
 * Passes a processed document to the engine's validation step and returns the document the engine
 * gives back. It is a synchronous CodeActivity, so the workflow thread waits until validation
 * ends. It finds the engine through the data context in the same way as the FCActivity-based
 * activities.
 */
using System.Activities;
using System.Threading;
using UiPath.Shared.Activities;
using UiPath.IntelligentOCR.FC;

namespace UiPath.IntelligentOCR.Activities.FC
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ValidateDocumentNameDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ValidateDocumentDescription))]
    public class ValidateDocument : CodeActivity
    {
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ValidateDocumentPropertyDescription))]
        public InArgument<FCDocument> Document { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ResultNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ValidateResultDescription))]
        public OutArgument<FCDocument> Result { get; set; }

        public ValidateDocument()
        {
            // Applies the same parent check as FCActivity, so placing this activity outside a
            // Scope is a validation error.
            Constraints.Add(ActivityConstraints.HasParentType<ValidateDocument, Scope>(string.Format(Properties.UiPath_IntelligentOCR_Activities.ValidateParentError, typeof(Scope).Name)));
        }

        protected override void Execute(CodeActivityContext context)
        {
            FCInstance instance = context.DataContext.GetProperties()[Scope.FlexiCaptureScopePropertyTag].GetValue(context.DataContext) as FCInstance;

            FCDocument document = Document.Get(context);
            // Runs on the workflow thread with CancellationToken.None, so the call cannot be
            // cancelled while it runs.
            FCDocument result = instance.ValidateDocument(document, CancellationToken.None);

            Result.Set(context, result);
        }
    }
}
