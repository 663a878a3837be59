// Stand-in for the standalone workflow analyzer. Its rule engine (the designer's activity model
// and its rules) is not here: the stand-in checks what it can read without it, that the project's
// main workflow exists and that each workflow file is well-formed XML, and reports each failure as
// an error message.
using System.Diagnostics;
using System.Xml;
using Newtonsoft.Json.Linq;
using UiPath.Analyzer.Shared;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Workflow.Shared.Utilities;
using UiPath.Workflow.StandaloneAnalyzer.Interfaces;

namespace UiPath.Analyzer.Shared
{
    public class ActivityId
    {
        public string IdRef { get; set; }
        public override string ToString() => IdRef;
    }

    public class AnalyzerMessage
    {
        public ActivityId ActivityId { get; set; }
        public string ActivityDisplayName { get; set; }
        public string Description { get; set; }
        public string FilePath { get; set; }
        public string ErrorCode { get; set; }
        public string Recommendation { get; set; }
        public TraceLevel ErrorSeverity { get; set; }
    }

    public enum AnalyzerAction
    {
        Analyze,
        AnalyzeAndValidate,
    }

    public enum RulesConfigFileType
    {
        None,
        Governance,
    }
}

namespace UiPath.Workflow.StandaloneAnalyzer.Interfaces
{
    public interface IWorkflowAnalyzerService
    {
        Task<IEnumerable<object>> AnalyzeProject(
            string projectJsonPath,
            PackageRestoreContext restoreContext,
            AnalyzerAction action,
            string rulesConfigFile,
            RulesConfigFileType rulesConfigFileType,
            string traceLevel,
            string language,
            CancellationToken? cancellationToken);
    }
}

namespace UiPath.Workflow.StandaloneAnalyzer
{
    public static class WorkflowAnalyzerServiceFactory
    {
        public static IWorkflowAnalyzerService CreateStandaloneAnalyzer() => new StandaloneAnalyzer();
    }

    internal class StandaloneAnalyzer : IWorkflowAnalyzerService
    {
        public const string MainMissingCode = "ST-PRJ-001";
        public const string InvalidWorkflowCode = "ST-XML-001";

        public Task<IEnumerable<object>> AnalyzeProject(string projectJsonPath, PackageRestoreContext restoreContext, AnalyzerAction action,
            string rulesConfigFile, RulesConfigFileType rulesConfigFileType, string traceLevel, string language, CancellationToken? cancellationToken)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(projectJsonPath));
            var messages = new List<object>();
            var main = JObject.Parse(File.ReadAllText(projectJsonPath)).Value<string>("main");
            if (!string.IsNullOrEmpty(main) && !File.Exists(Path.Combine(folder, main)))
            {
                messages.Add(new AnalyzerMessage
                {
                    ErrorCode = MainMissingCode,
                    ErrorSeverity = TraceLevel.Error,
                    Description = $"The main workflow {main} does not exist.",
                    FilePath = Path.Combine(folder, main),
                    Recommendation = "Set main in project.json to a workflow of the project.",
                });
            }

            foreach (var workflow in Directory.EnumerateFiles(folder, "*.xaml", SearchOption.AllDirectories))
            {
                try
                {
                    new XmlDocument().Load(workflow);
                }
                catch (XmlException e)
                {
                    messages.Add(new AnalyzerMessage
                    {
                        ErrorCode = InvalidWorkflowCode,
                        ErrorSeverity = TraceLevel.Error,
                        Description = e.Message,
                        FilePath = workflow,
                        Recommendation = "Fix the workflow file so that it is well-formed XML.",
                    });
                }
            }

            return Task.FromResult<IEnumerable<object>>(messages);
        }
    }
}
