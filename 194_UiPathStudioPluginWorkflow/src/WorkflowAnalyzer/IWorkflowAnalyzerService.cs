using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    /// <summary>
    /// The workflow analyzer as the plug-in drives it: start, restart and stop the out-of-process
    /// analyzer, read and save its rules, and analyze files, a project definition or a project.
    /// The project's assemblies are handed over with SetAssemblyContainer (or LoadAssemblies) before initialization.
    /// </summary>
    public interface IWorkflowAnalyzerService : IDisposable
    {
        void Shutdown();

        Task<bool> CancelAll();

        Task<bool> InitializeWorkflowAnalyzer(string projectFolder);

        Task<bool> RestartWorkflowAnalyzerProxy(string projectFolder);

        Task<IReadOnlyCollection<ConfigurationEntry>> GetRulesAsync();

        Task<bool> SaveRulesAsync(IReadOnlyCollection<ConfigurationEntry> rules);

        Task<bool> NotifyConfigurationChanged();

        void SetAssemblyContainer(IProjectAssemblyContainer container);

        /// <summary>Hands over the assemblies that a loaded container holds, as SetAssemblyContainer does.</summary>
        void LoadAssemblies(UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IAssemblyContainer container);

        Task<bool> AnalyzeFiles(ProjectWorkItem args);

        Task<bool> AnalyzeProjectDefinition(ProjectWorkItem args);

        Task<bool> AnalyzeProject(ProjectWorkItem args);
    }
}
