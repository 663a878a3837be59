/*
 * Contract for the connector's Xray test execution records, each tied to a TmTestExecutionId and a
 * connection. The update methods return collections, so one update can yield several records, and
 * one variant limits an update to a single connection. Other members store the linked Jira id and
 * key, list the executions or connection ids for a TmTestExecutionId, and list TmTestExecutionIds
 * with a single connection for a given connection id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.XRay.Connector.Services
{
    public interface IXRayTestExecutionService
    {
        Task<XRayTestExecutionDto> CreateXRayTestExecutionAsync(CreateXRayTestExecution createXRayTestExecution);

        Task<IEnumerable<XRayTestExecutionDto>> UpdateXRayTestExecutionsAsync(UpdateXRayTestExecution updateXRayTestExecution);
        
        Task<IEnumerable<XRayTestExecutionDto>> UpdateXRayTestExecutionsForConnectionAsync(UpdateXRayTestExecution updateXRayTestExecution, Guid connectionId);
        
        Task<XRayTestExecutionDto> UpdateXRayTestExecutionJiraLinkAsnyc(Guid id, long jiraId, string jiraKey);

        Task<List<XRayTestExecutionDto>> GetXRayTestExecutionsByTmTestExecutionIdAsync(Guid tmTestExecutionId);
        Task<List<Guid>> GetXRayConnectionIdsByTmTestExecutionIdAsync(Guid tmTestExecutionId);

        Task<IEnumerable<Guid>> GetTmTestExecutionIdsWithSingleConnectionByConnectionIdAsync(Guid connectionId);

        Task DeleteXRayTestExecutionsByConnectionIdAsync(Guid connectionId);
    }
}
