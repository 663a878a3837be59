/*
 * Describes the deploy verb's arguments for CommandLineParser. Three positional values are read in
 * order: the package path, the Orchestrator URL and an optional tenant. URL and tenant override
 * AuthenticatedOptions members so they can be bound by position here. Switches then control
 * process naming (a single name or a CSV mapping), the classic-folder environments, which entry
 * points get processes, library version conflicts, and whether processes are created at all.
 */
using System.Collections.Generic;
using CommandLine;
using UiPath.CommandLine.Core.Attributes;

namespace UiPath.CommandLine.Core.Arguments.Package
{
    [Verb("deploy", HelpText = "Deploy packages to an Orchestrator instance, optionally publishing them to a set of environments.")]
    [VerbUsageLocalExample("deploy \"C:\\userprofile\\AutomationPackages\" \"https://orchestrator.example/\" \"TenantName\" -u \"orchestratorUsername\" -p \"********\" -o \"FolderName\" --traceLevel Information --entryPointsPath \"Main.xaml\"")]
    [VerbUsageLocalExample("deploy \"C:\\userprofile\\AutomationPackage.1.0.171447983.nupkg\" \"https://orchestrator.example/\" \"TenantName\" -I \"00000000-0000-0000-0000-000000000001\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" --identityUrl \"https://orchestrator.example/identity\" -o \"FolderName\" --traceLevel Information --entryPointsPath \"Main.xaml\"")]
    [VerbUsageLocalExample("deploy \"C:\\userprofile\\AutomationPackage.1.0.171447983.nupkg\" \"https://automation-suite.base.url.com/\" \"TenantName\" -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000002\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" -o \"FolderName\" --traceLevel Information --entryPointsPath \"Main.xaml\"")]
    [VerbUsageLocalExample("deploy \"C:\\userprofile\\AutomationPackage.1.0.171447983.nupkg\" \"https://cloud.uipath.com/\" \"TenantName\" -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000003\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" -o \"FolderName\" --traceLevel Information --processNames \"C:\\userprofile\\processNames.csv\"")]
    [VerbUsageLocalExample("deploy \"C:\\userprofile\\AutomationPackage.1.0.171447983.nupkg\" \"https://cloud.uipath.com/\" \"TenantName\" -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000003\" -S \"********\" --applicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" -o \"FolderName\" --traceLevel Information --entryPointsPath \"Main.xaml\" --processName \"MyProcessName\"")]
    [VerbUsagePattern(
        "deploy <packages_path> <orchestrator_url> <orchestrator_tenant> " +
        "[-u <orchestrator_user> -p <orchestrator_pass>] " +
        "[-t <auth_token> -a <account_name>] " +
        "[-A <organization_name> -I <application_id> -S <application_secret> --applicationScope <application_scope>] " +
        "[-o <folder_name>] [-c <false|true>] [-e <environment_list>] [-l <language>] " +
        "[--ignoreLibraryDeployConflict] [--entryPointsPath <entry_points_path_list>] " +
        " [--traceLevel <None|Critical|Error|Warning|Information|Verbose>] [--identityUrl <identityUrl>]")]
    public class DeployOptions : AuthenticatedOptions
    {
        // Index 0 is the first bare argument. The examples use either a folder of packages or a
        // single .nupkg file.
        [Value(0, MetaName = "Package(s) Path", Required = true, HelpText = "The path to a folder containing packages, or to a package file.")]
        public string PackagesPath { get; set; }

        // Index 1 is required, so the URL must follow the package path directly, unlike analyze,
        // where it is a named switch.
        [Value(1, MetaName = "Orchestrator URL", Required = true, HelpText = "The URL of the Orchestrator instance.")]
        public override string OrchestratorUrl { get; set; }

        // Index 2 is optional, so a command with only the path and URL still parses, and a third
        // bare argument becomes the tenant.
        [Value(2, MetaName = "Orchestrator Tenant", Required = false, HelpText = "The tenant of the Orchestrator instance.")]
        public override string OrchestratorTenant { get; set; }

        // Path to a CSV file with the required header PackageName,EntryPointName,ProcessName,
        // mapping each package and entry point pair to a process name. One example uses it instead
        // of --entryPointsPath.
        [Option("processNames", Required = false, HelpText = "Optionally provide a .csv file with custom names for the processes to be created/updated.\r\n\r\nThe following is a sample csv file. The column names are required!\r\nPackageName,EntryPointName,ProcessName\r\nMyPackage,Main.xaml,MyProcess\r\nYetAnotherPackage,CustomEntryPoint.xaml,YetAnotherProcess")]
        public string ProcessNames { get; set; }

        // A single custom process name; the example using it also passes --entryPointsPath with
        // one entry point.
        [Option("processName", Required = false, HelpText = "Optionally provide a custom name for the process to be updated/created")]
        public string ProcessName { get; set; }

        // False when omitted, so by the help's account a library with an already existing version
        // makes the deployment fail.
        [Option("ignoreLibraryDeployConflict", Required = false, HelpText = "Ignore the conflict when deploying a library package with the same version as an existing one. By default, the deployment will fail if a library with the same version already exists in the Orchestrator instance.")]
        public bool IgnoreLibraryDeployConflict { get; set; }

        // Separator = ',' makes the parser split one value such as
        // Dev,AccountingTeam\TestEnvironment into two entries. A folder prefix uses a backslash,
        // so only commas split.
        [Option('e', "environments", Required = false, HelpText = "(Only for classic folders) The comma-separated list of environments to deploy the package to. If the environment does not belong to the default folder (organization unit) it must be prefixed with the folder name, e.g. AccountingTeam\\TestEnvironment", Separator = ',')]
        public IEnumerable<string> Environments { get; set; }

        // Also comma-split. Each entry is a path from the project root, such as Main.xaml, and the
        // help allows only one entry for classic folders.
        [Option('h', "entryPointsPath", Required = false, HelpText = "Define the specific entry points to create or update a process. This is the filePath of the entry point starting from the root of the project. For classic folders only one entry point can be specified, for each environment it will be created or updated a process with the specified entry point.", Separator = ',')]
        public IEnumerable<string> EntryPointPaths { get; set; }

        // A nullable bool that the usage pattern shows as -c <false|true>, taking an explicit
        // value rather than acting as a bare flag. The initializer makes an omitted switch mean
        // true, so processes are created unless false is given.
        [Option('c', "createProcess", Required = false, HelpText = "When set to true, it will create a process in the respective folder as per the given entry points. (default true)")]
        public bool? CreateProcess { get; set; } = true;
    }
}
