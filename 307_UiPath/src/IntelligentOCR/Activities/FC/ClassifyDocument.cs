/*
 * Checks a source document path and either a list of definition files or a classifier file, then
 * has the engine from the enclosing Scope classify the document on a worker thread and writes the
 * returned string to Result. Every check runs synchronously inside ExecuteAsync, so a bad path
 * throws before any task starts. The base class hands the finished string back through SetResult.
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
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ClassifyDocumentNameDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ClassifyDocumentDescription))]
    public class ClassifyDocument : FCActivity<string>
    {
        /// <summary>
        /// This argument and ClassifierFile sit in different overload groups, so a workflow can
        /// bind either one.
        /// </summary>
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [OverloadGroup("Input Definition")]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DefinitionFilesNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.DefinitionFilesDescription))]
        public InArgument<IEnumerable<string>> DefinitionFiles { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [OverloadGroup("Input Classifier")]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ClassifierFileNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ClassifierFileDescription))]
        public InArgument<string> ClassifierFile { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.SourceDocumentNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.SourceDocumentDescription))]
        public InArgument<string> SourceDocument { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ResultNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.ClassifyResultDescription))]
        public OutArgument<string> Result { get; set; }

        protected override Task<string> ExecuteAsync(AsyncCodeActivityContext context, FCInstance engine, CancellationToken ct)
        {
            string inputDocument = SourceDocument.Get(context);

            // Blank or whitespace-only paths get a generic message. Only a non-blank path reaches
            // the existence check, whose message names the path.
            if (string.IsNullOrWhiteSpace(inputDocument))
            {
                throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.InvalidInputDocumentException);
            }
            if (!File.Exists(inputDocument))
            {
                throw new ArgumentException(string.Format(Properties.UiPath_IntelligentOCR_Activities.InputDocumentNotFoundException, inputDocument));
            }

            IEnumerable<string>  templates = DefinitionFiles.Get(context);
            string classifier = ClassifierFile.Get(context);

            // Throws when the definition list is empty and no classifier path is set. For example,
            // an empty list plus an empty classifier string raises NoClassifierException.
            if (templates?.Count() <= 0 && string.IsNullOrWhiteSpace(classifier))
            {
                throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.NoClassifierException);
            }
            // A blank classifier path is skipped here and passed to the engine as it is. A
            // non-blank one must point to an existing file.
            if (!string.IsNullOrWhiteSpace(classifier) && !File.Exists(classifier))
            {
                throw new ArgumentException(string.Format(Properties.UiPath_IntelligentOCR_Activities.ClassifierNotFoundException, classifier));
            }
            if (templates?.Count() > 0)
            {
                // Definition files are checked in order, and the first missing one stops the
                // activity with its path in the message.
                foreach (var template in templates)
                {
                    if (!File.Exists(template))
                    {
                        throw new ArgumentException(string.Format(Properties.UiPath_IntelligentOCR_Activities.DefinitionNotFoundException, template));
                    }
                }
            }

            // Argument values are read before Task.Run because the activity context is only valid
            // on the workflow thread during BeginExecute. The lambda captures only the local
            // values.
            return Task.Run(() =>
            {
                string result = engine.ClassifyDocument(inputDocument, templates, classifier, ct);
                return result;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, string result)
        {
            Result.Set(context, result);
        }
    }
}
