/*
 * Holds the per-extractor state that the execution strategy keeps: the task source its awaited
 * result comes from, a stopwatch for extraction time, and the capability set whose Fields the
 * strategy narrows between batches.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.DataExtraction;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    internal class ExtractorScheduleInfo
    {
        public ExtractorScheduleInfo(TaskCompletionSource<ExecuteExtractorResult> taskCompletionSource, ExtractorDocumentType capabilities)
        {
            TaskCompletionSource = taskCompletionSource;
            Capabilities = capabilities;
            Stopwatch = new Stopwatch();
        }

        public TaskCompletionSource<ExecuteExtractorResult> TaskCompletionSource { get; }

        public Stopwatch Stopwatch { get; }

        public ExtractorDocumentType Capabilities { get; }
    }
}
