/*
 * Two service contracts. The first edits workflows, addressed by workflow id or file path: it
 * exports them, inserts activities, manages variables and arguments, imports namespaces and
 * refreshes workflow information. The second loads migrations from an assembly container and
 * applies them to XAML files.
 */
using System.Activities;
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Search;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IWorkflowManagementService
    {
        void ExportToExcel(string fileName, string workflowId);

        void InsertActivity(string workflowId, string activityClassName, ActivitySearchContext searchContext);

        void RemoveUnusedVariables(string workflowId);

        /// <summary>
        /// Returns an AppDomainAwaitable rather than a plain bool, so callers await the import
        /// result instead of blocking on it.
        /// </summary>
        AppDomainAwaitable<bool> ImportNamespacesFromPackage(string workflowId, string packageId);

        AppDomainAwaitable<bool> ImportNamespacesFromWebService(string workflowId, string webServiceId);

        void UpdateWorkflowInformationById(string workflowId);

        void UpdateWorkflowInformationByFileName(string fileName);

        /// <summary>
        /// defaultValueExpression is optional; leaving it out passes null.
        /// </summary>
        void AddVariableByFileName(string filePath, string variableName, string variableType, string defaultValueExpression = null);

        void AddOrUpdateVariables(string workflowId, IEnumerable<VariableModel> variables);

        /// <summary>
        /// Generic over the default value's type; if the caller leaves defaultValueExpression out,
        /// default(T) is passed, such as 0 for int or null for reference types.
        /// </summary>
        void AddLiteralArgument<T>(string workflowId, string name, ArgumentDirection argumentDirection, T defaultValueExpression = default);

        List<WorkflowArgumentInfo> GetWorkflowArguments(string filePath);

        bool HasArgumentWithDirection(string filePath, ArgumentDirection direction);
    }

    public interface IXamlMigrationServiceProxy
    {
        void LoadMigrations(Studio.Plugin.Workflow.Shared.Services.Interfaces.IAssemblyContainer assemblyContainer);

        /// <summary>
        /// Apply the migrations on a filename.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        void ApplyMigration(string fileName);
    }
}
