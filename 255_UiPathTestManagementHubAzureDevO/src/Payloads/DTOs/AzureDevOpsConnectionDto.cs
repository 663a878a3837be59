/*
 * Connection DTO filled from AzureDevOpsConnectionEntity by AutoMapper. Unlike the command types,
 * it has no JSON name attributes.
 */
using System;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs
{
    public class AzureDevOpsConnectionDto
    {
        public Guid Id { get; set; }
        public string DefectType { get; set; }
        public string ServerUrl { get; set; }
        public string PersonalAccessToken { get; set; }
        public string ProjectName { get; set; }
        public Guid TmProjectId { get; set; }
        public string Token { get; set; }
    }
}
