/*
 * Supplies Jira Server defect KPIs by passing the server API client factory and connector factory
 * to JiraDefectKPIServiceBase; the plugin initializer registers it as the scoped
 * IDefectKPIService.
 */
using AutoMapper;
using System.Net.Http;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.Jira.Connector.Services.Impl;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;

namespace UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;

public class JiraServerDefectKPIService(JiraServerApiClientFactory jiraApiClientFactory, IJiraConnectionService jiraConnectionService, JiraServerConnectorFactory jiraConnectorFactory, IMapper mapper) : JiraDefectKPIServiceBase(jiraApiClientFactory, jiraConnectionService, jiraConnectorFactory, mapper) {
}
