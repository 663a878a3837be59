/*
 * Exposes the shared Jira connector endpoints for the basic-auth Jira Cloud connector, routed per
 * project under API version 2.0 and backed by the basic-auth configuration service. Callers must
 * satisfy the IsLicensedUser policy and hold the ProjectSettings.CRUD permission on the project.
 */
using System.Net;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Controllers;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraCloud.Connector.Services;
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Controllers
{
    /// <summary>
    /// The [controller] token resolves to the class name without its Controller suffix, so routes
    /// take the form api/v{version}/{projectId}/JiraCloudBasicAuthConnector.
    /// </summary>
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/[controller]")]
    [UiAuthorize("IsLicensedUser")]
    [ProducesResponseType((int)HttpStatusCode.Forbidden)]
    [HasPermissionOnProject("ProjectSettings.CRUD")]
    public class JiraCloudBasicAuthConnectorController : JiraConnectorControllerBase
    {
        public JiraCloudBasicAuthConnectorController(ILogger<JiraCloudBasicAuthConnectorController> logger,
            IJiraCloudBasicAuthConfigurationService jiraConfigurationService,
            IOperationContextAccessor operationContextAccessor,
            IMaskingService maskingService) : base(logger, jiraConfigurationService, operationContextAccessor, maskingService)
        {
        }

        /// <summary>
        /// Same string as JiraCloudBasicAuthConnector.Name and the key under which the plugin
        /// initializer registers the defect command handler.
        /// </summary>
        protected override string ConnectorType => "JiraCloudBasicAuth";
    }
}
