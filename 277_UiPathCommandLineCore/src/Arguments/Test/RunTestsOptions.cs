/*
 * Describes the arguments of the run verb that tests a package or runs a test set on Orchestrator,
 * as a CommandLineParser options class. The URL and an optional tenant are positional values. A
 * project.json path (-P) or a test set name (-s) chooses what runs. The other switches shape the
 * result report, the wait timeout, retries and robot logs, and carry repository and release
 * metadata. URL and tenant override AuthenticatedOptions members so they can be bound positionally
 * here.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Nodes;
using CommandLine;
using System.Text.Json;
using UiPath.CommandLine.Core.Attributes;

namespace UiPath.CommandLine.Core.Arguments.Test
{
    [Verb("run", HelpText = "Tests a given package or runs a test set.")]
    [VerbUsageLocalExample("run \"https://orchestrator.example/\" \"TenantName\" -u \"orchestratorUsername\" -p \"********\" -o \"FolderName\" --traceLevel Information -P \"C:\\userprofile\\AutomationProjectWithTestCases\\project.json\"")]
    [VerbUsageLocalExample("run \"https://orchestrator.example/\" \"TenantName\" -I \"00000000-0000-0000-0000-000000000001\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" --identityUrl \"https://orchestrator.example/identity\" -o \"FolderName\" --traceLevel Information -P \"C:\\userprofile\\AutomationProjectWithTestCases\\project.json\"")]
    [VerbUsageLocalExample("run \"https://automation-suite.base.url.com/\" \"TenantName\" -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000002\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" -o \"FolderName\" --traceLevel Information -P \"C:\\userprofile\\AutomationProjectWithTestCases\\project.json\"")]
    [VerbUsageLocalExample("run \"https://cloud.uipath.com/\" \"TenantName\" -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000003\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" -o \"FolderName\" --traceLevel Information -P \"C:\\userprofile\\AutomationProjectWithTestCases\\project.json\"")]
    [VerbUsagePattern(
        "run <orchestrator_url> <orchestrator_tenant> " +
        "[-i <input_path>] [-P <project_json_path>] [-s <testset_name>] " +
        "[-u <orchestrator_user> -p <orchestrator_pass>] " +
        "[-t <auth_token> -a <account_name>] " +
        "[-A <organization_name> -I <application_id> -S <application_secret> --applicationScope <application_scope>] " +
        "[-e <environment>] [-o <folder_name>] [-l <language>] " +
        "[--out <junit|uipath>] [--result_path <result_path>] [--timeout <seconds>] [--attachRobotLogs true] "+
        "repositoryUrl <repository_url>] " +
        "[--repositoryCommit <repository_commit>] [--repositoryBranch <repository_branch>] [--repositoryType <repository_type>] " +
        "[--projectUrl <automation_hub_idea_url>] [--releaseNotes <release_notes>] [--disableBuiltInNugetFeeds] [--retryCount <number>]  " +
        "[--traceLevel <None|Critical|Error|Warning|Information|Verbose>] [--identityUrl <identityUrl>]")]
    public class RunTestsOptions : AuthenticatedOptions
    {
        // Two hours in seconds (2 × 60 × 60 = 7200), the same figure as the Timeout initializer.
        public const int DefaultTimeoutInSeconds = 7200;

        // Index 0 is required, so the URL must be the first bare argument.
        [Value(0, MetaName = "Orchestrator URL", Required = true, HelpText = "The URL of the Orchestrator instance.")]
        public override string OrchestratorUrl { get; set; }

        // Optional index 1, so a command that gives only the URL still parses.
        [Value(1, MetaName = "Orchestrator Tenant", Required = false, HelpText = "The tenant of the Orchestrator instance.")]
        public override string OrchestratorTenant { get; set; }

        // -P and -s carry no SetName, so the parser does not treat them as mutually exclusive.
        [Option('P', "project-path", Required = false, HelpText = "The path to a test project.json file.")]
        public string ProjectPath { get; set; }

        [Option('s', "testset", Required = false, HelpText = "The name of the test set to execute. The test set should use the latest version of the test cases.")]
        public string TestSet { get; set; }

        // A free string; the help names junit and uipath, but the attribute does not restrict the
        // value.
        [Option("out", Required = false, HelpText = "Type of the result file <junit|uipath>.")]
        public string TestReportType { get; set; }

        // The switch is spelled with an underscore, unlike the camel-case switches, and must be
        // typed exactly as result_path.
        [Option('r', "result_path", Required = false, HelpText = "Results file path")]
        public string TestReportDestination { get; set; }

        [Option('e', "environment", Required = false, HelpText = "The environment to deploy the package to. Must be used together with the project path. Required classic folders.", Separator = ',')]
        public string Environment { get; set; }

        [Option('i', "input_path", HelpText = "The full path to a JSON input file. Only required if the entry-point workflow has input parameters and you want to pass them from command line.")]
        public string ParametersFilePath { get; set; }

        // A plain flag, false when omitted.
        [Option("attachRobotLogs", Required = false, HelpText = "Attaches Robot Logs for each testcases along with Junit Test Report.")]
        public bool AttachRobotLogs { get; set; }

        // Seconds to wait for test set executions; an omitted switch gives 7200, which is two
        // hours. The attribute does not reject zero or negative values.
        [Option('w', "timeout", Required = false, HelpText = "The time in seconds for waiting to finish test set executions. (default 7200)")]
        public int Timeout { get; set; } = 7200;

        // This and the following repository, projectUrl and releaseNotes switches are plain
        // strings that stay null when omitted; the help describes them as metadata about the
        // project's source.
        [Option("repositoryUrl", Required = false, HelpText = "Repository url where project is versioned.")]
        public string RepositoryUrl { get; set; }

        [Option("repositoryCommit", Required = false, HelpText = "Repository commit where the project was built from.")]
        public string RepositoryCommit { get; set; }

        [Option("repositoryBranch", Required = false, HelpText = "Repository branch where the project was built from.")]
        public string RepositoryBranch { get; set; }

        [Option("repositoryType", Required = false, HelpText = "VCS system repository type.")]
        public string RepositoryType { get; set; }

        [Option("projectUrl", Required = false, HelpText = "Automation Hub idea URL.")]
        public string ProjectUrl { get; set; }

        [Option("releaseNotes", Required = false, HelpText = "Add release notes.")]
        public string ReleaseNotes { get; set; }

        // A plain flag, false unless given.
        [Option("disableBuiltInNugetFeeds", Required = false, HelpText = "Disable built in nuget feeds.")]
        public bool DisableBuiltInNugetFeeds { get; set; }

        // An int with no initializer, so it is 0 when omitted; the help describes it as the number
        // of retries for failed test cases.
        [Option("retryCount", Required = false, HelpText = "Number of retries for failed testcases.")]
        public int RetryCount { get; set; }
    }
}
