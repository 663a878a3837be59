/*
 * Defines the "restore" verb for CommandLineParser, which collects the arguments for restoring a
 * project's dependencies into a required destination folder, with an optional NuGet.Config path
 * for feeds. The Orchestrator credential overrides repeat those of the pack verb, with the same
 * library-prefixed long names, short letters and three mutually exclusive SetName groups, so a
 * change to one verb's credential options usually belongs in the other too. Unlike pack, the
 * folder option is hidden from help. Trace level defaults to Information through its initializer.
 */
using CommandLine;
using UiPath.CommandLine.Core.Attributes;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Trace;

namespace UiPath.CommandLine.Core.Arguments.Package
{
    // The usage pattern and examples are display strings only. Keep them in step with the option
    // attributes by hand.
    [Verb("restore", HelpText = "Restore project dependencies to destination folder.")]
    [VerbUsagePattern("restore <project_path> --restoreFolder <restore_directory> --nugetConfigFilePath <nuget_config_path> " +
    "[--libraryOrchestratorUrl <orchestrator_url> --libraryOrchestratorTenant <orchestrator_tenant>] [--u <orchestrator_user> --p <orchestrator_pass>] [--t <auth_token> --a <account_name>] [-A <organization_name> -I <application_id> -S <application_secret> --libraryOrchestratorApplicationScope <application_scope>] [--libraryIdentityUrl <identity_url>] [--libraryOrchestratorFolder <folder_name>] [-l <language>] [--disableBuiltInNugetFeeds] [--traceLevel <None|Critical|Error|Warning|Information|Verbose>]")]
    [VerbUsageLocalExample(new[] {
        "restore \"C:\\userprofile\\AutomationProject\" --traceLevel Information --restoreFolder \"\"C:\\userprofile\\DependencyPackages\" --nugetConfigFilePath \"C:\\userprofile\\Package\\NuGet.Config\"",
        "restore \"C:\\userprofile\\AutomationProject\" --traceLevel Information --restoreFolder \"C:\\userprofile\\DependencyPackages\" " +
        "--libraryOrchestratorUrl \"https://orchestrator.example/\" --libraryOrchestratorTenant \"TenantName\" " +
        " -u \"orchestratorUsername\" -p \"********\" --orchestratorFolder \"FolderName\"",
        "restore \"C:\\userprofile\\AutomationProject\" --traceLevel Information --restoreFolder \"C:\\userprofile\\DependencyPackages\" --libraryOrchestratorUrl \"https://orchestrator.example/\" " +
        "--libraryOrchestratorTenant \"TenantName\" " +
        " -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" " +
        "--libraryOrchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" " +
        "--libraryOrchestratorFolder \"FolderName\" --libraryIdentityUrl \"https://orchestrator.example/identity\"",
        "restore \"C:\\userprofile\\AutomationProject\" --traceLevel Information --restoreFolder \"C:\\userprofile\\DependencyPackages\" --libraryOrchestratorUrl \"https://automation-suite.base.url.com/\" " +
        "--libraryOrchestratorTenant \"TenantName\" " +
        " -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" " +
        "--libraryOrchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" " +
        "--libraryOrchestratorFolder \"FolderName\"",
        "restore \"C:\\userprofile\\AutomationProject\" --traceLevel Information --restoreFolder \"C:\\userprofile\\DependencyPackages\" --libraryOrchestratorUrl \"https://cloud.uipath.com/\" " +
        "--libraryOrchestratorTenant \"TenantName\" " +
        " -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000000\" -S \"********\" " +
        "--libraryOrchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" " +
        "--libraryOrchestratorFolder \"FolderName\"" })]
    public class RestoreOptions : ProjectSpecificOptions
    {
        // Required, so the parser fails when --restoreFolder is missing. The path itself is not
        // checked or created in this class.
        [Option("restoreFolder", Required = true, HelpText = "Restore destination folder path.")]
        public string RestoreFolder { get; set; }

        // Optional and null when omitted. The file at this path is not read in this class.
        [Option("nugetConfigFilePath", Required = false, HelpText = "Path to the NuGet.Config file containing feeds.")]
        public string NugetConfigFilePath { get; set; }

        // Renamed and optional username in the "UserAuthentication" set with -p. Mixing it with
        // the token or application options is a parse error.
        [Option('u', "libraryOrchestratorUsername", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator username used for authentication. Must be used together with the password.", SetName = "UserAuthentication")]
        public override string? Username { get; set; }

        // Pairs with -u in the same set. Being in the set does not make either option require the
        // other.
        [Option('p', "libraryOrchestratorPassword", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator password used for authentication. Must be used together with the username.", SetName = "UserAuthentication")]
        public override string? Password { get; set; }

        // "TokenAuthentication" pair of -t and -a, exclusive with the other two credential groups.
        [Option('t', "libraryOrchestratorAuthToken", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator refresh token used for authentication. Must be used together with the organization name and client id.", SetName = "TokenAuthentication")]
        public override string? RefreshToken { get; set; }

        [Option('a', "libraryOrchestratorAccountName", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator organization name. Must be used together with the refresh token and client id.", SetName = "TokenAuthentication")]
        public override string? AccountName { get; set; }

        // "ExternalAppAuthentication" group of -A, -I, -S and
        // --libraryOrchestratorApplicationScope. The set keeps them apart from the other groups
        // but makes none of them mandatory when another one is given.
        [Option('A', "libraryOrchestratorAccountForApp", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator organization name. Must be used together with id, secret and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string? AccountForApp { get; set; }

        [Option('I', "libraryOrchestratorApplicationId", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The external application id. Must be used together with organization name, secret and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationId { get; set; }

        [Option('S', "libraryOrchestratorApplicationSecret", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The external application secret. Must be used together with organization name, id and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationSecret { get; set; }

        // One quoted string holding the space-separated scopes.
        [Option("libraryOrchestratorApplicationScope", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The space-separated list of application scopes. Must be used together with organization name, id and secret for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationScope { get; set; }

        // Hidden = true drops --libraryOrchestratorFolder from the help output, unlike in pack.
        // The parser still accepts it and stores it in OrganizationUnit.
        [Option("libraryOrchestratorFolder", Required = false, Hidden = true, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator folder name.")]
        public override string OrganizationUnit { get; set; }

        // Named and optional here, so a restore command without any Orchestrator arguments still
        // parses. URL and tenant are independent options, not a pair that the parser enforces.
        [Option("libraryOrchestratorUrl", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator URL.")]
        public override string? OrchestratorUrl { get; set; }

        [Option("libraryOrchestratorTenant", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator tenant.")]
        public override string? OrchestratorTenant { get; set; }

        // Hidden telemetry origin, parsed by TelemetryOrigin member name.
        [Option("origin", Required = false, Hidden = true)]
        public override TelemetryOrigin TelemetryOrigin { get; set; }

        // The identity server URL is stored in the inherited AuthorizationUrl property.
        [Option("libraryIdentityUrl", Required = false, HelpText = "Url of your identity server. This is only required for PaaS deployments.")]
        public override string? AuthorizationUrl { get; set; }

        // Hidden switch that stays false unless -y is present.
        [Option('y', "disableTelemetry", Hidden = true)]
        public override bool DisableTelemetry { get; set; }

        // Language for the logs; null when omitted.
        [Option('l', "language", Required = false, HelpText = "Language for the translated logs.")]
        public override string? Language { get; set; }

        // Stays Information unless --traceLevel names another TracingLevel member.
        [Option("traceLevel", HelpText = "Specifies what types of log messages to output " +
                                           " One of the following values: None, Critical, Error, Warning, Information, Verbose. (default is Information)")]
        public override TracingLevel TraceLevel { get; set; } = TracingLevel.Information;
    }
}
