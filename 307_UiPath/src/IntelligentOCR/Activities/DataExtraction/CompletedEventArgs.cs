/*
 * Carries what the execution strategy's completion callback needs: the activity context used to
 * schedule the next batch, the finished extractor and its result.
 */
using System;
using System.Activities;
using UiPath.DocumentProcessing.Contracts.DataExtraction;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    internal class CompletedEventArgs : EventArgs
    {
        public CompletedEventArgs(NativeActivityContext context, IExtractorActivity extractorActivity, ExtractorResult result)
        {
            Context = context;
            ExtractorActivity = extractorActivity;
            Result = result;
        }

        public NativeActivityContext Context { get; }

        public IExtractorActivity ExtractorActivity { get; }

        /// <summary>
        /// Raw extractor output, before validation and id mapping.
        /// </summary>
        public ExtractorResult Result { get; }
    }
}
