/*
 * Carries the input for a test-case generation task: the requirement, project and LLM activity
 * ids, plus the user context, tenant and account identity the work runs under.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks
{
    public class GenerateTestCasesBackgroundTaskArgs
    {
        public Guid RequirementId { get; set; }

        public Guid ProjectId { get; set; }

        public Guid LlmActivityId { get; set; }

        public UserContext UserContext { get; set; }

        public string TenantName { get; set; }

        public Guid AccountId { get; set; }

        public string AccountName { get; set; }
    }
}
