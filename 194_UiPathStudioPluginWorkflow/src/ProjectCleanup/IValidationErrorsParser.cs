/*
 * Contract for inspecting validation output. It detects migration errors from either a validation
 * result or raw error strings, detects import-related errors against a list of imports, and builds
 * cleanup fixes for the given workflows in an expression language.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.ProjectCleanup;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup
{
    internal interface IValidationErrorsParser
    {
        bool HasMigrationErrors(ValidationOperationResult validationResult);
        bool HasMigrationErrors(IEnumerable<string> errors);
        bool HasImportsErrors(IReadOnlyCollection<string> errors, IReadOnlyCollection<string> imports);
        IReadOnlyCollection<WorkflowCleanupFix> GetCleanupFixes(IEnumerable<string> workflows, ExpressionLanguage expressionLanguage, ValidationOperationResult validationResult);
    }
}
