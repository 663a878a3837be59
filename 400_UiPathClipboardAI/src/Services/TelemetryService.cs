/*
 * Builds telemetry events and data-collection payloads for indicating elements, choosing source
 * types, matching and executing schemas, installs and app lifecycle, and sends them through the
 * inherited SendAsync and the data collection service. It also keeps per-operation state.
 * StartOperation creates a fresh events container and sets the operation id on the HTTP client
 * builder. The detection, matching and indicated-element calls record timed events into that
 * container. SendStartingExecutionEvent then reads those events back to compute source,
 * destination and total analysis timings for one aggregated event. ConfirmOperation and
 * RevertOperation save and restore the operation id and the container, so a cancelled operation
 * can fall back to the last confirmed one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Overrides the base class's PII and send gates, and the detection and matching hooks, so every
/// detection or matching reported through the base also lands in the current operation's event
/// container.
/// </summary>
internal class TelemetryService : SemanticTelemetryServiceBase, ITelemetryService
{
    /// <summary>
    /// Kept after construction because the operation id and destination id live on the builder:
    /// they are set by StartOperation and the destination methods, and read when data collection
    /// requests are built.
    /// </summary>
    private readonly ISemaHttpClientBuilder _httpClientBuilder;
    private readonly IDriverService _driverService;
    private readonly IDataCollectionService _dataCollectionService;
    private readonly IOperationModeService _operationModeService;
    private readonly IDomainParserService _domainParserService;
    private readonly IConfigService _configService;
    
    /// <summary>
    /// Saved by ConfirmOperation and restored by RevertOperation, together with the operation id
    /// saved next to it; until the first confirm both still hold their default values.
    /// </summary>
    private ApplicationOperationEvents _lastConfirmedOperation;
    private string _lastConfirmedOperationId;
    /// <summary>
    /// Timed events and indicated-element info for the operation in progress; StartOperation must
    /// run before any method that reads or adds to it.
    /// </summary>
    private ApplicationOperationEvents _operationEvents;
    
    /// <summary>
    /// The base receives the product name and an HTTP client created once from the builder; the
    /// builder itself is kept for the id getters and setters used below.
    /// </summary>
    public TelemetryService(
        ISemaHttpClientBuilder httpClientBuilder,
        IDriverService driverService,
        IDomainParserService domainParserService,
        IConfigService configService,
        ITaggedLoggerFactory loggerFactory,
        IDataCollectionService dataCollectionService,
        IOperationModeService operationModeService) : base("UiPath.ClipboardAI", httpClientBuilder.Create(), loggerFactory)
    {
        _httpClientBuilder = httpClientBuilder;
        _driverService = driverService;
        _domainParserService = domainParserService;
        _configService = configService;
        _dataCollectionService = dataCollectionService;
        _operationModeService = operationModeService;
    }

    /// <summary>
    /// Reports one indicate action on the source or destination side, with details that depend on
    /// which detection path produced the element.
    /// </summary>
    public Task SendIndicateEventAsync(IndicateElementData indicateElement, bool isSource, IndicateElementType indicateType, bool isMapperRequested, bool isCancelled)
    {
        // The configuration gate is checked before any work, so with telemetry disabled no event
        // is built and a completed task is returned.
        if (!CanSendTelemetry())
        {
            return Task.CompletedTask;
        }
            
        // The event is built and sent on the thread pool; the driver clipping-region query and
        // domain parsing below therefore run off the caller's thread.
        return Task.Run(async () =>
        {
            // The event name depends on the side only, giving "Source.Indicate" or
            // "Destination.Indicate".
            var telemetryEvent = TelemetryEvent.CreateCAIEvent($"{(isSource ? "Source" : "Destination")}.Indicate");
            telemetryEvent.Add("OperationType", indicateType);
            telemetryEvent.Add("MapperRequested", isMapperRequested ? "Yes" : "No");
            if (isCancelled)
            {
                telemetryEvent.Add("Canceled", "Yes");
            }

            // With no element (for example a cancelled indicate), only the type, mapper and cancel
            // flags are sent.
            if (indicateElement == null)
            {
                await SendAsync(telemetryEvent, "telemetry");
                return;
            }
            
            // Table detections report the technology and the table dimensions instead of image and
            // browser details; a table with 12 rows and 4 columns yields TableSize "12x4".
            if (indicateElement.ExtractedSchema?.DetectionData is IDataTableDetectionData dataTableDetectionData)
            {
                telemetryEvent.Add("App", indicateElement.ExtractedSchema.Technology.ToString());
                var dataTable = dataTableDetectionData.DataTable;
                if (dataTable != null)
                {
                    // Omitted when the detection data carries no table, so App can appear without
                    // TableSize.
                    telemetryEvent.Add("TableSize", $"{dataTable.Rows.Count}x{dataTable.Columns.Count}");
                }
            }
            else
            {
                // Adds App, Browser, browser-only domain fields and IsFromHistory without a
                // prefix, because no prefix is passed here.
                AddIndicateElementData(telemetryEvent, indicateElement);  
                if (indicateElement.IsTextBox == false)
                {
                    telemetryEvent.Add("ImageSize", $"{indicateElement.ImageArea.Width}x{indicateElement.ImageArea.Height}");   
                }

                // ClippingRegion is added only when the driver reports a region for the node; its
                // absence means no clipping rather than "No".
                var clippedRegion = _driverService.GetClippingRegion(indicateElement.Node);
                if (clippedRegion.HasValue)
                {
                    telemetryEvent.Add("ClippingRegion", "Yes");  
                }
            }
            
            // Only destination indicates report how the paste will be performed.
            if (!isSource)
            {
                // PasteType precedence: the extracted schema's technology, then "SingleInput" for
                // a text box, then the inferred detection type if it is not None, and "Form" when
                // none of these apply.
                var pasteType = "Form";
                if (indicateElement.ExtractedSchema != null)
                {
                    pasteType = indicateElement.ExtractedSchema.Technology.ToString();
                }
                else if (indicateElement.IsTextBox)
                {
                    pasteType = "SingleInput";
                }
                else if (indicateElement.InferredDetectionType != DetectionType.None)
                {
                    pasteType = indicateElement.InferredDetectionType.ToString();
                }
                
                telemetryEvent.Add("PasteType", pasteType);
            }
            
            await SendAsync(telemetryEvent, "telemetry");
        });
    }

    /// <summary>
    /// Records the user's source type choice next to the classifier's recommendation, with "NA"
    /// when the classifier made none.
    /// </summary>
    public async Task SendSourceTypeAsync(DetectionType selected, DetectionType recommended)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Detection.SourceType");
        telemetryEvent.Add("UserChoice", selected);
        telemetryEvent.Add("Classifier", recommended == DetectionType.None ? "NA" : recommended.ToString());
        await SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendSchemaMatchingPredictedAsync(SchemaMatching schemaMatching)
    {
        // Predicted matches carry no post-execution image, so null is passed and that payload
        // field stays empty.
        return SendSchemaMatchingInternalAsync("SchemaMatching.Predicted", schemaMatching, null);
    }
    
    public Task SendSchemaMatchingExecutedAsync(SchemaMatching schemaMatching, string postExecutionTargetImageBase64)
    {
        return SendSchemaMatchingInternalAsync("SchemaMatching.Executed", schemaMatching, postExecutionTargetImageBase64);
    }

    public async Task SendInstallAsync(bool isFirstInstall)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Product.Install");
        telemetryEvent.Add("FirstInstall", isFirstInstall);
        await SendAsync(telemetryEvent, "telemetry");
    }

    public async Task SendInstallExtensionAsync(string name, bool success, bool isUpgrade)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Extension.Install");
        telemetryEvent.Add("Name", name);
        telemetryEvent.Add("Success", success);
        telemetryEvent.Add("IsUpgrade", isUpgrade);
        await SendAsync(telemetryEvent, "telemetry");
    }

    /// <summary>
    /// Payload is added only when supplied, so events without it carry just Action and Source.
    /// </summary>
    public Task SendExecuteOperationAsync(ExecuteOperationAction action, ExecuteOperationSource source, object payload = null)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Operation.Execute");
        telemetryEvent.Add("Action", action);
        telemetryEvent.Add("Source", source);
        if (payload != null)
        {
            telemetryEvent.Add("Payload", payload);
        }
        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendAppEventAsync(AppEvent appEvent)
    {
        // The event name is the enum value's name under "Application."; only Startup adds machine
        // and locale details.
        var telemetryEvent = TelemetryEvent.CreateCAIEvent($"Application.{appEvent}");
        if (appEvent.Equals(AppEvent.Startup))
        {
            AddStartAppEventProperties(telemetryEvent);
        }
        return SendAsync(telemetryEvent, "telemetry");
    }
    
    /// <summary>
    /// Sends the schema event and, in parallel on the thread pool, a data collection request
    /// carrying images, PDF, classifier region and DOM analysis for whichever side isSource
    /// selects.
    /// </summary>
    public override Task SendSchemaAsync(Schema schema, bool isSource)
    {
        var telemetryEvent = CreateSchemaTelemetryEvent(schema, isSource);
        // The event is handed to SendAsync before the indicate-element properties below are added
        // to the same object; that enriched object is what goes into the data collection payload.
        var sendEventTask = SendAsync(telemetryEvent, "telemetry");

        // Ids are read now, on the calling thread, so a StartOperation or AddNewDestinationId that
        // runs before the background task does cannot change which operation this request is filed
        // under.
        var operationId = _httpClientBuilder.GetOperationId();
        var destinationId = _httpClientBuilder.GetDestinationId();

        if (schema.IndicateElementData != null)
        {
            AddIndicateElementData(telemetryEvent, schema.IndicateElementData);
        }
        
        var sendDataCollectionTask = Task.Run(() =>
        {
            // Each side only fills its own fields: source calls set the source image, PDF,
            // classifier region and source DOM, destination calls set the target image, CV
            // analysis image and target DOM. DOM JSON is built only when the schema allows
            // metadata collection, from its DOM raw elements alone.
            var data = new DataCollection
            {
                TelemetryEvent = telemetryEvent,
                SourceImageBase64 = isSource ? schema.ImageBase64 : null,
                SourcePdfBase64 = isSource ? schema.IndicateElementData?.PdfInfo?.Base64 : null,
                SourceClassifierRegion = isSource ? schema.IndicateElementData?.ClassifierSourceType?.Region : null,
                TargetImageBase64 = isSource ? null : schema.ImageBase64,
                TargetImageCVAnalysisBase64 = isSource ? null : (schema.DetectionData as DOMDetectionData)?.DOMCVData?.CVAnalysisImageBase64,
                TargetDOMAnalysis = (!isSource && schema.CanCollectMetadata()) ? 
                    schema.RawElements
                        .OfType<DOMRawUiNodeElement>()
                        .Select(e => e.ToDOMElement())
                        .ToArray().ToJson(Formatting.None, true, true) : null,
                SourceDOMAnalysis = (isSource && schema.CanCollectMetadata()) ? 
                    schema.RawElements
                        .OfType<DOMRawUiNodeElement>()
                        .Select(e => e.ToDOMElement())
                        .ToArray().ToJson(Formatting.None, true, true) : null
            };
            // Task.Run with a task-returning lambda yields a task that completes when the data
            // collection send itself completes, not just when the request is built.
            return _dataCollectionService.SendDataCollectionAsync(new DataCollectionRequest
            {
                Data = data,
                Name = schema.IndicateElementData?.GetDisplayName(),
                Type = isSource ? DataCollectionType.Source : DataCollectionType.Destination,
                OperationId = operationId,
                DestinationId = destinationId
            });
        });
        
        // The returned task finishes only after both the telemetry send and the data collection
        // send have finished.
        return Task.WhenAll(sendEventTask, sendDataCollectionTask);
    }
    
    public Task SendFieldExecutionDataCollection(FieldExecutionDataCollection fieldExecutionData)
    {
        // Field execution data goes to a separate "execution/collection" endpoint instead of the
        // "telemetry" one used everywhere else here.
        return SendAsync(fieldExecutionData, "execution/collection");
    }
    
    /// <summary>
    /// Puts source and destination timings into one "Aggregation.Analysis" event, telling them
    /// apart by their "Source" and "Destination" key prefixes.
    /// </summary>
    public Task SendAnalysisAggregationEvent(AnalysisAggregationTelemetryRequest request)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Aggregation.Analysis");
        AddSourceAnalyzedEvent(telemetryEvent, request.SourceAnalysisTelemetryRequest);
        AddDestinationAnalyzedEvent(telemetryEvent, request.DestinationAnalysisTelemetryRequest);
        telemetryEvent.Add("AnalysisTime", request.AnalysisTime);
        telemetryEvent.Add("IsAutoHideRibbonEnabled", request.IsAutoHideRibbonEnabled);
        telemetryEvent.Add("IsMapperEnforced", request.IsMapperEnforced);
        return SendAsync(telemetryEvent, "telemetry");
    }

    /// <summary>
    /// The classification and lazy-schema timings exist only on the source side, so they are added
    /// here before the fields both sides share.
    /// </summary>
    public void AddSourceAnalyzedEvent(TelemetryEvent telemetryEvent, SourceAnalysisTelemetryRequest request)
    {
        telemetryEvent.Add("SourceClassificationCompletionTime", request.ClassificationCompletionTime);
        telemetryEvent.Add("SourceUserClassificationTime", request.UserClassificationTime);
        telemetryEvent.Add("SourceLazySchemaCompletionTime", request.LazySchemaCompletionTime);
        AddAnalysisRequest(telemetryEvent, request, "Source");
    }

    /// <summary>
    /// The destination has no side-specific timings, so only the shared analysis fields are added.
    /// </summary>
    public void AddDestinationAnalyzedEvent(TelemetryEvent telemetryEvent, DestinationAnalysisTelemetryRequest request)
    {
        AddAnalysisRequest(telemetryEvent, request, "Destination");
    }
    
    /// <summary>
    /// PII may be collected only while telemetry filtering is off; AddIndicateElementData uses this
    /// to decide on page titles.
    /// </summary>
    protected override bool CanCollectPII()
    {
        return !_operationModeService.IsTelemetryFilteringEnabled();
    }
    
    /// <summary>
    /// Configuration is read on each call, so changing the DisableTelemetry setting affects the
    /// next check without a restart.
    /// </summary>
    protected override bool CanSendTelemetry()
    {
        return !_configService.Get().Settings.DisableTelemetry;
    }
    
    /// <summary>
    /// Adds application, browser and history details under an optional prefix, joining prefix and
    /// key with a dot.
    /// </summary>
    private void AddIndicateElementData(TelemetryEvent telemetryEvent, IndicateElementData data, string prefix = null)
    {
        // A prefix gets a trailing dot if it lacks one: "Source" and "Source." both give
        // "Source.App", while null gives plain "App".
        if (prefix != null && !prefix.EndsWith("."))
        {
            prefix += ".";
        }

        if (prefix is null)
        {
            prefix = string.Empty;    
        }

        telemetryEvent.Add($"{prefix}App", data.Application);
        
        telemetryEvent.Add($"{prefix}Browser", data.BrowserType);
        // Domain, extended URL and page title are derived from the URL and title only for a known
        // browser; desktop applications get just App, Browser and IsFromHistory.
        if (data.BrowserType != NBrowserType.Unknown)
        {
            var domain = _domainParserService.GetRegistrableDomainOrLocalFile(data.Url);
            telemetryEvent.Add($"{prefix}Domain", domain);
            
            var extendedURL = data.Url.GetDomainWithPathOrLocalFile();
            telemetryEvent.Add($"{prefix}ExtendedURL", extendedURL);
            
            // The page title is the only field here gated on PII, since domain and extended URL
            // are reduced forms of the URL.
            if (CanCollectPII())
            {
                telemetryEvent.Add($"{prefix}PageTitle", data.Title);
            }
        }

        telemetryEvent.Add($"{prefix}IsFromHistory", data.IsFromHistory);
    }
    
    /// <summary>
    /// Smaller variant for the aggregation event: the prefix is used as is, without a dot, so
    /// "Source" gives keys such as "SourceBrowserType".
    /// </summary>
    private static void AddSlimIndicateElementData(TelemetryEvent telemetryEvent, IndicateElementData data, string prefix)
    {
        // Exactly one of BrowserType or Application is written, depending on whether a browser was
        // detected.
        if (data.BrowserType != NBrowserType.Unknown)
        {
            telemetryEvent.Add($"{prefix}BrowserType", data.BrowserType);
        }
        else
        {
            telemetryEvent.Add($"{prefix}Application", data.Application);
        }

        telemetryEvent.Add($"{prefix}IsFromHistory", data.IsFromHistory);
    }
    
    /// <summary>
    /// Sends a matching event, then files the same event with both sides' images and DOM analysis
    /// as a SourceDestinationMatching data collection request.
    /// </summary>
    private async Task SendSchemaMatchingInternalAsync(string eventName, SchemaMatching schemaMatching, string postExecutionTargetImageBase64)
    {
        // Ids are captured before the first await so that later operation or destination changes
        // do not leak into this request.
        var operationId = _httpClientBuilder.GetOperationId();
        var destinationId = _httpClientBuilder.GetDestinationId();
        var telemetryEvent = TelemetryEvent.CreateCAIEvent(eventName);
        // Only mappings that have a target are listed, as source and target identifier pairs
        // serialized to compact JSON.
        var mappings = schemaMatching.Mappings
            .Where(m => m.TargetIdentifier != null)
            .Select(m => new KeyValuePair<string, string>(m.SourceIdentifier, m.TargetIdentifier)).ToList();
        telemetryEvent.Add("Mappings", mappings.ToJson(Formatting.None, false, true));
        
        // Source elements are taken from every mapping, including unmapped ones, so the
        // transformations array follows the full mapping list and can be longer than the Mappings
        // list.
        var elements = schemaMatching.Mappings.Select(m => m.SourceElement).ToList();
        // SourceTransformations is added only when at least one source element has a non-empty
        // transformation.
        if (elements.Any(e => !string.IsNullOrEmpty(e.Transformation)))
        {
            telemetryEvent.Add("SourceTransformations", GetTransformations(elements));
        }

        // Type and element count for each side, under "Source" and "Target" prefixes without a
        // dot.
        AddSchema(telemetryEvent, schemaMatching.SourceSchema, "Source");
        AddSchema(telemetryEvent, schemaMatching.TargetSchema, "Target");

        telemetryEvent.Add("Origin", schemaMatching.Origin);
        // The telemetry send is awaited before the indicate-element properties are added and
        // before the data collection request starts, so the two sends run one after the other.
        await SendAsync(telemetryEvent, "telemetry");
        
        // These prefixes gain a dot in AddIndicateElementData, giving keys such as "Source.App"
        // and "Target.Domain" in the data collection copy of the event.
        if (schemaMatching.SourceSchema.IndicateElementData != null)
        {
            AddIndicateElementData(telemetryEvent, schemaMatching.SourceSchema.IndicateElementData, "Source");
        }
        
        if (schemaMatching.TargetSchema.IndicateElementData != null)
        {
            AddIndicateElementData(telemetryEvent, schemaMatching.TargetSchema.IndicateElementData, "Target");
        }
   
        // Unlike SendSchemaAsync, both sides' images and DOM analyses go into one payload;
        // RawElements is null-checked here, so a missing list yields null instead of JSON.
        await Task.Run(() =>
        {
            var data = new DataCollection
            {
                TelemetryEvent = telemetryEvent,
                SourceImageBase64 = schemaMatching.SourceSchema.ImageBase64,
                SourcePdfBase64 = schemaMatching.SourceSchema.IndicateElementData?.PdfInfo?.Base64,
                TargetImageBase64 = schemaMatching.TargetSchema.ImageBase64,
                TargetImageCVAnalysisBase64 = (schemaMatching.TargetSchema.DetectionData as DOMDetectionData)?.DOMCVData?.CVAnalysisImageBase64,
                PostExecutionTargetImageBase64 = postExecutionTargetImageBase64,
                TargetDOMAnalysis = schemaMatching.TargetSchema.CanCollectMetadata() ? schemaMatching.TargetSchema.RawElements?
                    .OfType<DOMRawUiNodeElement>()
                    .Select(e => e.ToDOMElement())
                    .ToArray().ToJson(Formatting.None, true, true): null,
                SourceDOMAnalysis = schemaMatching.SourceSchema.CanCollectMetadata() ? schemaMatching.SourceSchema.RawElements?
                    .OfType<DOMRawUiNodeElement>()
                    .Select(e => e.ToDOMElement())
                    .ToArray().ToJson(Formatting.None, true, true) : null
            };
            // The name is left empty because a matching covers two elements rather than one
            // indicated element.
            return _dataCollectionService.SendDataCollectionAsync(new DataCollectionRequest
            {
                Data = data,
                Name = string.Empty,
                Type = DataCollectionType.SourceDestinationMatching,
                OperationId = operationId,
                DestinationId = destinationId
            });
        });
    }
    
    /// <summary>
    /// Machine and locale details sent only with the Startup application event.
    /// </summary>
    private void AddStartAppEventProperties(TelemetryEvent telemetryEvent)
    {
        telemetryEvent.Add("OSVersion", Environment.OSVersion);
        telemetryEvent.Add("SystemLanguage", CultureInfo.InstalledUICulture);
        telemetryEvent.Add("ProductLanguage", CultureInfo.CurrentUICulture);
        telemetryEvent.Add("UserCountry", RegionInfo.CurrentRegion.DisplayName);
        // Classifies the machine by battery presence only: no system battery means "Desktop", any
        // other charge status means "Laptop".
        telemetryEvent.Add("DeviceType", System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus == System.Windows.Forms.BatteryChargeStatus.NoSystemBattery ? "Desktop" : "Laptop");
        // These WPF values are in device-independent units, so on a scaled display they differ
        // from the physical pixel count.
        telemetryEvent.Add("ScreenWidth", System.Windows.SystemParameters.PrimaryScreenWidth);
        telemetryEvent.Add("ScreenHeight", System.Windows.SystemParameters.PrimaryScreenHeight);
        // InstallationId is sent only when an integration config is present.
        var config = _operationModeService.IntegrationConfig;
        if (config != null)
        {
            telemetryEvent.Add("InstallationId", config.InstallationId);
        }
    }
    
    /// <summary>The kind and the number of elements of one side's schema, under the side's prefix.</summary>
    private static void AddSchema(TelemetryEvent telemetryEvent, Schema schema, string prefix)
    {
        // A null schema still produces both keys: Type is null and Length is 0.
        telemetryEvent.Add($"{prefix}Type", schema?.Technology);
        telemetryEvent.Add($"{prefix}Length", schema?.GetElements().Count() ?? 0);
    }

    /// <summary>
    /// Null transformations become empty strings so each position in the JSON array still lines up
    /// with the element at that position.
    /// </summary>
    private static string GetTransformations(IReadOnlyCollection<ISchemaElement> elements)
    {
        return elements.Select(e => e.Transformation ?? string.Empty).ToArray().ToJson(Formatting.None, false, true);
    }

    /// <summary>
    /// Adds the fields both sides share; times and counts are copied from the request without
    /// further calculation.
    /// </summary>
    private static void AddAnalysisRequest(TelemetryEvent telemetryEvent, AnalysisTelemetryRequest request, string prefix)
    {
        // A null prefix becomes empty, so the keys are then plain names such as "IsBackground".
        prefix = prefix ?? "";
        AddSlimIndicateElementData(telemetryEvent, request.IndicateElementData, prefix);
        telemetryEvent.Add($"{prefix}IsBackground", request.IsBackground);
        telemetryEvent.Add($"{prefix}DetectionType", request.DetectionTypeData.DetectionType);
        telemetryEvent.Add($"{prefix}Length", request.NumberOfElements);
        telemetryEvent.Add($"{prefix}IndicateElementTime", request.IndicateElementCompletionTime);
        telemetryEvent.Add($"{prefix}DetectionCompletionTime", request.DetectionCompletionTime);
        telemetryEvent.Add($"{prefix}AnalysisTime", request.AnalysisTime);
        telemetryEvent.Add($"{prefix}TotalTime", request.TotalTime);
        // CustomModelIdentifier is written only when a custom model was used.
        if (request.DetectionTypeData.CustomModelIdentifier != null)
        {
            telemetryEvent.Add($"{prefix}CustomModelIdentifier", request.DetectionTypeData.CustomModelIdentifier);
        }
    }

    /// <summary>
    /// Begins a new operation: a fresh event container, the given operation id, and a cleared
    /// destination id so requests are not filed under the previous operation's destination.
    /// </summary>
    public void StartOperation(string id)
    {
        _operationEvents = new ApplicationOperationEvents();
        _httpClientBuilder.SetOperationId(id);
        _httpClientBuilder.SetDestinationId(string.Empty);
    }

    /// <summary>
    /// Saves the current operation id and event container as the state RevertOperation returns to.
    /// </summary>
    public void ConfirmOperation()
    {
        _lastConfirmedOperationId = _httpClientBuilder.GetOperationId();
        _lastConfirmedOperation = _operationEvents;
    }

    /// <summary>
    /// Restores the operation id and event container saved by the last ConfirmOperation; the
    /// destination id is not restored.
    /// </summary>
    public void RevertOperation()
    {
        _httpClientBuilder.SetOperationId(_lastConfirmedOperationId);
        _operationEvents = _lastConfirmedOperation;
    }

    /// <summary>
    /// Sets the destination id that later data collection requests capture, until
    /// ResetDestinationId or StartOperation clears it.
    /// </summary>
    public void AddNewDestinationId(string dataId)
    {
        _httpClientBuilder.SetDestinationId(dataId);
    }

    public void ResetDestinationId()
    {
        _httpClientBuilder.SetDestinationId(string.Empty);
    }

    /// <summary>
    /// Sends nothing; it stores the info in the current operation's source or destination slot,
    /// replacing any earlier value for that side, and the analysis requests later read IsBackground
    /// from it.
    /// </summary>
    public void SendIndicatedElementInfoEvent(IndicatedElementTelemetryInfo indicatedElementInfo)
    {
        if (indicatedElementInfo.IsSource)
        {
            _operationEvents.SourceInfo = indicatedElementInfo;
        }
        else
        {
            _operationEvents.DestinationInfo = indicatedElementInfo;
        }
    }

    /// <summary>
    /// Requires StartOperation to have run, since events go into the container it creates.
    /// </summary>
    public void AddApplicationEvent(IApplicationEvent applicationEvent)
    {
        _operationEvents.AddApplicationEvent(applicationEvent);
    }

    /// <summary>
    /// Builds the analysis aggregation from the events recorded during the operation and sends it
    /// without awaiting; errors while building it are logged and not rethrown.
    /// </summary>
    public void SendStartingExecutionEvent(StartExecutionTelemetryRequest startExecutionTelemetryRequest)
    {
        try
        {
            var sourceIdentifier = startExecutionTelemetryRequest.SourceSchema.GetTelemetrySchemaIdentifier();
            // The wait time is charged to one side only: to the destination if the wait happened
            // during paste, otherwise to the source, and the other side gets 0.
            var (waitedInPasteOperation, waitForDetectionsTime) = GetWaitForDetectionDuration(sourceIdentifier);
            var sourceAnalysisTelemetryRequest = GetSourceAnalysisTelemetryRequest(
                startExecutionTelemetryRequest.SourceSchema,
                waitedInPasteOperation ? 0 : waitForDetectionsTime);
            var destinationAnalysisTelemetryRequest = GetDestinationAnalysisTelemetryRequest(
                startExecutionTelemetryRequest.DestinationSchema,
                waitedInPasteOperation ? waitForDetectionsTime : 0);
            // Total analysis time is the sum of the source and destination analysis times and the
            // duration of the last schema match recorded for this source.
            var totalAnalysisTime = 
                sourceAnalysisTelemetryRequest.AnalysisTime 
                + destinationAnalysisTelemetryRequest.AnalysisTime 
                + _operationEvents.GetLastSchemaEvent(sourceIdentifier, EventSource.Matching, ApplicationEventType.MatchSchema).GetEventDuration();
            var analysisAggregationTelemetryRequest = new AnalysisAggregationTelemetryRequest
            {
                AnalysisTime = totalAnalysisTime,
                IsAutoHideRibbonEnabled = startExecutionTelemetryRequest.IsAutoHideRibbonEnabled,
                IsMapperEnforced = startExecutionTelemetryRequest.IsMapperEnforced,
                SourceAnalysisTelemetryRequest = sourceAnalysisTelemetryRequest,
                DestinationAnalysisTelemetryRequest = destinationAnalysisTelemetryRequest
            };
            // Sent without awaiting, so the caller is not delayed by the network call; the try
            // block covers only the synchronous part of building and starting it.
            SendAnalysisAggregationEvent(analysisAggregationTelemetryRequest).DoNotAwait();
        }
        catch (Exception e)
        {
            // Any failure while reading events or schemas is only logged, so starting execution
            // never fails because of telemetry.
            Logger.Exception(e);
        }
    }

    /// <summary>
    /// Before forwarding to the base, records a timed event for the current operation: source
    /// detections as a DetectSchema event keyed by the schema identifier, destination detections as
    /// an unkeyed AwaitDetections event.
    /// </summary>
    public override Task SendDetectionEvent(bool isSource, Schema schema)
    {
        ApplicationEvent applicationEvent = isSource ?
            new ApplicationSchemaEvent(schema.GetTelemetrySchemaIdentifier(), EventSource.Source,  schema.DetectionStartTime, schema.DetectionEndTime, ApplicationEventType.DetectSchema) :
            new ApplicationEvent(EventSource.Destination,  schema.DetectionStartTime, schema.DetectionEndTime, ApplicationEventType.AwaitDetections);
        AddApplicationEvent(applicationEvent);
        return base.SendDetectionEvent(isSource, schema);
    }
    
    /// <summary>
    /// Records the match as a MatchSchema event keyed by the source identifier;
    /// SendStartingExecutionEvent adds its duration to the total analysis time.
    /// </summary>
    public override Task SendSchemaMatchingEvent(Schema sourceSchema, Schema destinationSchema, DateTime startTime, DateTime? endTime)
    {
        var applicationEvent = new ApplicationSchemaEvent(sourceSchema.GetTelemetrySchemaIdentifier(), EventSource.Matching, startTime, endTime, ApplicationEventType.MatchSchema);
        AddApplicationEvent(applicationEvent);
        return base.SendSchemaMatchingEvent(sourceSchema, destinationSchema, startTime, endTime);
    }

    /// <summary>
    /// Each timing is the duration of the last matching event recorded in this operation:
    /// non-schema events by side and type, and schema events also by the source schema identifier.
    /// </summary>
    private SourceAnalysisTelemetryRequest GetSourceAnalysisTelemetryRequest(Schema sourceSchema, double waitForDetectionsTime)
    {
        var operationInfo = _operationEvents.SourceInfo;
        var sourceIdentifier = sourceSchema.GetTelemetrySchemaIdentifier();
        return new SourceAnalysisTelemetryRequest
        {
            IsBackground = operationInfo.IsBackground,
            IndicateElementData = sourceSchema.IndicateElementData,
            DetectionTypeData = sourceSchema.DetectionTypeData,
            NumberOfElements = sourceSchema.GetElements().Count(),
            IndicateElementCompletionTime = _operationEvents.GetLastNonSchemaEvent(EventSource.Source,
                ApplicationEventType.RetrieveDetections).GetEventDuration(),
            ClassificationCompletionTime = _operationEvents.GetLastNonSchemaEvent(EventSource.Source,
                ApplicationEventType.ClassifyElement).GetEventDuration(),
            UserClassificationTime = _operationEvents.GetLastNonSchemaEvent(EventSource.Source,
                ApplicationEventType.UserClassifyElement).GetEventDuration(),
            DetectionCompletionTime = _operationEvents.GetLastSchemaEvent(sourceIdentifier, EventSource.Source,
                ApplicationEventType.DetectSchema).GetEventDuration(),
            LazySchemaCompletionTime = _operationEvents.GetLastSchemaEvent(sourceIdentifier, EventSource.Source,
                ApplicationEventType.RetrieveLazySchema).GetEventDuration(),
            WaitedForDetectionsTime = waitForDetectionsTime,
        };
    }

    /// <summary>
    /// The destination's detection time comes from the AwaitDetections event that
    /// SendDetectionEvent records for destination schemas.
    /// </summary>
    private DestinationAnalysisTelemetryRequest GetDestinationAnalysisTelemetryRequest(Schema destinationSchema, double waitForDetectionsTime)
    {
        var operationInfo = _operationEvents.DestinationInfo;
        return new DestinationAnalysisTelemetryRequest
        {
            IsBackground = operationInfo.IsBackground,
            IndicateElementData = destinationSchema.IndicateElementData,
            DetectionTypeData = destinationSchema.DetectionTypeData,
            NumberOfElements = destinationSchema.GetElements().Count(),
            IndicateElementCompletionTime = _operationEvents.GetLastNonSchemaEvent(EventSource.Destination,
                ApplicationEventType.RetrieveDetections).GetEventDuration(),
            DetectionCompletionTime = _operationEvents.GetLastNonSchemaEvent(EventSource.Destination,
                ApplicationEventType.AwaitDetections).GetEventDuration(),
            WaitedForDetectionsTime = waitForDetectionsTime,
        };
    }

    /// <summary>
    /// Deconstructed by SendStartingExecutionEvent into the side flag and the duration.
    /// </summary>
    private record WaitForDetectionDurationResult(bool WaitedInPasteOperation, double Duration);
    
    /// <summary>
    /// Decides which side's wait counts by comparing the start times of the last wait events on
    /// each side.
    /// </summary>
    private WaitForDetectionDurationResult GetWaitForDetectionDuration(string sourceIdentifier)
    {
        var destinationWaitEvent = _operationEvents.GetLastNonSchemaEvent(EventSource.Destination, ApplicationEventType.WaitForDetection);
        var sourceWaitSchemaEvent = _operationEvents.GetLastSchemaEvent(sourceIdentifier, EventSource.Source, ApplicationEventType.WaitForDetection);
        // A missing event counts as DateTime.MinValue, so ties, including both events missing,
        // fall to the source branch; a destination wait starting at second 5 and a source wait at
        // second 2 takes the destination branch.
        if ((destinationWaitEvent?.GetStartTime() ?? DateTime.MinValue) > (sourceWaitSchemaEvent?.GetStartTime() ?? DateTime.MinValue))
        {
            // Destination case: the duration of the last AwaitDetections event plus the
            // destination wait event's own duration.
            var waitForDetectionsTime = _operationEvents
                                        .GetLastNonSchemaEvent(EventSource.Destination,
                                            ApplicationEventType.AwaitDetections)
                                        .GetEventDuration() +
                                    destinationWaitEvent.GetEventDuration();
            return new(true, waitForDetectionsTime);
        }    
        // Source case: the last DetectSchema duration for this source plus the source wait event's
        // duration.
        var duration =  _operationEvents
                            .GetLastSchemaEvent(sourceIdentifier, EventSource.Source,
                                ApplicationEventType.DetectSchema)
                            .GetEventDuration() +
                        sourceWaitSchemaEvent.GetEventDuration();
        return new(false, duration);
    }
}
