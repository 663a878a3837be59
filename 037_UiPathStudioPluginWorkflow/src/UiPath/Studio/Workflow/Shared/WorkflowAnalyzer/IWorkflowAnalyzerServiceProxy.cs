using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Services;

namespace UiPath.Studio.Workflow.Shared.WorkflowAnalyzer
{
    /// <summary>
    /// The shell's side of the workflow analyzer: its analyze commands (whose state the ribbon's
    /// combined validate-and-analyze commands follow), its enabled rules, and the analysis of a
    /// document or of the project. Each analysis answers whether it ran.
    /// </summary>
    public interface IWorkflowAnalyzerServiceProxy
    {
        TaskCommand AnalyzeProjectCommand { get; }

        TaskCommand AnalyzeActiveFileCommand { get; }

        Task<IReadOnlyCollection<ConfigurationEntry>> GetRulesAsync();

        /// <summary>Analyzes the workflow file; null for the active document.</summary>
        Task<bool> AnalyzeDocument(string filePath);

        /// <summary>Analyzes the project's files (null: all of them) for the reason given.</summary>
        Task<bool> AnalyzeProject(ValidationReason reason, IReadOnlyCollection<string> filePaths, bool showResults);
    }
}
