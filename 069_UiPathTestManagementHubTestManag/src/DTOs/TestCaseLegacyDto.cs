/*
 * Presents a test case under snake_case JSON keys. It overrides the virtual properties of
 * TestCaseDto, and created_by and updated_by from BaseDto, so the same values serialize under the
 * older names. The copy constructor turns a current TestCaseDto into this shape.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLegacyDto : TestCaseDto
    {
        /// <summary>
        /// Copies every listed property one by one; reference values such as strings are shared
        /// with tc, not cloned. A null tc throws NullReferenceException at the first read. Version
        /// is copied but not overridden, so it still serializes under the key Version.
        /// </summary>
        public TestCaseLegacyDto(TestCaseDto tc)
        {
            Id = tc.Id;
            Name = tc.Name;
            Description = tc.Description;
            Created = tc.Created;
            CreatedBy = tc.CreatedBy;
            Updated = tc.Updated;
            UpdatedBy = tc.UpdatedBy;
            ProjectId = tc.ProjectId;
            ObjKey = tc.ObjKey;
            Version = tc.Version;
            InputParams = tc.InputParams;
            AutomationId = tc.AutomationId;
            ContainerId = tc.ContainerId;
            AutomationTestCaseName = tc.AutomationTestCaseName;
            AutomationProjectName = tc.AutomationProjectName;
            ForeignReference = tc.ForeignReference;
            ConnectorTestCaseId = tc.ConnectorTestCaseId;
        }

        /// <summary>
        /// Lets Json.NET create an empty instance and fill it from snake_case JSON.
        /// </summary>
        public TestCaseLegacyDto() {}

        [JsonProperty("created_by")]
        public override Guid? CreatedBy { get; set; }

        [JsonProperty("updated_by")]
        public override Guid? UpdatedBy { get; set; }

        [JsonProperty("project_id")]
        public override Guid ProjectId { get; set; }

        [JsonProperty("obj_key")]
        public override string ObjKey { get; set; }

        [JsonProperty("input_params")]
        public override string InputParams { get; set; }

        [JsonProperty("automation_id")]
        public override Guid? AutomationId { get; set; }

        [JsonProperty("container_id")] 
        public override Guid ContainerId { get; set; }

        [JsonProperty("automation_test_case_name")]
        public override string AutomationTestCaseName { get; set; }

        [JsonProperty("automation_project_name")]
        public override string AutomationProjectName { get; set; }

        [JsonProperty("foreign_reference")]
        public override string ForeignReference { get; set; }

        [JsonProperty("connector_test_case_id")]
        public override Guid? ConnectorTestCaseId { get; set; }
    }
}
