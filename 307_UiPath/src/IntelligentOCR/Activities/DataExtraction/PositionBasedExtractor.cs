/*
 * Form extractor kept only as a deprecated activity: it is marked not browsable and reports a
 * deprecation message at design time.
 */
using System.Activities;
using System.Activities.Validation;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;
using UiPath.IntelligentOCR.Activities.Properties;
using System.ComponentModel;
using System.Xaml;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    [Browsable(false)]
    [LocalizedDisplayName(nameof(Resources.PositionBasedExtractorDisplayName))]
    [LocalizedDescription(nameof(Resources.PositionBasedExtractorDescription))]
    public class PositionBasedExtractor : FormExtractor
    {
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The second argument marks the error as a warning, so validation reports it without
            // blocking the workflow.
            metadata.AddValidationError(new ValidationError(UiPath_IntelligentOCR_Activities.PositionBasedExtractorIsDeprecated, true));
        }
    }
}
