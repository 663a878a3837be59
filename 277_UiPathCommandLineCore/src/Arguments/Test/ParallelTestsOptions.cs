/*
 * Defines the parallel verb. It takes an Orchestrator URL and an optional tenant as positional
 * values, plus paths to a tests configuration file, the test projects, an artifacts directory and
 * the CLI itself. All credential sets and shared options are inherited from AuthenticatedOptions.
 * The class attributes supply the usage pattern and the example commands that
 * VerbSamplesText.Display prints for this verb.
 */
using CommandLine;
using UiPath.CommandLine.Core.Attributes;

namespace UiPath.CommandLine.Core.Arguments.Test
{
    // The second argument, false, marks parallel as not the default verb, so it runs only when
    // named on the command line.
    [Verb("parallel", false, HelpText = "Tests multiple packages or runs multiple test sets.")]
    [VerbUsagePattern("parallel <orchestrator_url> <orchestrator_tenant> [--testsConfigurationFilePath <tests_config_file_path>] [--projectsRootDirectoryPath <test_projects_root_directory_path>] [--executionArtifactsDirectoryPath <execution_artifacts_directory_path>] [--cliDirectoryPath <uipcli_dll_path>] [-u <orchestrator_user> -p <orchestrator_pass>] [-t <auth_token> -a <account_name>] [-A <organization_name> -I <application_id> -S <application_secret> --applicationScope <application_scope>] [-o <folder_name>] [-l <language>] [--out <junit|uipath>] [--disableBuiltInNugetFeeds] [--traceLevel <None|Critical|Error|Warning|Information|Verbose>] [--identityUrl <identityUrl>]")]
    [VerbUsageLocalExample(@"parallel ""https://orchestrator.example/"" ""TenantName"" -u ""orchestratorUsername"" -p ""********"" -o ""FolderName"" --traceLevel Information --testsConfigurationFilePath ""C:\userprofile\pipeline-repo-folder\test-configuration.json"" --projectsRootDirectoryPath ""C:\userprofile\test-projects-repo-folder"" --executionArtifactsDirectoryPath ""C:\userprofile\pipeline-execution-folder"" --cliDirectoryPath ""C:\userprofile\cli-download-path\UiPath.CLI.Windows\tools\uipcli.dll"" --out ""junit""",
         @"parallel ""https://orchestrator.example/"" ""TenantName"" -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" --identityUrl ""https://orchestrator.example/identity"" -o ""FolderName"" --traceLevel Information -P ""C:\userprofile\AutomationProjectWithTestCases\project.json"" --testsConfigurationFilePath ""C:\userprofile\pipeline-repo-folder\test-configuration.json"" --projectsRootDirectoryPath ""C:\userprofile\test-projects-repo-folder"" --executionArtifactsDirectoryPath ""C:\userprofile\pipeline-execution-folder"" --cliDirectoryPath ""C:\userprofile\cli-download-path\UiPath.CLI.Windows\tools\uipcli.dll"" --out ""junit""",
         @"parallel ""https://automation-suite.example/"" ""TenantName"" -A ""organizationName"" -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" -o ""FolderName"" --traceLevel Information --testsConfigurationFilePath ""C:\userprofile\pipeline-repo-folder\test-configuration.json"" --projectsRootDirectoryPath ""C:\userprofile\test-projects-repo-folder"" --executionArtifactsDirectoryPath ""C:\userprofile\pipeline-execution-folder"" --cliDirectoryPath ""C:\userprofile\cli-download-path\UiPath.CLI.Windows\tools\uipcli.dll"" --out ""junit""",
         @"parallel ""https://cloud.uipath.com/"" ""TenantName"" -A ""organizationName"" -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" -o ""FolderName"" --traceLevel Information --testsConfigurationFilePath ""C:\userprofile\pipeline-repo-folder\test-configuration.json"" --projectsRootDirectoryPath ""C:\userprofile\test-projects-repo-folder"" --executionArtifactsDirectoryPath ""C:\userprofile\pipeline-execution-folder"" --cliDirectoryPath ""C:\userprofile\cli-download-path\UiPath.CLI.Windows\tools\uipcli.dll"" --out ""junit""")]
    public class ParallelTestsOptions : AuthenticatedOptions
    {
        // Positional index 0 overrides a base property that AuthenticatedOptions leaves unbound,
        // so the URL comes first and has no option name.
        [Value(index: 0, MetaName = "Orchestrator URL", Required = true,
            HelpText = "The URL of the Orchestrator instance.")]
        public override string OrchestratorUrl { get; set; }

        // Index 1 is optional, so a command may give only the URL and go straight on to named
        // options.
        [Value(index: 1, MetaName = "Orchestrator Tenant", Required = false,
            HelpText = "The tenant of the Orchestrator instance.")]
        public override string OrchestratorTenant { get; set; }

        // This is the one required path here; the other three paths may be left out.
        [Option(longName: "testsConfigurationFilePath", Required = true,
            HelpText = "Path to file with test projects configurations.")]
        public string TestsConfigurationFilePath { get; set; }

        // Optional at parse time, even though its help text ties it to relative project paths in
        // the configuration file.
        [Option(longName: "projectsRootDirectoryPath", Required = false,
            HelpText = "Path to the root directory of projects to be tested. Required when projectPaths from the testsConfigurationFile are relative.")]
        public string ProjectsRootDirectoryPath { get; set; }

        [Option(longName: "executionArtifactsDirectoryPath", Required = false,
            HelpText = "Directory path where to publish test execution artifacts.")]
        public string ExecutionArtifactsDirectoryPath { get; set; }

        // Per its help text, this may point at either a directory or the uipcli.dll file itself.
        [Option(longName: "cliDirectoryPath", Required = false,
            HelpText = "Path to the uipcli directory or uipcli.dll. Required if executing uipcli through the dotnet executable, optional when executing the uipcli.exe")]
        public string CliDirectoryPath { get; set; }

        // Stored as a plain string. The parser accepts any value, and the help text names junit
        // and uipath.
        [Option(longName: "out", Required = true,
            HelpText = "Type of the result file <junit|uipath>.")]
        public string TestReportType { get; set; }

        // Defaults to false and becomes true when the flag is present. It is declared here because
        // this class does not derive from ProjectSpecificOptions.
        [Option("disableBuiltInNugetFeeds", Required = false,
        HelpText = "Disable built in nuget feeds used at test projects packing.")]
        public bool DisableBuiltInNugetFeeds { get; set; } = false;
    }
}
