/*
 * Extends ISemanticTelemetryService with app-specific telemetry. Async senders cover indicate,
 * source type, field execution, schema matching, install, extension, app and execute-operation
 * events, plus a generic sender. Synchronous members handle operation start, confirm and revert,
 * destination ids, indicated element info, application events and the starting execution event.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ITelemetryService : ISemanticTelemetryService
    {
        Task SendIndicateEventAsync(IndicateElementData indicateElement, bool isSource, IndicateElementType indicateType, bool isMapperRequested, bool isCancelled);

        Task SendSourceTypeAsync(DetectionType selected, DetectionType recommended);

        Task SendFieldExecutionDataCollection(FieldExecutionDataCollection fieldDataCollection);

        Task SendSchemaMatchingPredictedAsync(SchemaMatching schemaMatching);

        /// <summary>
        /// Besides the matching, takes the target image after execution encoded as a Base64 string.
        /// </summary>
        Task SendSchemaMatchingExecutedAsync(SchemaMatching schemaMatching, string postExecutionTargetImageBase64);

        Task SendInstallAsync(bool isFirstInstall);

        /// <summary>
        /// Generic sender that takes a payload of any type T with an explicit event name and a
        /// throwException flag.
        /// </summary>
        Task SendTelemetryAsync<T>(T data, string eventName, bool throwException);

        Task SendInstallExtensionAsync(string name, bool success, bool isUpgrade);
        Task SendAppEventAsync(AppEvent appEvent);

        /// <summary>
        /// payload is optional and nullable, and is null when omitted.
        /// </summary>
        Task SendExecuteOperationAsync(ExecuteOperationAction action, ExecuteOperationSource source, object? payload = null);

        void StartOperation(string id);

        void ConfirmOperation();

        void RevertOperation();

        void AddNewDestinationId(string dataId);

        void ResetDestinationId();

        void SendIndicatedElementInfoEvent(IndicatedElementTelemetryInfo indicatedElementInfo);

        void AddApplicationEvent(IApplicationEvent applicationEvent);

        void SendStartingExecutionEvent(StartExecutionTelemetryRequest startExecutionTelemetryRequest);
    }
}
