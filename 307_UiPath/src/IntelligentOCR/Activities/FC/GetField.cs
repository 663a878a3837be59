/*
 * Looks up one field of a processed document through the engine from the enclosing Scope and
 * returns it in Result. The field is chosen by a short name or a full name. Both values are passed
 * on, and the engine works out which to use. The document and name checks run before the worker
 * task starts, so invalid input fails at once rather than inside the task.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IntelligentOCR.FC;

namespace UiPath.IntelligentOCR.Activities.FC
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.GetFieldNameDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.GetFieldDescription))]
    public class GetField : FCActivity<FCField>
    {
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.InputDocumentDescription))]
        public InArgument<FCDocument> Document { get; set; }

        /// <summary>
        /// Name and FullName are in separate overload groups, so a workflow supplies one of the
        /// two.
        /// </summary>
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [OverloadGroup("Field name")]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.FieldNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.FieldNameDescription))]
        public InArgument<string> Name { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [OverloadGroup("Full field name")]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.FieldFullNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.FieldFullNameDescription))]
        public InArgument<string> FullName { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ResultNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.FieldResultDescription))]
        public OutArgument<FCField> Result { get; set; }

        protected override Task<FCField> ExecuteAsync(AsyncCodeActivityContext context, FCInstance engine, CancellationToken ct)
        {
            FCDocument document = Document.Get(context);
            string fieldName = Name.Get(context);
            string fieldFullName = FullName.Get(context);

            // A null document gets the same message used for invalid input documents in the other
            // activities.
            if (document == null)
            {
                throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.InvalidInputDocumentException);
            }

            // Throws only when both names are null or empty. For example, Name "Total" with
            // FullName null passes, and both values go to the engine. Because IsNullOrEmpty is
            // used, a whitespace-only name also passes.
            if (string.IsNullOrEmpty(fieldName) && string.IsNullOrEmpty(fieldFullName))
            {
                throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.FieldNameException);
            }

            // The lookup runs on a pool thread. An exception there faults the task and is rethrown
            // from the base EndExecute.
            return Task.Run(() =>
            {
                var field = engine.GetField(document, fieldName, fieldFullName, ct);
                return field;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, FCField result)
        {
            Result.Set(context, result);
        }
    }
}
