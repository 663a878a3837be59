/*
 * Processes a source document file against one or more definition files with the engine from the
 * enclosing Scope and returns the resulting document. The source path and every definition file
 * are checked before the engine call is scheduled on a worker thread. A missing file therefore
 * fails at once with its path in the message. GetField, GetTable, ExportDocument and
 * ValidateDocument take the returned document as input.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IntelligentOCR.FC;

namespace UiPath.IntelligentOCR.Activities.FC
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ProcessDocumentNameDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ProcessDocumentDescription))]
    public class ProcessDocument : FCActivity<FCDocument>
    {
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DefinitionFilesNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.DefinitionFilesDescription))]
        public InArgument<IEnumerable<string>> DefinitionFiles { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.SourceDocumentDescription))]
        public InArgument<string> Document { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ResultNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ProcessResultDescription))]
        public OutArgument<FCDocument> Result { get; set; }

        protected override Task<FCDocument> ExecuteAsync(AsyncCodeActivityContext context, FCInstance engine, CancellationToken ct)
        {
            string inputDocument = Document.Get(context);

            // An empty or whitespace path gets the generic message. A non-blank path that does not
            // exist gets the message naming it.
            if (string.IsNullOrWhiteSpace(inputDocument))
            {
                throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.InvalidInputDocumentException);
            }
            if (!File.Exists(inputDocument))
            {
                throw new ArgumentException(string.Format(Properties.UiPath_IntelligentOCR_Activities.InputDocumentNotFoundException, inputDocument));
            }

            IEnumerable<string> templates = DefinitionFiles.Get(context);

            // Definition files are mandatory here: a null or empty list throws. ClassifyDocument,
            // by contrast, accepts a classifier file in their place.
            if (templates == null || templates.Count() <= 0)
            {
                throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.NoTemplatesException);
            }

            // Files are checked in list order. With files a, b and c where b is missing, the
            // exception names b and c is never checked.
            foreach (var template in templates)
            {
                if (!File.Exists(template))
                {
                    throw new ArgumentException(string.Format(Properties.UiPath_IntelligentOCR_Activities.DefinitionNotFoundException, template));
                }
            }

            // The sequence is enumerated by Count, by the loop above and again by the engine, so a
            // lazily built sequence is evaluated each time.
            return Task.Run(() =>
            {
                FCDocument result = engine.ProcessDocument(inputDocument, templates, ct);
                return result;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, FCDocument result)
        {
            Result.Set(context, result);
        }
    }
}
