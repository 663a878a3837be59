using System.Diagnostics;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Threading;
using System;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IInvokeWorkflowProxy
{
    bool HasInvokeWorkflowSupport { get; }

    AppDomainAwaitable<string> ShowExtractAsWorkflowPrompt(ExtractAsWorkflowPromptData promptData);

    void OpenInvokedWorkflow(string invokedPath);
}
