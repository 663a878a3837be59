/*
 * Sends one RunDigitizationEvent for a digitization run. The event carries the OCR engine
 * handler's type name (null when no engine is given), the content type, the count of pages whose
 * source is DigitalText, the total page count and the elapsed milliseconds. Any exception is only
 * traced, so telemetry problems never fail the caller.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events;

namespace UiPath.IntelligentOCR.Activities.Digitization.Metrics
{
    internal static class DigitizeTelemetryService
    {
        public static void TrackTelemetry(ITelemetryService telemetryService, TokenizedDocument document, long runMilliseconds, ActivityFunc<Image, IEnumerable<KeyValuePair<Rectangle, string>>> ocrEngine)
        {
            try
            {
                // If the engine is present but its Handler is null, GetType throws, and the catch
                // below absorbs it.
                var engineType = ocrEngine?.Handler.GetType().FullName;
                var contentType = document.ContentType;
                var digitizedPagesCount = document.Pages.Count(p => p.ProcessingSource == DocumentProcessing.Contracts.Dom.ProcessingSource.DigitalText);
                telemetryService.TrackEvent(new RunDigitizationEvent(engineType, contentType, digitizedPagesCount, document.Pages.Length, runMilliseconds));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("Could not track digitize document telemetry. Error is {0}", e.ToString());
            }
        }
    }
}
