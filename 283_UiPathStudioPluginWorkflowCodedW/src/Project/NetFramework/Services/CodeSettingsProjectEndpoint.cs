/*
 * Exposes editor settings as null and accepts updates without storing them.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.CodedWorkflow;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    internal class CodeSettingsProjectEndpoint : ICodeSettingsProjectEndpoint
    {
        /// <summary>
        /// Always null, so consumers must handle missing settings; UpdateSettings does not change
        /// this value.
        /// </summary>
        public CodeEditorSettings CodeEditorSettings => null;

        public event AsyncEventHandler<EventArgs> CodeEditorSettingsChanged;

        public Task UpdateSettings(CodeEditorSettings codeEditorSettings)
        {
            return Task.CompletedTask;
        }
    }
}
