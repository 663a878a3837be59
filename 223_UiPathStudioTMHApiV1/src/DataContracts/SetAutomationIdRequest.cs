namespace UiPath.Studio.TMHApi.V1.DataContracts
{
    using Newtonsoft.Json;

    /// <summary>
	/// Arguments for the Set Automation Id operation.
	/// </summary>
	[System.Obsolete("Will be removed in 21.4.")]
    internal class SetAutomationIdRequest
    {
        /// <summary>
		/// Case ID of the Test Manager test case
		/// </summary>
		[JsonProperty("test_case_id")]
        public string TestCaseId { get; set; }

        /// <summary>
		/// Full id of the automation (whole path)
		/// </summary>
		[JsonProperty("automation_id")]
        public string AutomationId { get; set; }

        /// <summary>
		/// Unique identifier of this call.
		/// </summary>
		[JsonProperty("correlation_id")]
        public string CorrelationId { get; set; }

        /// <summary>
        /// Sent alongside AutomationId so the server gets readable names, not just the path.
        /// </summary>
        [JsonProperty("automation_test_case_name")]
        public string AutomationTestCaseName { get; set; }

        [JsonProperty("automation_project_name")]
        public string AutomationProjectName { get; set; }
    }
}
