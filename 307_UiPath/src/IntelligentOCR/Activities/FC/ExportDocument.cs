/*
 * Writes a processed document to disk in the chosen format. It passes the document, format, path
 * and name to the engine from the enclosing Scope on a worker thread. The activity runs no
 * argument checks of its own, so null or empty inputs reach the engine unchanged. The task's true
 * result only signals completion, and SetResult discards it because the activity has no output
 * argument.
 */
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IntelligentOCR.FC;

namespace UiPath.IntelligentOCR.Activities.FC
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ExportDocumentNameDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ExportDocumentDescription))]
    public class ExportDocument : FCActivity<bool>
    {
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.InputDocumentDescription))]
        public InArgument<FCDocument> Document { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.FormatNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ExportFormatDescription))]
        public ExportFormat Format { get; set; } = ExportFormat.JSON;

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ExportPathNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ExportPathDescription))]
        public InArgument<string> Path { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ExportNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ExportNameDescription))]
        public InArgument<string> Name { get; set; }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, FCInstance engine, CancellationToken ct)
        {
            FCDocument document = Document.Get(context);
            // The format is copied to a local along with the other inputs so the worker lambda
            // captures values, not the activity.
            ExportFormat format = Format;
            string path = Path.Get(context);
            string name = Name.Get(context);

            return Task.Run(() =>
            {
                engine.ExportDocument(document, format, path, name, ct);
                return true;
            });
        }

        /// <summary>
        /// There is nothing to write back. An exception from the export has already been rethrown
        /// in the base EndExecute before this is reached.
        /// </summary>
        protected override void SetResult(AsyncCodeActivityContext context, bool result) { }
    }
}
