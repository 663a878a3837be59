/*
 * Records one digitization run as the event DocUnderstanding.RunDigitization in the default
 * container. It carries the OCR engine class name, content type, native page count, total page
 * count and elapsed milliseconds, all fixed once constructed.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events
{
    class RunDigitizationEvent : TelemetryEvent
    {
        public RunDigitizationEvent(string ocrEngineClassName, string contentType, int nativePageCount, int pageCount, long runMilliseconds)
            : base("DocUnderstanding.RunDigitization", TelemetryConstants.DefaultContainer)
        {
            OcrEngineClassName = ocrEngineClassName;
            ContentType = contentType;
            NativePageCount = nativePageCount;
            PageCount = pageCount;
            RunMilliseconds = runMilliseconds;
        }

        public string OcrEngineClassName { get; }

        public string ContentType { get; }

        /// <summary>
        /// NativePageCount and PageCount are separate inputs; nothing here checks one against the
        /// other.
        /// </summary>
        public int NativePageCount { get; }

        public int PageCount { get; }

        public long RunMilliseconds { get; }
    }
}
