/*
 * Turns SAP change-impact messages into test case labels. The JSON payload string is deserialized,
 * and only entries whose trigger type matches the configured one (ignoring case) are kept. Their
 * argument keys are mapped through the configured prefix map into "prefix:value" labels. If any
 * labels result, one CreateTestCaseLabels command for the message's test case and project is sent
 * over the service bus. Configuration is read once in the constructor, and unparseable JSON is
 * logged and produces no command.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ImpactAnalysis.Abstractions.Events;
using UiPath.TestManagementHub.Sap.ImpactAnalysis.Payloads.DTOs;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Sap.ImpactAnalysis.Handlers;

public class SapChangeImpactPayloadHandler : BaseEventHandler, IHandle<SapChangeImpactPayload>
{
    private readonly ILogger<SapChangeImpactPayloadHandler> _logger;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly ChangeImpactAnalysisConfiguration _changeImpactAnalysisConfiguration;
    
    public SapChangeImpactPayloadHandler(
        ILogger<SapChangeImpactPayloadHandler> logger, 
        ISimpleServiceBus simpleServiceBus,
        IOperationContextAccessor operationContextAccessor,
        IOptions<ChangeImpactAnalysisConfiguration> changeImpactAnalysisConfiguration) 
        : base(simpleServiceBus)
    {
        _logger = logger;
        _simpleServiceBus = simpleServiceBus;
        _operationContextAccessor = operationContextAccessor;
        // Throws at construction when the options wrapper or its Value is null, so later reads of
        // SapConfiguration never see a null configuration object.
        _changeImpactAnalysisConfiguration = changeImpactAnalysisConfiguration?.Value ?? throw new ArgumentNullException(nameof(changeImpactAnalysisConfiguration));
    }

    public async Task Handle(SapChangeImpactPayload message)
    {
        _logger.LogInformation($"Received {nameof(SapChangeImpactPayload)}, CorrelationId: {message.CorrelationId}");
        
        var labelsExtracted = ExtractAndProcessLabels(message);
        
        // An empty label set sends nothing, so a payload with no matching entries leaves the test
        // case untouched.
        if (labelsExtracted.Any())
        {
            var detectChangeImpactLabels = (new CreateTestCaseLabels
            {
                TestCaseId = message.TestCaseId,
                ProjectId = message.ProjectId,
                Labels = labelsExtracted,
                SystemLabel = false,
            }).UseCommandContext(_operationContextAccessor);

            await _simpleServiceBus.Send(detectChangeImpactLabels);
        }
    }

    /// <summary>
    /// With NullValueHandling.Ignore, JSON nulls are skipped during deserialization rather than
    /// assigned to properties.
    /// </summary>
    private static readonly JsonSerializerSettings SapChangeImpactSerializationSettings = new JsonSerializerSettings
    {
        NullValueHandling = NullValueHandling.Ignore,
    };
    
    private List<string> ExtractAndProcessLabels(SapChangeImpactPayload message)
    {
        var payload = DeserializeResponseAsync(message);
        
        // A null DTO, from a parse failure or a literal "null" payload, and a missing or empty
        // data list both yield no labels.
        if(payload?.Data == null || !payload.Data.Any())
            return new List<string>();

        var triggerType = _changeImpactAnalysisConfiguration.SapConfiguration.TriggerType;
        var labelPrefixMap = _changeImpactAnalysisConfiguration.SapConfiguration.LabelPrefixMap;
        
        // For example, with a prefix map of {"tcode": "TC"}, an entry with args {"TCode": "VA01"}
        // becomes the key "tcode" and then the label "TC:VA01". Map keys must be lowercase to
        // match. Entries without args are skipped, and Distinct merges repeats across entries.
        return payload.Data
            .Where(d => string.Equals(d.TriggerType, triggerType, StringComparison.OrdinalIgnoreCase))
            .Where(d => d.labels != null)
            .SelectMany(d => d.labels.Where(kvp => labelPrefixMap.ContainsKey(kvp.Key.ToLower()))
                .Select(kvp => labelPrefixMap.GetValueOrDefault(kvp.Key.ToLower()) + ":" + kvp.Value))
            .Distinct()
            .ToList();
    }
    
    /// <summary>
    /// Returns null after logging the exception message when the payload cannot be parsed, so bad
    /// input never throws out of Handle.
    /// </summary>
    private SapChangeImpactDto DeserializeResponseAsync(SapChangeImpactPayload message)
    {
        try
        {
            return JsonConvert.DeserializeObject<SapChangeImpactDto>(message.Payload, SapChangeImpactSerializationSettings);
        }
        catch (Exception exception)
        {
            _logger.LogError("Sap Change Impact File invalid format: " + exception.Message);
        }

        return null;
    }
}
