/*
 * Carries what the execution strategy's fault callback needs: the fault context it uses to
 * schedule the next batch, the extractor that faulted and the exception that was raised.
 */
using System;
using System.Activities;
using UiPath.DocumentProcessing.Contracts.DataExtraction;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    internal class FaultedEventArgs : EventArgs
    {
        public FaultedEventArgs(NativeActivityFaultContext faultContext, Exception propagatedException, IExtractorActivity extractorActivity)
        {
            FaultContext = faultContext;
            PropagatedException = propagatedException;
            ExtractorActivity = extractorActivity;
        }

        public NativeActivityFaultContext FaultContext { get; }

        public Exception PropagatedException { get; }

        public IExtractorActivity ExtractorActivity { get; }
    }
}
