// Stand-in for the workflow analyzer's shared contracts: the analyzer that runs in its own
// process, the factory that gives it, the callbacks it reports to, and the messages it reports
// (what a rule found, where, and how severe).
using System;
using System.Threading.Tasks;

namespace UiPath.Analyzer.Shared
{
    /// <summary>The analyzer, reached through its proxy.</summary>
    public interface IWorkflowAnalyzer
    {
        Task Shutdown();
    }

    /// <summary>Gives the analyzer of the open project.</summary>
    public interface IAnalyzerFactory : IDisposable, IAsyncDisposable
    {
        Task<IWorkflowAnalyzer> CreateWorkflowAnalyzer();
    }

    /// <summary>The kinds of template that the analyzer's rules tell apart.</summary>
    public enum TemplateType
    {
        DesignLibrary,
        TestCase,
        Execution
    }

    /// <summary>A template of the analyzed project: its file, its kind and (for a test case template) its data
    /// variation file. Two models of the same file, kind and data are equal.</summary>
    public class TemplateModel : IEquatable<TemplateModel>
    {
        public string Path { get; set; }

        public TemplateType Type { get; set; }

        public string DataVariation { get; set; }

        public bool Equals(TemplateModel other) =>
            other != null && Path == other.Path && Type == other.Type && DataVariation == other.DataVariation;

        public override bool Equals(object obj) => Equals(obj as TemplateModel);

        public override int GetHashCode() => ((Path?.GetHashCode() ?? 0) * 397 ^ (int)Type) * 397 ^ (DataVariation?.GetHashCode() ?? 0);
    }

    /// <summary>What the analyzer reports to, on the studio's side.</summary>
    public interface IStudioAnalyzerCallback : Interfaces.IWorkflowAnalyzerCallback
    {
        /// <summary>Raised when the analyzer reports an analysis job as completed.</summary>
        event EventHandler<Args.WorkItem> JobCompletedHandler;

        /// <summary>Raised when the analyzer's process has ended.</summary>
        event EventHandler OnProcessTerminated;
    }

    /// <summary>What one rule found: the file, the item it found it on, the rule's code, severity, description and recommendation.</summary>
    public class AnalyzerMessage
    {
        public string FilePath { get; set; }

        public string ErrorCode { get; set; }

        /// <summary>The analyzed item; null when the message names an activity or a workflow by display name only.</summary>
        public AnalyzerItem Item { get; set; }

        public string ActivityDisplayName { get; set; }

        public string WorkflowDisplayName { get; set; }

        public ErrorSeverity ErrorSeverity { get; set; }

        public string Description { get; set; }

        public string Recommendation { get; set; }
    }

    /// <summary>An item that a rule analyzed: its name and kind.</summary>
    public class AnalyzerItem
    {
        public string Name { get; set; }

        public AnalyzerItemType Type { get; set; }
    }

    public enum AnalyzerItemType
    {
        Activity,
        Workflow,
        Project
    }

    /// <summary>How severe a rule's finding is; None is not reported.</summary>
    public enum ErrorSeverity
    {
        None,
        Info,
        Warning,
        Error
    }
}

namespace UiPath.Analyzer.Shared.Interfaces
{
    /// <summary>The analyzer's readiness, as the studio waits for it before analyzing.</summary>
    public interface IAnalyzerStateService
    {
        /// <summary>Completes once the analyzer has started: true when it is ready, false when it failed to.</summary>
        System.Threading.Tasks.Task<bool> WaitForInitialization();
    }

    /// <summary>What the analyzer calls back while it works.</summary>
    public interface IWorkflowAnalyzerCallback
    {
    }
}

namespace UiPath.Analyzer.Shared.Service
{
    /// <summary>Starts the analyzer process and connects a proxy to it.</summary>
    public interface IAnalyzerProxyFactory : IDisposable
    {
        /// <summary>The database server that the analyzer reads the project from.</summary>
        void SetDataBaseServerEndpoint(string endpoint);

        Task<IWorkflowAnalyzer> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true);

        void ShutDownProxy();
    }
}

namespace UiPath.Analyzer.Shared.Args
{
    /// <summary>One analysis job that the analyzer runs and reports back as completed.</summary>
    public class WorkItem
    {
    }

    /// <summary>An analysis job over the open project (its files, its definition, or all of it).</summary>
    public class ProjectWorkItem : WorkItem
    {
    }

    /// <summary>One rule of the analyzer's configuration, as read and saved with the rules.</summary>
    public class ConfigurationEntry
    {
    }
}

namespace UiPath.Studio.Analyzer.WorkflowAnalyzer.Proxy
{
    using System.Collections.Generic;
    using UiPath.Analyzer.Shared.Args;

    /// <summary>The rules that the governance policy turns on or off for the analyzer.</summary>
    public class RuleFilters
    {
        public IReadOnlyCollection<string> EnabledRuleIds { get; set; } = Array.Empty<string>();

        public IReadOnlyCollection<string> DisabledRuleIds { get; set; } = Array.Empty<string>();
    }

    /// <summary>The studio's client of the analyzer process: it starts the process and hands it the analysis jobs.</summary>
    public interface IAnalyzerService
    {
        bool IsInitialized { get; }

        void Shutdown();

        Task CancelAll();

        /// <summary>Starts the analyzer (for the project's folder, when given); false when it could not.</summary>
        Task<bool> InitializeWorkflowAnalyzer(string projectFolder);

        Task<bool> RestartWorkflowAnalyzerProxy();

        Task SetAdditionalRuleFolder(string path, string targetFrameworkDescription);

        Task LoadAssembliesAndSetRuleFilters(string projectFolder, string[] assemblyPaths, RuleFilters filters);

        Task UpdateRuleFilters(RuleFilters filters);

        Task<IReadOnlyCollection<ConfigurationEntry>> GetRules();

        Task UpdateRules(IReadOnlyCollection<ConfigurationEntry> rules);

        Task SaveRules();

        Task<bool> NotifyConfigurationChanged();

        Task<bool> AnalyzeFiles(ProjectWorkItem workItem);

        Task<bool> AnalyzeProjectDefinition(ProjectWorkItem workItem);

        Task<bool> AnalyzeProject(ProjectWorkItem workItem);
    }
}
