/*
 * Defines the "pack" verb for CommandLineParser. It collects a required destination folder,
 * version and output-type choices, repository and release metadata, and optional Orchestrator
 * credentials that are used only for library dependencies. Most inherited settings are overridden
 * solely to re-attribute them with library-prefixed long names, optional status and pack-specific
 * help text. SetName splits the credentials into three groups: username/password, refresh token
 * and external application. The parser rejects a command line that mixes options from different
 * groups, while options without a SetName combine with any group.
 */
using CommandLine;
using UiPath.CommandLine.Core.Attributes;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Trace;
using UiPath.Studio.Contracts.Publish;

namespace UiPath.CommandLine.Core.Arguments.Package
{
    // The usage pattern and examples are concatenated plain strings. They are not tied to the
    // attributes below and need editing by hand whenever an option changes.
    [Verb("pack", HelpText = "Pack one or more projects into a package.")]
    [VerbUsagePattern("pack <project_path> -o <destination_folder> [-v <version>] [--autoVersion] " +
                      "[--outputType <Process|Library|Tests|Objects>] " +
                      "[--libraryOrchestratorUrl <orchestrator_url> --libraryOrchestratorTenant <orchestrator_tenant>] [--u <orchestrator_user> --p <orchestrator_pass>] [--t <auth_token> --a <account_name>] [-A <organization_name> -I <application_id> -S <application_secret> --libraryOrchestratorApplicationScope <application_scope>] [--libraryIdentityUrl <identity_url>] [--libraryOrchestratorFolder <folder_name>] [-l <language>] [--splitOutput] "+
                      "[--repositoryUrl <repository_url>] [--repositoryCommit <repository_commit>] [--repositoryBranch <repository_branch>] [--repositoryType <repository_type>] " +
                      "[--projectUrl <automation_hub_idea_url>] [--releaseNotes <release_notes>] " +
                      "[--disableBuiltInNugetFeeds]  " +
                      "[--traceLevel <None|Critical|Error|Warning|Information|Verbose>]")]
    [VerbUsageLocalExample(new[] {
        "pack \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information -o \"C:\\userprofile\\Packages\\Output\"",
        "pack \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information -o \"C:\\userprofile\\Packages\\Output\" --libraryOrchestratorUrl \"https://orchestrator.example/\" " +
        "--libraryOrchestratorTenant \"TenantName\" " +
        " -u \"orchestratorUsername\" -p \"********\" --orchestratorFolder \"FolderName\"",
        "pack \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information -o \"C:\\userprofile\\Packages\\Output\" " +
        "--libraryOrchestratorUrl \"https://orchestrator.example/\" " +
        "--libraryOrchestratorTenant \"TenantName\" " +
        " -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" " +
        "--libraryOrchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" " +
        "--libraryOrchestratorFolder \"FolderName\" --libraryIdentityUrl \"https://orchestrator.example/identity\"",
        "pack \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information -o \"C:\\userprofile\\Packages\\Output\" " +
        "--libraryOrchestratorUrl \"https://automation-suite.base.url.com/\" --libraryOrchestratorTenant \"TenantName\" " +
        " -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" " +
        "--libraryOrchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" " +
        "--libraryOrchestratorFolder \"FolderName\"",
        "pack \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information -o \"C:\\userprofile\\Packages\\Output\" " +
        "--libraryOrchestratorUrl \"https://cloud.uipath.com/\" --libraryOrchestratorTenant \"TenantName\" " +
        " -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" " +
        "--libraryOrchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" " +
        "--libraryOrchestratorFolder \"FolderName\"" })]
    public class PackOptions : ProjectSpecificOptions
    {
        // Here -o is the required output folder. The run and delete usage patterns use -o for a
        // folder name instead; this verb takes the Orchestrator folder through
        // --libraryOrchestratorFolder.
        [Option('o', "output", Required = true, HelpText = "Destination folder path.")]
        public string DestinationFolder { get; set; }

        // Free text; this class does not parse or check it as a version number.
        [Option('v', "version", Required = false, HelpText = "Package version.")]
        public string Version { get; set; }

        // A plain bool is a switch, so its presence means true. Nothing in this class decides
        // which one wins if both --autoVersion and -v are given.
        [Option("autoVersion", Required = false, HelpText = "Auto-generate package version.")]
        public bool AutoVersion { get; set; }

        // Nullable, so null means no forced output type. A supplied value must match a
        // PublishOutputType member name, such as Library.
        [Option("outputType", Required = false, HelpText = "Force the output to a specific type.")]
        public PublishOutputType? OutputType { get; set; }

        // Switch that is false unless present.
        [Option("splitOutput", Required = false, HelpText = "Enables the output split to runtime and design libraries.")]
        public bool SplitOutput { get; set; }

        // The four repository options are independent optional strings, with no cross-checks
        // between them in this class.
        [Option("repositoryUrl", Required = false, HelpText = "Repository url where project is versioned.")]
        public string RepositoryUrl { get; set; }

        [Option("repositoryCommit", Required = false, HelpText = "Repository commit where the project was built from.")]
        public string RepositoryCommit { get; set; }

        [Option("repositoryBranch", Required = false, HelpText = "Repository branch where the project was built from.")]
        public string RepositoryBranch { get; set; }

        [Option("repositoryType", Required = false, HelpText = "VCS system repository type.")]
        public string RepositoryType { get; set; }

        // Stored as given and not validated as a URL.
        [Option("projectUrl", Required = false, HelpText = "Automation Hub idea URL.")]
        public string ProjectUrl { get; set; }

        // Held as one string argument, so notes containing spaces need shell quoting.
        [Option("releaseNotes", Required = false, HelpText = "Add release notes.")]
        public string ReleaseNotes { get; set; }

        // Overridden to rename the inherited username to --libraryOrchestratorUsername and make it
        // optional. The "UserAuthentication" set pairs it with -p, so combining it with -t, -a or
        // the application options is a parse error.
        [Option('u', "libraryOrchestratorUsername", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator username used for authentication. Must be used together with the password.", SetName = "UserAuthentication")]
        public override string? Username { get; set; }

        // Second member of the "UserAuthentication" set. The set keeps it apart from the other
        // groups, but it does not make -u mandatory when -p is given.
        [Option('p', "libraryOrchestratorPassword", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator password used for authentication. Must be used together with the username.", SetName = "UserAuthentication")]
        public override string? Password { get; set; }

        // "TokenAuthentication" set: -t and -a go together and exclude the username and
        // application groups.
        [Option('t', "libraryOrchestratorAuthToken", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator refresh token used for authentication. Must be used together with the organization name and client id.", SetName = "TokenAuthentication")]
        public override string? RefreshToken { get; set; }

        [Option('a', "libraryOrchestratorAccountName", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator organization name. Must be used together with the refresh token and client id.", SetName = "TokenAuthentication")]
        public override string? AccountName { get; set; }

        // First of four "ExternalAppAuthentication" options: -A, -I, -S and
        // --libraryOrchestratorApplicationScope. SetName only keeps them apart from the other
        // groups; it does not force all four to be supplied together.
        [Option('A', "libraryOrchestratorAccountForApp", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator organization name. Must be used together with id, secret and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string? AccountForApp { get; set; }

        [Option('I', "libraryOrchestratorApplicationId", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The external application id. Must be used together with organization name, secret and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationId { get; set; }

        [Option('S', "libraryOrchestratorApplicationSecret", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The external application secret. Must be used together with organization name, id and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationSecret { get; set; }

        // The space-separated scopes travel as a single string value, so the whole list must be
        // quoted on the command line.
        [Option("libraryOrchestratorApplicationScope", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The space-separated list of application scopes. Must be used together with organization name, id and secret for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationScope { get; set; }

        // The folder name goes into the inherited OrganizationUnit property. It has no SetName, so
        // it combines with any credential group.
        [Option("libraryOrchestratorFolder", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator folder name.")]
        public override string OrganizationUnit { get; set; }

        // URL and tenant are named options here rather than positional values. Both are optional,
        // so a pack command with no Orchestrator options at all still parses.
        [Option("libraryOrchestratorUrl", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator URL.")]
        public override string? OrchestratorUrl { get; set; }

        [Option("libraryOrchestratorTenant", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator tenant.")]
        public override string? OrchestratorTenant { get; set; }

        // Hidden = true keeps --origin out of the generated help while it is still parsed. Its
        // value must name a TelemetryOrigin member.
        [Option("origin", Required = false, Hidden = true)]
        public override TelemetryOrigin TelemetryOrigin { get; set; }

        // The identity server URL is mapped onto the inherited AuthorizationUrl property.
        [Option("libraryIdentityUrl", Required = false, HelpText = "Url of your identity server. This is only required for PaaS deployments.")]
        public override string? AuthorizationUrl { get; set; }

        // Hidden switch: -y sets it to true, and it stays false when absent.
        [Option('y', "disableTelemetry", Hidden = true)]
        public override bool DisableTelemetry { get; set; }

        // Optional; null when omitted.
        [Option('l', "language", Required = false, HelpText = "Language for the translated logs.")]
        public override string? Language { get; set; }

        // Parsed by enum member name. It stays Information when the option is absent, because the
        // initializer sets that value.
        [Option("traceLevel", HelpText = "Specifies what types of log messages to output " +
                                           " One of the following values: None, Critical, Error, Warning, Information, Verbose. (default is Information)")]
        public override TracingLevel TraceLevel { get; set; } = TracingLevel.Information;
    }
}
