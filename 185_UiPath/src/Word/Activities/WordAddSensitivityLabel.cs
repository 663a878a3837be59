/*
 * Applies a sensitivity label to the open Word document. The label argument, either a label object
 * or a bare label id, is turned into a fresh WordLabelObject and optionally given a justification.
 * It is then passed on a background task to WordDocumentFactory.UpdateSensitivityLabel with the
 * Add operation.
 */
using System;
using System.Activities;
using System.Threading.Tasks;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities
{
    public class WordAddSensitivityLabel : WordInteropActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("WordAddSensitivityLabel_SensitivityLabelDisplayName")]
        [LocalizedDescription("WordAddSensitivityLabel_SensitivityLabelDescription")]
        [RequiredArgument]
        public InArgument<object> SensitivityLabel { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("WordAddSensitivityLabel_JustificationDisplayName")]
        [LocalizedDescription("WordAddSensitivityLabel_JustificationDescription")]
        public InArgument<string> Justification { get; set; }

        protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
        {
            // Built on the calling thread, because it reads arguments from the context.
            var sensitivityLabel = GetSensitivityLabel(context);
            return TaskUtilities.StartNew(() =>
            {
                AddOrUpdateSensitivityLabelInternal(Document, sensitivityLabel);
                return (object)null;
            });
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            base.EndExecute(context, result);
        }

        private IWordLabelObject GetSensitivityLabel(AsyncCodeActivityContext context)
        {
            // Copies an incoming label object instead of using it directly, so setting
            // Justification below leaves the caller's object unchanged. Any other type, including
            // null, yields null.
            IWordLabelObject sensitivityLabel = SensitivityLabel.Get(context) switch
            {
                IWordLabelObject labelObj => new WordLabelObject { LabelId = labelObj.LabelId, Justification = labelObj.Justification },
                string labelId => new WordLabelObject { LabelId = labelId },
                _ => null
            };

            if (sensitivityLabel != null)
            {
                var justification = Justification.Get(context);
                // A null or empty Justification keeps whatever justification the label object
                // already carried.
                if (!string.IsNullOrEmpty(justification))
                {
                    sensitivityLabel.Justification = justification;
                }
            }

            return sensitivityLabel;
        }

        internal static void AddOrUpdateSensitivityLabelInternal(IWordDocument document, IWordLabelObject sensitivityLabel)
        {
            WordDocumentFactory.UpdateSensitivityLabel(document, WordLabelOperation.Add, sensitivityLabel, true);
        }
    }
}
