/*
 * Runs workflow analysis over one or more projects and turns the findings into an exit code. Run
 * resolves package sources through FeedUtil, gets the project.json paths for the given path, and
 * analyzes each project in turn, dropping messages whose error code is in the ignored list. One
 * IMessagesPrinter, chosen once from the result file option, takes each project's messages and
 * reports whether any count as errors under AnalyzerMessageIsError. These flags are OR-ed across
 * projects, and the exit code is 1 only when StopOnRuleViolation is also set.
 */
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using UiPath.Analyzer.Shared;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Arguments.Package;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Extensions;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Telemetry.Data.Operation;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Workflow.Shared.Utilities;
using UiPath.Workflow.StandaloneAnalyzer;
using UiPath.Workflow.StandaloneAnalyzer.Interfaces;
using P = UiPath.CommandLine.Core.Properties.UiPath_Extensions_CommandLine_Core;

namespace UiPath.CommandLine.Core.Services.Impl;

public class AnalyzeService : ServiceBase<AnalyzeOptions>, IAnalyzeService
{
    private readonly IWorkflowAnalyzerService _workflowAnalyzerService;
    private readonly IPathUtilService _pathUtilService;
    private readonly IPackageFeedsClient _packageFeedsClient;
    private readonly IOrchestratorConnectionData _orchestratorConnectionData;
    private readonly BusinessTraceSource _businessTraceSource;

    public AnalyzeService(
        IPackageFeedsClient packageFeedsClient,
        IOrchestratorConnectionData orchestratorConnectionData,
        IWorkflowAnalyzerService workflowAnalyzerService,
        IPathUtilService pathUtilService,
        BusinessTraceSource businessTraceSource)
    {
        _packageFeedsClient = packageFeedsClient;
        _orchestratorConnectionData = orchestratorConnectionData;
        _workflowAnalyzerService = workflowAnalyzerService;
        _pathUtilService = pathUtilService;
        _businessTraceSource = businessTraceSource;
    }

    /// <summary>
    /// Only whether a result file path is set goes into telemetry, not the path itself.
    /// </summary>
    protected override ITelemetryData? GetTelemetryData(AnalyzeOptions options)
    {
        var operationData = new AnalyzeOperationData("Cli." + GetType().Name)
        {
            AnalyzerTraceLevel = options.AnalyzerTraceLevel,
            ProjectNamesHashes = options.GetProjectNames(),
            ProjectIds = options.GetProjectIds(),
            StopOnRunViolation = options.StopOnRuleViolation,
            TreatWarningsAsErrors = options.TreatWarningsAsErrors,
            ResultFilePathIsSet = options.ResultFilePath.HasContent(),
            IgnoredRules = options.IgnoredRules
        };
        operationData.PopulateOperationData(options);
        operationData.PopulateOrchestratorData(options);

        return operationData;
    }

    protected override async Task<int> Run(AnalyzeOptions options)
    {
        (string feedMessage, IEnumerable<PackageSourceInfo> packageSources) = await FeedUtil.GetPackageSourceInfoList(
            _packageFeedsClient, _orchestratorConnectionData, options, options.DisableBuiltInNugetFeeds, _businessTraceSource);
        // A feed message is only logged; analysis goes on with whatever sources were returned.
        if (!string.IsNullOrEmpty(feedMessage))
        {
            _businessTraceSource.TraceInformation(feedMessage);
        }

        var ignoredRulesText = options.IgnoredRules ?? string.Empty;
        // Entries are not trimmed. RemoveEmptyEntries turns "A,,B" into A and B, but "A, B" gives
        // "A" and " B", and " B" matches no error code. A null option gives an empty array, so
        // nothing is filtered.
        string[] ignoredRules = ignoredRulesText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        // One printer serves all projects, so a JSON result file is rewritten per project and
        // holds the messages of every project analyzed so far.
        IMessagesPrinter messagesPrinter = CreateMessagesPrinter(options.ResultFilePath, options.TreatWarningsAsErrors);

        var projectPath = options.ProjectPath.Trim();
        _businessTraceSource.TraceInformation(string.Format(P.AnalysisStarted, projectPath.WrapPii()));
        IEnumerable<string> projectJsonPaths = _pathUtilService.GetProjectJsonPaths(projectPath);

        // An empty governance path means no rules file, and the rules config type is None. A path
        // to a missing file throws here, before any project is analyzed.
        string? rulesConfigFile = CheckRulesConfigFile(options.GovernanceFilePath);
        RulesConfigFileType rulesConfigFileType = rulesConfigFile != null
            ? RulesConfigFileType.Governance
            : RulesConfigFileType.None;

        // Once any project has an error this stays true, so a clean later project cannot reset it.
        bool hasRuleViolation = false;
        foreach (string projectJsonPath in projectJsonPaths)
        {
            var analyzerResult = await _workflowAnalyzerService.AnalyzeProject(
                projectJsonPath,
                new PackageRestoreContext(packageSources, true),
                AnalyzerAction.AnalyzeAndValidate,
                rulesConfigFile,
                rulesConfigFileType,
                options.AnalyzerTraceLevel,
                "en",
                null);

            // Cast throws InvalidCastException for any element that is not an AnalyzerMessage. The
            // Where is lazy and is evaluated when the printer enumerates it.
            IEnumerable<AnalyzerMessage> messages = analyzerResult
                .Cast<AnalyzerMessage>()
                .Where(am => !ignoredRules.Contains(am.ErrorCode));

            messagesPrinter.Print(messages, out bool hasErrors);
            hasRuleViolation |= hasErrors;

            _businessTraceSource.TraceInformation(string.Format(P.CurrentAnalysisComplete, projectJsonPath.WrapPii()) + Environment.NewLine);
        }

        // Errors alone do not fail the run. Without StopOnRuleViolation the result is 0 even when
        // messages were traced as errors.
        if (options.StopOnRuleViolation && hasRuleViolation)
        {
            _businessTraceSource.TraceInformation(P.AnalysisCompleteWithErrors);
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Returns null for a null or empty path and throws ArgumentException for a path to a file that
    /// does not exist. Otherwise it returns the path unchanged.
    /// </summary>
    private static string? CheckRulesConfigFile(string governanceFilePath)
    {
        if (string.IsNullOrEmpty(governanceFilePath))
        {
            return null;
        }

        if (!File.Exists(governanceFilePath))
        {
            throw new ArgumentException(string.Format(P.GovernanceFileNotFound, governanceFilePath));
        }

        return governanceFilePath;
    }

    /// <summary>
    /// Uses console output whenever the path cannot be made absolute, which includes null and empty
    /// paths, since Path.GetFullPath throws for them.
    /// </summary>
    private IMessagesPrinter CreateMessagesPrinter(string resultFilePath, bool treatWarningsAsErrors)
    {
        if (!TryGettingFullPath(resultFilePath, out string? fullPath))
        {
            return new ConsoleMessagesPrinter(treatWarningsAsErrors, _businessTraceSource);
        }

        return new JsonMessagesPrinter(fullPath!, treatWarningsAsErrors);
    }

    /// <summary>
    /// Every exception from Path.GetFullPath becomes false. A relative path is resolved against the
    /// current directory.
    /// </summary>
    private static bool TryGettingFullPath(string path, out string? fullPath)
    {
        try
        {
            fullPath = Path.GetFullPath(path);
            return true;
        }
        catch
        {
            fullPath = null;
            return false;
        }
    }

    /// <summary>
    /// Error-level messages always count as errors. Warnings count only with treatWarningsAsErrors,
    /// and other levels never count.
    /// </summary>
    private static bool AnalyzerMessageIsError(AnalyzerMessage am, bool treatWarningsAsErrors)
    {
        return am.ErrorSeverity == TraceLevel.Error
            || (treatWarningsAsErrors && am.ErrorSeverity == TraceLevel.Warning);
    }

    private class ConsoleMessagesPrinter : IMessagesPrinter
    {
        private readonly bool _treatWarningsAsErrors;
        private readonly BusinessTraceSource _businessTraceSource;

        public ConsoleMessagesPrinter(bool treatWarningsAsErrors, BusinessTraceSource businessTraceSource)
        {
            _treatWarningsAsErrors = treatWarningsAsErrors;
            _businessTraceSource = businessTraceSource;
        }

        public void Print(IEnumerable<AnalyzerMessage> analyzerMessages, out bool hasErrors)
        {
            // The first error sets this and nothing clears it.
            hasErrors = false;
            foreach (AnalyzerMessage analyzerMessage in analyzerMessages)
            {
                string text = AnalyzerMessageToFriendlyText(analyzerMessage);
                if (AnalyzerMessageIsError(analyzerMessage, _treatWarningsAsErrors))
                {
                    hasErrors = true;
                    _businessTraceSource.TraceError(text);
                }
                else
                {
                    _businessTraceSource.TraceInformation(text);
                }
            }
        }

        /// <summary>
        /// Appends the non-empty fields in a fixed order, each followed by " - " except
        /// Recommendation. With only Description "D" and ErrorCode "C" set, the text is "D - C - ".
        /// The activity id is written only when its IdRef is non-empty.
        /// </summary>
        private static string AnalyzerMessageToFriendlyText(AnalyzerMessage am)
        {
            var builder = new StringBuilder();
            if (!string.IsNullOrEmpty(am.ActivityId?.IdRef))
            {
                builder.Append($"{am.ActivityId} - ");
            }
            if (!string.IsNullOrEmpty(am.ActivityDisplayName))
            {
                builder.Append($"{am.ActivityDisplayName.WrapPii()} - ");
            }
            if (!string.IsNullOrEmpty(am.Description))
            {
                builder.Append($"{am.Description} - ");
            }
            if (!string.IsNullOrEmpty(am.FilePath))
            {
                builder.Append($"{am.FilePath.WrapPii()} - ");
            }
            if (!string.IsNullOrEmpty(am.ErrorCode))
            {
                builder.Append($"{am.ErrorCode} - ");
            }
            if (!string.IsNullOrEmpty(am.Recommendation))
            {
                builder.Append($"{am.Recommendation}");
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Keeps every message across Print calls, so the written file grows with each project.
    /// </summary>
    private class JsonMessagesPrinter : IMessagesPrinter
    {
        private readonly string _jsonOutputFilePath;
        private readonly bool _treatWarningsAsErrors;
        private readonly List<AnalyzerMessage> _allMessages = new List<AnalyzerMessage>();

        public JsonMessagesPrinter(string jsonOutputFilePath, bool treatWarningsAsErrors)
        {
            _jsonOutputFilePath = jsonOutputFilePath;
            _treatWarningsAsErrors = treatWarningsAsErrors;
        }

        public void Print(IEnumerable<AnalyzerMessage> analyzerMessages, out bool hasErrors)
        {
            // The sequence is enumerated twice: here and again by AddRange.
            hasErrors = analyzerMessages.Any(am => AnalyzerMessageIsError(am, _treatWarningsAsErrors));
            _allMessages.AddRange(analyzerMessages);
            string json = JsonConvert.SerializeObject(_allMessages, Formatting.Indented);
            // Overwrites the file each call with all messages collected so far.
            File.WriteAllText(_jsonOutputFilePath, json);
        }
    }

    /// <summary>
    /// Print takes one project's messages and reports through hasErrors whether any of them counted
    /// as errors.
    /// </summary>
    private interface IMessagesPrinter
    {
        void Print(IEnumerable<AnalyzerMessage> analyzerMessages, out bool hasErrors);
    }
}
