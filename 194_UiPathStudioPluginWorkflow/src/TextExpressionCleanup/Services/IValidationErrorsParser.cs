/*
 * Internal contract that checks for migration errors, either in a validation result or in raw
 * error strings, and builds the cleanup fixes for a project from a validation result.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Models;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services
{
    internal interface IValidationErrorsParser
    {
        bool HasMigrationErrors(ValidationOperationResult validationResult);

        bool HasMigrationErrors(IEnumerable<string> errors);

        IReadOnlyCollection<WorkflowCleanupFix> GetProjectCleanupFixes(IWorkflowProjectModel project, ValidationOperationResult validationResult);
    }
}
