using System.Collections.Generic;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Workflow.Shared.WorkflowAnalyzer
{
    /// <summary>
    /// Gathers an analysis run's enabled rules and the errors it raised, and writes them as one
    /// results file under the project's folder, as the governance policy asks.
    /// </summary>
    public interface IAnalyzerResultsPacker
    {
        void SetProjectDirectory(string projectDirectory);

        void AddEnabledRules(IReadOnlyCollection<ConfigurationEntry> rules);

        void AddError(ErrorSource errorSource);

        void ExportRuleResults(string fileName);

        /// <summary>Forgets the gathered rules and errors (and the written file too when deleteExported).</summary>
        void Cleanup(bool deleteExported);
    }
}
