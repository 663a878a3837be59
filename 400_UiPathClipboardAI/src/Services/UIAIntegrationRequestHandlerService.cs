/*
 * Serves Clipboard AI requests that arrive over a named pipe when the process runs in integrated
 * mode, and sends one response back for each request. Initialize opens the channel and starts a
 * background loop that reads a request, sends it to the open or paste handler by its runtime type,
 * and writes the result back before reading the next request. Both handlers check the source
 * payload, turn it into an indicate mode and run a source indicate through the wizard manager.
 * Paste then runs a destination indicate inside a paste context scope on the dispatcher. Dispose
 * cancels the token that the loop watches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.UIAutomationNext.API;
using UiPath.UIAutomationNext.API.Contracts;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.API.Utils;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Properties;

namespace UiPath.ClipboardAI.Services
{
    internal class UIAIntegrationRequestHandlerService : IUIAIntegrationRequestHandlerService
    {
        /// <summary>
        /// Created in the constructor and shared with the request loop; cancelling it in Dispose is
        /// what makes the loop stop after its current read.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly IDriverService _driverService;
        private readonly IWizardManager _wizardManager;
        private readonly IWindowManager _windowManager;
        private readonly ITelemetryService _telemetryService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IUIAIntegrationContextService _uiaIntegrationContextService;
        private readonly IDocumentUnderstandingProjectService _duProjectScopeService;
        private readonly ISemaHttpClientBuilder _httpClientBuilder;
        private readonly ICommunicationChannelServerFactory _communicationChannelServerFactory;
        private readonly ITaggedLogger _logger;

        /// <summary>
        /// Assigned only by Initialize, and only in integrated mode with a pipe name; otherwise it
        /// stays null and the request loop is never started.
        /// </summary>
        private ICommunicationChannelServer<IClipboardAIRequestPayload> _channel;

        public UIAIntegrationRequestHandlerService(
            IDriverService driverService,
            IWizardManager wizardManager,
            IWindowManager windowManager,
            ITelemetryService telemetryService,
            IDispatcherService dispatcherService,
            IUIAIntegrationContextService uiaIntegrationContextService,
            IDocumentUnderstandingProjectService duProjectScopeService,
            ISemaHttpClientBuilder httpClientBuilder,
            ICommunicationChannelServerFactory communicationChannelServerFactory,
            ITaggedLoggerFactory loggerFactory)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _driverService = driverService;
            _wizardManager = wizardManager;
            _windowManager = windowManager;
            _dispatcherService = dispatcherService;
            _telemetryService = telemetryService;
            _uiaIntegrationContextService = uiaIntegrationContextService;
            _duProjectScopeService = duProjectScopeService;
            _httpClientBuilder = httpClientBuilder;
            _communicationChannelServerFactory = communicationChannelServerFactory;
            // The logger is tagged with the service interface type rather than this class, so its
            // entries appear under that tag.
            _logger = loggerFactory.Create<IUIAIntegrationRequestHandlerService>();
        }

        public void Initialize(ServiceInitializerContext context)
        {
            // Both conditions are required: integrated operation mode alone is not enough, and the
            // pipe name must also have non-whitespace text.
            var hasPipeName = context.CommandLine.Data.OperationMode == OperationMode.Integrated &&
                              !string.IsNullOrWhiteSpace(context.CommandLine.Data.IntegratedInPipeName);

            if (!hasPipeName)
            {
                // Outside integrated mode there is nothing to listen to, so no channel is created
                // and no loop runs.
                return;
            }

            // The channel is bound to the input pipe name and uses ClipboardAIRequestConverter to
            // turn incoming data into request payload objects.
            _channel = _communicationChannelServerFactory.Create<IClipboardAIRequestPayload>(
                context.CommandLine.Data.IntegratedInPipeName,
                new ClipboardAIRequestConverter());

            // The loop runs on the thread pool and its task is not awaited, so Initialize returns
            // at once while requests are served in the background.
            Task.Run(() => HandleRequestsAsync(_cancellationTokenSource.Token)).DoNotAwait();
        }

        public void Dispose()
        {
            // Cancelling first lets the loop see the cancelled token before the source is
            // disposed.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
        }

        /// <summary>
        /// Requests are handled strictly one at a time: the next GetRequest call is not made until
        /// the previous response has been sent.
        /// </summary>
        private async Task HandleRequestsAsync(CancellationToken token)
        {
            while (true)
            {
                IClipboardAIRequestPayload request = await _channel.GetRequest(true, token);

                // Cancellation is checked after the read completes, so a request received during
                // shutdown is dropped without a response.
                if (token.IsCancellationRequested)
                {
                    break;
                }

                // ProcessRequestAsync returns null when handling throws, and that null is still
                // passed to SendResponse.
                IClipboardAIResponse response = await ProcessRequestAsync(request);
                await _channel.SendResponse(response, token);
            }
        }

        /// <summary>
        /// Chooses a handler from the concrete request type and turns any exception escaping a
        /// handler into a logged error with a null result.
        /// </summary>
        private async Task<IClipboardAIResponse> ProcessRequestAsync(IClipboardAIRequestPayload request)
        {
            try
            {
                switch (request)
                {
                    case OpenClipboardAIRequest openRequest:
                        return await OpenAsync(openRequest);
                    case PasteClipboardAISchemaRequest schemaRequest:
                        return await PasteAsync(schemaRequest);
                    default:
                        // A request type with no handler throws here; the catch below logs it and
                        // the method falls through to return null.
                        throw new NotImplementedException($"Request handler for {request.GetType()} not implemented.");
                }
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }

            return null;
        }

        /// <summary>
        /// Prepares Clipboard AI for a new session. If the request carries a source, the source is
        /// validated and indicated first. The DU project is then set and the UI is enabled. A
        /// failure at any step becomes a response status, and exceptions are not rethrown.
        /// </summary>
        private async Task<IClipboardAIResponse> OpenAsync(OpenClipboardAIRequest request)
        {
            var logger = _logger.GetPerformanceLogger();
            logger.StepStart(nameof(OpenAsync));

            try
            {
                // Any operation already running in the wizard is cancelled first, so the new
                // source does not compete with it.
                _wizardManager.CancelCurrentOperation();
                logger.Debug?.Write("Cancelled running operation in Clipboard AI.");

                // The source is optional. Without one, the method only sets the project and
                // enables the UI.
                if (request.Source is not null)
                {
                    // A schema object exists only for a SchemaDataPayload. For file, base64 and
                    // text payloads sourceSchema stays null and the payload itself drives the
                    // indicate mode.
                    Schema sourceSchema = request.Source?.Payload is SchemaDataPayload schemaPayload ? DeserializeSchema(schemaPayload.SerializedSchema) : null;

                    // A non-blank message means validation failed, and it is returned to the
                    // caller as an Error status without indicating anything.
                    var validationMessage = GetSourceValidationMessage(request.Source, sourceSchema, logger);
                    if (!string.IsNullOrWhiteSpace(validationMessage))
                    {
                        return new OpenClipboardAIResponse
                        {
                            StatusCode = OpenOperationStatusCode.Error,
                            StatusMessage = validationMessage
                        };
                    }

                    IndicateMode mode = PrepareSourceIndicate(request.Source, sourceSchema, logger);
                    IIndicateOperation operation = await IndicateSourceSchemaAsync(mode);

                    // Cancellation is told apart from other failures so the caller receives
                    // OperationCancelled rather than a generic Error.
                    if (operation.StatusCode == IndicateOperationStatusCode.OperationCancelled)
                    {
                        _logger.Error?.Write("User can not consume.");
                        return new OpenClipboardAIResponse
                        {
                            StatusCode = OpenOperationStatusCode.OperationCancelled,
                            StatusMessage = UiPath_UIAutomationNext.UnableToPerformOperation
                        };
                    }

                    // Any status other than Success or OperationCancelled is reported as a schema
                    // load error with a fixed message.
                    if (operation.StatusCode != IndicateOperationStatusCode.Success)
                    {
                        _logger.Error?.Write("Unable to load source schema.");
                        return new OpenClipboardAIResponse
                        {
                            StatusCode = OpenOperationStatusCode.Error,
                            StatusMessage = UiPath_UIAutomationNext.UnableToLoadSchema
                        };
                    }

                    if (sourceSchema is not null)
                    {
                        logger.Debug?.Write($"Source loaded successfully. Number of plain elements: {sourceSchema.PlainElements?.Length}, Number of table elements: {sourceSchema.Tables?.Length}.");
                    }
                }

                // The OCR project id is applied whether or not a source was given.
                _duProjectScopeService.SetProject(request.OCRProjectId);
                logger.Debug?.Write($"Set DU Project ID to {request.OCRProjectId}.");

                // Enabling the UI is queued on the dispatcher without waiting, so Success may be
                // returned before the window is actually enabled.
                _dispatcherService.InvokeAsync(_windowManager.EnableUI).DoNotAwait();
                logger.Debug?.Write("Enabled Clipboard AI user interface.");

                return new OpenClipboardAIResponse()
                {
                    StatusCode = OpenOperationStatusCode.Success
                };
            }
            catch (Exception e)
            {
                // Unexpected exceptions are sent to telemetry and reported as UnexpectedError,
                // with the exception message passed back as the status message.
                _telemetryService.SendException(e);

                return new OpenClipboardAIResponse
                {
                    StatusCode = OpenOperationStatusCode.UnexpectedError,
                    StatusMessage = e.Message
                };
            }
            finally
            {
                logger.StepEnd(nameof(OpenAsync));
            }
        }

        /// <summary>
        /// Pastes the requested source into the application node named by the request. It
        /// deserializes the node, validates the source, and then, on the dispatcher, runs the
        /// source indicate followed by the destination indicate. The response carries the status,
        /// whether the full schema was executed, the source-to-target mappings and an operation id.
        /// </summary>
        private async Task<IClipboardAIResponse> PasteAsync(PasteClipboardAISchemaRequest request)
        {
            var logger = _logger.GetPerformanceLogger();
            logger.StepStart(nameof(PasteAsync));

            // Starts empty so that failures before the source indicate report an empty id. The
            // dispatcher lambda reassigns it by closure, so the catch blocks below see the value
            // in effect when the exception was thrown.
            string operationId = string.Empty;

            try
            {
                // Deserialization is skipped when NodeData is null, and a null result from the
                // driver is treated the same way.
                IUiNodeX node = request.NodeData is not null
                    ? _driverService.DeserializeNode(request.NodeData)
                    : null;

                if (node is null)
                {
                    // Only the log message tells the two null causes apart; both return
                    // NodeNotFound.
                    string reason = request.NodeData is null
                        ? "Node data is null"
                        : "Deserialized node is null";

                    logger.Error?.Write($"Unable to find application node. {reason}.");

                    return new PasteClipboardAISchemaResponse
                    {
                        IsFullSchemaExecuted = false,
                        Mappings = Array.Empty<KeyValuePair<string, string>>(),
                        StatusCode = PasteOperationStatusCode.NodeNotFound,
                        StatusMessage = UiPath_UIAutomationNext.UnableToFindTargetApplication,
                        OperationId = operationId
                    };
                }

                // A schema object exists only for a SchemaDataPayload, as in OpenAsync. A null
                // serialized schema string throws inside DeserializeSchema, and the generic catch
                // below reports that as UnexpectedError.
                var sourceSchema = request.Source?.Payload is SchemaDataPayload schemaPayload
                    ? DeserializeSchema(schemaPayload.SerializedSchema)
                    : null;

                var sourceValidationMessage = GetSourceValidationMessage(request.Source, sourceSchema, logger);
                if (!string.IsNullOrWhiteSpace(sourceValidationMessage))
                {
                    return new PasteClipboardAISchemaResponse
                    {
                        IsFullSchemaExecuted = false,
                        Mappings = Array.Empty<KeyValuePair<string, string>>(),
                        StatusCode = PasteOperationStatusCode.SourceError,
                        StatusMessage = sourceValidationMessage,
                        OperationId = operationId
                    };
                }

                // The rest of the paste, including both indicates and waiting for the destination,
                // runs inside the dispatcher-invoked async lambda. Its result becomes the method's
                // result.
                return await _dispatcherService.Invoke(async () =>
                {
                    _telemetryService
                        .SendExecuteOperationAsync(ExecuteOperationAction.Paste, ExecuteOperationSource.SemaButtonMenu)
                        .DoNotAwait();

                    // Cancelled before the paste context is created, so the running operation ends
                    // before the new context takes effect.
                    _wizardManager.CancelCurrentOperation();

                    using IDisposable scope = _uiaIntegrationContextService.CreatePasteContextScope(
                        UIAIntegrationPasteContext.Create(node, request.MapperBehavior, request.RowIndex));

                    _logger.Debug?.Write($"Setting paste context: MapperBehavior: {request.MapperBehavior}, RowIndex: {request.RowIndex}");

                    IndicateMode indicate = PrepareSourceIndicate(request.Source, sourceSchema, logger);
                    IIndicateOperation sourceOperation = await IndicateSourceSchemaAsync(indicate);
                    // The id is read from the HTTP client builder after the source indicate, so
                    // later failure responses carry it instead of an empty string.
                    operationId = _httpClientBuilder.GetOperationId();

                    // A cancelled source indicate explicitly returns an empty operation id, even
                    // though operationId has just been set.
                    if (sourceOperation.StatusCode == IndicateOperationStatusCode.OperationCancelled)
                    {
                        _logger.Error?.Write("User can not consume.");
                        return new PasteClipboardAISchemaResponse
                        {
                            IsFullSchemaExecuted = false,
                            Mappings = Array.Empty<KeyValuePair<string, string>>(),
                            StatusCode = PasteOperationStatusCode.OperationCancelled,
                            StatusMessage = UiPath_UIAutomationNext.UnableToPerformOperation,
                            OperationId = string.Empty
                        };
                    }
                    if (sourceOperation.StatusCode != IndicateOperationStatusCode.Success)
                    {
                        _logger.Error?.Write("Unable to load source schema.");
                        return new PasteClipboardAISchemaResponse
                        {
                            IsFullSchemaExecuted = false,
                            Mappings = Array.Empty<KeyValuePair<string, string>>(),
                            StatusCode = PasteOperationStatusCode.SourceError,
                            StatusMessage = sourceOperation.StatusMessage.IsNullOrWhiteSpace() ? UiPath_UIAutomationNext.UnableToLoadSchema : sourceOperation.StatusMessage,
                            OperationId = operationId
                        };
                    }

                    // The destination indicate uses IntegratedDestination mode and IsSource false.
                    // Its target is supplied through the paste context created above.
                    IIndicateOperation destinationOperation = await _wizardManager.IndicateAsync(new IndicateRequest
                    {
                        IsShortcut = false,
                        IsSource = false,
                        Mode = IndicateMode.IntegratedDestination
                    });

                    // A null operation cannot be waited on, so it is reported as an unexpected
                    // operation result.
                    if (destinationOperation is null)
                    {
                        _logger.Error?.Write("Indicate operation is null");
                        return new PasteClipboardAISchemaResponse
                        {
                            StatusCode = PasteOperationStatusCode.UnexpectedOperationResult,
                            StatusMessage = UiPath_UIAutomationNext.UnexpectedOperationResult,
                            IsFullSchemaExecuted = false,
                            Mappings = Array.Empty<KeyValuePair<string, string>>(),
                            OperationId = operationId
                        };
                    }

                    // Status and execution result are read only after the operation completes.
                    await destinationOperation.WaitForCompletionAsync();
                    var status = destinationOperation.StatusCode.ToPasteOperationStatusCode();
                    // A missing execution result counts as not fully executed.
                    var isExecuted = destinationOperation.ExecutionResult?.IsFullSchemaExecuted ?? false;

                    // Each matching mapping becomes a source-to-target identifier pair. For
                    // example, a mapping from source field A to target field B yields the pair (A,
                    // B). If the result, the matching or the mappings list is null, an empty array
                    // is returned.
                    var mappings = destinationOperation.ExecutionResult?.Matching?.Mappings?
                        .Select(e => new KeyValuePair<string, string>(e.SourceIdentifier, e.TargetIdentifier))
                        .ToArray() ?? Array.Empty<KeyValuePair<string, string>>();

                    logger.Debug?.Write($"Paste operation finished successfully. Status code: {status}, Is full schema executed: {isExecuted}, Mappings count: {mappings.Length}.");

                    return new PasteClipboardAISchemaResponse
                    {
                        StatusCode = status,
                        IsFullSchemaExecuted = isExecuted,
                        StatusMessage = destinationOperation.StatusMessage,
                        Mappings = mappings,
                        OperationId = destinationOperation.Id
                    };
                });
            }
            catch (EmptySchemaException e) when (e is { IsSource: false })
            {
                _telemetryService.SendException(e);

                return new PasteClipboardAISchemaResponse
                {
                    IsFullSchemaExecuted = false,
                    Mappings = Array.Empty<KeyValuePair<string, string>>(),
                    StatusCode = PasteOperationStatusCode.DestinationSchemaIsEmpty,
                    StatusMessage = e.Message,
                    OperationId = operationId
                };
            }
            catch (Exception e)
            {
                _telemetryService.SendException(e);

                return new PasteClipboardAISchemaResponse
                {
                    IsFullSchemaExecuted = false,
                    Mappings = Array.Empty<KeyValuePair<string, string>>(),
                    StatusCode = PasteOperationStatusCode.UnexpectedError,
                    StatusMessage = e.Message,
                    OperationId = operationId
                };
            }
            finally
            {
                logger.StepEnd(nameof(PasteAsync));
            }
        }

        /// <summary>
        /// Wraps a source indicate request. It is always marked as a non-shortcut source, and the
        /// caller chooses the mode.
        /// </summary>
        private Task<IIndicateOperation> IndicateSourceSchemaAsync(IndicateMode mode)
        {
            var request = new IndicateRequest
            {
                IsSource = true,
                IsShortcut = false,
                Mode = mode
            };

            return _wizardManager.IndicateAsync(request);
        }

        /// <summary>
        /// Returns null when the source is usable, or else the first error message found. Checks
        /// run in order: missing payload, unusable schema, then missing file path, base64 or text
        /// for the matching payload type.
        /// </summary>
        private static string GetSourceValidationMessage(ClipboardAISourceData sourceRequestPayload, Schema sourceSchema, IPerformanceLogger logger)
        {
            if (sourceRequestPayload?.Payload is null)
            {
                logger.Error?.Write($"Requested source is null.");
                return UiPath_UIAutomationNext.UnableToLoadSchema;
            }

            ISchemaDataPayload payload = sourceRequestPayload.Payload;
            // The pattern matches when the schema is null, or when it is empty and not lazy. For
            // example, IsEmpty true with IsLazy false is rejected, while IsEmpty true with IsLazy
            // true passes because a lazy schema is accepted even though it is empty.
            if (payload is SchemaDataPayload && sourceSchema is not { IsEmpty: false } and not { IsLazy: true })
            {
                var sourceMessage = sourceSchema is null ? "Schema is null" : "Schema is empty";
                logger.Error?.Write($"Invalid source schema. {sourceMessage}.");
                return sourceSchema.GetUnableToLoadMessage();
            }

            if (payload is FileSchemaDataPayload file)
            {
                // The path is logged before it is checked, so a blank path also shows up in the
                // debug log.
                logger.Debug?.Write("Using source file: " + file.FilePath);
                if (file.FilePath.IsNullOrWhiteSpace())
                {
                    logger.Error?.Write("Invalid source schema: FilePath not provided.");
                    return string.Format(UiPath_UIAutomationNext.ExceptionRequiredArgument, nameof(FileSchemaDataPayload.FilePath));
                }
            }

            // Payload types not named in these checks pass validation with no further check.
            if (payload is Base64SchemaDataPayload base64 && base64.Base64.IsNullOrWhiteSpace())
            {
                logger.Error?.Write("Invalid source schema: Base64 not provided.");
                return string.Format(UiPath_UIAutomationNext.ExceptionRequiredArgument, nameof(Base64SchemaDataPayload.Base64));
            }

            if (payload is TextSchemaDataPayload text && text.Text.IsNullOrWhiteSpace())
            {
                logger.Error?.Write("Invalid source schema: Text not provided.");
                return string.Format(UiPath_UIAutomationNext.ExceptionRequiredArgument, nameof(TextSchemaDataPayload.Text));
            }

            return null;
        }

        /// <summary>
        /// Converts the source into the indicate mode the wizard expects. A deserialized schema
        /// takes priority over the payload type, and any other payload type yields null.
        /// </summary>
        private static IndicateMode PrepareSourceIndicate(ClipboardAISourceData request, Schema schema, IPerformanceLogger logger)
        {
            logger.StepStart(nameof(PrepareSourceIndicate));

            try
            {
                // A blank or missing title falls back to the default Autopilot content title.
                var sourceTitle = string.IsNullOrWhiteSpace(request.Title)
                    ? UiPath_UIAutomationNext.ContentFromAutopilot
                    : request.Title;

                logger.Debug?.Write($"Using title for source: {sourceTitle}.");

                if (schema is not null)
                {
                    // This changes the passed-in schema: it stores indicate data that points back
                    // to the schema itself, with the title and the Autopilot flag. The element
                    // mode then uses that same data.
                    schema.IndicateElementData = new IndicateElementData
                    {
                        Title = sourceTitle,
                        IsFromAutopilot = true,
                        ExtractedSchema = schema
                    };

                    return new ElementIndicateMode
                    {
                        Element = schema.IndicateElementData,
                    };
                }

                // Reached only when there is no schema, which in practice means a file, base64 or
                // text payload, or a SchemaDataPayload that failed to deserialize.
                ISchemaDataPayload payload = request.Payload;
                if (payload is FileSchemaDataPayload file)
                {
                    return new FileIndicateMode
                    {
                        FilePath = file.FilePath,
                        Range = file.Range
                    };
                }

                if (payload is Base64SchemaDataPayload base64)
                {
                    return new Base64IndicateMode
                    {
                        Base64 = base64.Base64,
                        FileType = base64.FileType,
                        Range = base64.Range
                    };
                }

                if (payload is TextSchemaDataPayload text)
                {
                    return new TextIndicateMode
                    {
                        Text = text.Text,
                    };
                }

                // Payload types not matched above produce a null mode, which is still passed to
                // the source indicate.
                return null;
            }
            finally
            {
                logger.StepEnd(nameof(PrepareSourceIndicate));
            }
        }

        /// <summary>
        /// Deserializes a schema from JSON using shared serializer settings and
        /// SchemaSerializationBinder, which controls how type names in the JSON are resolved.
        /// </summary>
        private static Schema DeserializeSchema(string schema)
        {
            // The settings are looked up for the runtime type of the string argument, and a null
            // argument throws here before any parsing starts.
            var serializerSettings = JsonSerializerSettingsProvider.GetSerializerSettings(schema.GetType());
            serializerSettings.SerializationBinder = new SchemaSerializationBinder();
            return JsonConvert.DeserializeObject<Schema>(schema, serializerSettings);
        }
    }
}
