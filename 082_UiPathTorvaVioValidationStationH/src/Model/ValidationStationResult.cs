/*
 * Immutable holder for an extraction result, an optional reason for reporting the document as an
 * exception, and telemetry text. Newtonsoft.Json builds it through the marked constructor.
 */
using UiPath.DocumentProcessing.Contracts.Results;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Model
{
    internal sealed class ValidationStationResult
    {
        /// <summary>
        /// The JSON property names must match these parameter names, because the getter-only
        /// properties cannot be set after construction.
        /// </summary>
        [JsonConstructor]
        public ValidationStationResult(ExtractionResult extractionResult, string reportAsExceptionReason, string serializedTelemetry)
        {
            ExtractionResult = extractionResult;
            ReportAsExceptionReason = reportAsExceptionReason;
            SerializedTelemetry = serializedTelemetry;
        }

        public ExtractionResult ExtractionResult { get; }

        public string SerializedTelemetry { get; }

        public string ReportAsExceptionReason { get; }

        /// <summary>
        /// Only null means not reported, so an empty reason still counts as reported.
        /// </summary>
        public bool IsDocumentReportedAsException => ReportAsExceptionReason != null;
    }
}
