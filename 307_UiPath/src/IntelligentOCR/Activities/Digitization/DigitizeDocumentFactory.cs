/*
 * Creates DigitizeDocument instances for the designer with DegreeOfParallelism preset to the -1
 * sentinel, so they use all available workers instead of the default of one.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Windows;

namespace UiPath.IntelligentOCR.Activities.Digitization
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DigitizeDocumentActivityName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.DigitizeDocumentActivityDescription))]
    public sealed class DigitizeDocumentFactory : IActivityTemplateFactory<DigitizeDocument>
    {
        /// <summary>
        /// The target and data object are not used.
        /// </summary>
        public DigitizeDocument Create(DependencyObject target, IDataObject dataObject)
        {
            DigitizeDocument digitizeDocument = new DigitizeDocument()
            {
                DegreeOfParallelism = DigitizeDocument.MaxDegreeOfParallelism
            };
            return digitizeDocument;
        }
    }
}
