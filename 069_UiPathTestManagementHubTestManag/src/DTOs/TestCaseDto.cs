/*
 * Test case payload built on BaseDto: the project, key, version and input parameters, plus links
 * to an automation, a container and a connector test case. Most properties are virtual so that
 * TestCaseLegacyDto can override them with snake_case JSON names.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseDto : BaseDto
    {
        [JsonProperty("projectId")]
        public virtual Guid ProjectId { get; set; }

        [JsonProperty("objKey")]
        public virtual string ObjKey { get; set; }

        /// <summary>
        /// No name is given, so the JSON key is Version. It is also not virtual, so the legacy DTO
        /// keeps that same key.
        /// </summary>
        [JsonProperty]
        public string Version { get; set; }

        [JsonProperty("inputParams")]
        public virtual string InputParams { get; set; }

        /// <summary>
        /// Nullable, so a test case need not be linked to any automation.
        /// </summary>
        [JsonProperty("automationId")]
        public virtual Guid? AutomationId { get; set; }
        [JsonProperty("containerId")]
        public virtual Guid ContainerId { get; set; }

        [JsonProperty("automationTestCaseName")]
        public virtual string AutomationTestCaseName { get; set; }

        [JsonProperty("automationProjectName")]
        public virtual string AutomationProjectName { get; set; }

        [JsonProperty("foreignReference")]
        public virtual string ForeignReference { get; set; }

        [JsonProperty("connectorTestCaseId")]
        public virtual Guid? ConnectorTestCaseId { get; set; }
    }
}
