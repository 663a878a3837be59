/*
 * Holds the project's code editor settings, starting from a default instance. UpdateSettings
 * replaces the whole object first and then raises CodeEditorSettingsChanged through
 * AsyncEventInvoker.SafeInvokeAsync, so handlers that read the property see the new value.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts.CodedWorkflow;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;

internal class CodeSettingsProjectEndpoint : ICodeSettingsProjectEndpoint
{
    public CodeSettingsProjectEndpoint()
    {
        CodeEditorSettings = new CodeEditorSettings();
    }

    public CodeEditorSettings CodeEditorSettings { get; private set; }

    public event AsyncEventHandler<EventArgs> CodeEditorSettingsChanged;

    public async Task UpdateSettings(CodeEditorSettings codeEditorSettings)
    {
        CodeEditorSettings = codeEditorSettings;
        await AsyncEventInvoker.SafeInvokeAsync(CodeEditorSettingsChanged, this, EventArgs.Empty);
    }
}
