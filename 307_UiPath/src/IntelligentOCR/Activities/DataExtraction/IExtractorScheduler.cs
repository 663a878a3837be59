/*
 * Schedules one extractor activity in the given native activity context. It passes the extractor
 * the document type capabilities, the result bounds, the document text, the DOM and the original
 * file path. The returned ActivityInstance identifies the scheduled work. Completion and faults
 * are reported through the two callbacks rather than through a return value.
 */
using System;
using System.Activities;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.DataExtraction;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    internal interface IExtractorScheduler
    {
        ActivityInstance ScheduleExtractor(
            NativeActivityContext context,
            IExtractorActivity extractorActivity,
            ExtractorDocumentType capabilities,
            ResultsDocumentBounds bounds,
            string documentText,
            Document dom,
            string originalFilePath,
            Action<CompletedEventArgs> completeCallback,
            Action<FaultedEventArgs> faultCallback);
    }
}
