/*
 * Passes refactoring calls straight to the inner refactoring service held by the proxy base, which
 * is built with the app domain controller. The calls cover invoke-workflow support, remapping file
 * references in a designer, and replacing write lines with an invoke.
 */
using System.Collections.Generic;

using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Proxies
{
    internal class ProjectItemRefactoringServiceProxy : MarshalByRefServiceProxyBase<IRefactoringsService>, IProjectItemRefactoringServiceProxy
    {
        public ProjectItemRefactoringServiceProxy(IAppDomainController appDomainController)
            : base(appDomainController)
        {
        }

        public bool HasInvokeWorkflowSupport => this.InnerService.HasInvokeWorkflowSupport;

        public void RemapFileReferencesInDesigner(string workflowId, Dictionary<string, string> changedRelativePaths)
        {
            this.InnerService.RemapFileReferencesInDesigner(workflowId, changedRelativePaths);
        }

        /// <summary>
        /// The inner service's result is returned unchanged.
        /// </summary>
        public bool ReplaceWriteLinesWithInvoke(string workflowId, string invokedWorkflowPath)
        {
            return this.InnerService.ReplaceWriteLinesWithInvoke(workflowId, invokedWorkflowPath);
        }
    }
}
