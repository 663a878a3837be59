/*
 * Contract for the Xray test case records kept by the connector. The webhook controller calls
 * CreateXRayTestCaseAsync, UpdateXRayTestCaseAsync and DeleteXrayTestCaseAsync with the route
 * token and the parsed TMHWebhook, and passes forceCreation only to updates. The other members
 * read, relink or delete records by id, by TmTestCaseId or by connection id.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.XRay.Connector.Services
{
    public interface IXRayTestCaseService
    {
        Task<XRayTestCaseDto> GetXRayTestCaseByIdAsync(Guid id);
        Task<XRayTestCaseDto> GetXRayTestCaseByTmTestCaseIdAsync(Guid tmTestCaseId);
        Task<XRayTestCaseDto> UpdateTmTestCaseIdAsync(Guid xRayConnectorTestCaseId, Guid tmTestCaseId);
        Task<XRayTestCaseDto> CreateXRayTestCaseAsync(string token, TMHWebhook webhookResponse);
        Task<XRayTestCaseDto> UpdateXRayTestCaseAsync(string token, TMHWebhook webhookResponse, bool forceCreation = false);
        Task DeleteXRayTestCaseAsync(Guid id);
        Task DeleteXRayTestCasesByConnectionIdAsync(Guid connectionId);
        Task DeleteXrayTestCaseAsync(string token, TMHWebhook webhookResponse);
        Task<string> GetTestKeyByTmTestCaseIdAndConnectionIdAsync(Guid id, Guid connectionId);
        Task<XRayTestCaseDto> UpdateAutomationIdAsync(Guid tmTestCaseId, Guid? automationId);
    }
}
