/*
 * Client contract for the Xray API: it imports execution results for a connection and returns the
 * resulting test execution issue, and it validates a connection's settings.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.XRayApi.Serialization.Get;
using UiPath.TestManagementHub.XRay.Connector.XRayApi.Serialization.Post;

namespace UiPath.TestManagementHub.XRay.Connector.XRayApi
{
    public interface IXRayApiClient
    {
        Task<TestExecIssue> ImportExecutionResultsAsync(Guid connectionId, ImportExecutionResults executionResults);

        Task ValidateConnectionAsync(XRayConnectionDto xRayConnectionDto);
    }
}
