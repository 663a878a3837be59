/*
 * Describes the analyze verb's arguments as a CommandLineParser options class. The parser reads
 * the Verb, Option and usage attributes to match switches to properties, fill them, and build help
 * text. The analysis switches (violation handling, result path, governance file, ignored rules,
 * analyzer trace level) are declared only here. The Orchestrator connection, authentication,
 * language, tracing and telemetry properties override ProjectSpecificOptions members so this verb
 * can give them its own switch names and help. SetName keeps the three authentication methods
 * apart, so the parser rejects a command that mixes switches from different methods.
 */
using CommandLine;
using System.ComponentModel.DataAnnotations;
using UiPath.CommandLine.Core.Attributes;
using UiPath.CommandLine.Core.Trace;

namespace UiPath.CommandLine.Core.Arguments.Package
{
    // The examples and usage pattern only feed the generated help and do not change parsing. Every
    // Orchestrator switch is bracketed as optional because, per the help texts, it matters only
    // when the project depends on a library hosted in Orchestrator.
    [Verb("analyze", HelpText = "Check project(s) for workflow analyzer violations.")]
    [VerbUsageLocalExample("analyze \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information --resultPath \"C:\\userprofile\\result.json\"")]
    [VerbUsageLocalExample("analyze \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information --resultPath \"C:\\userprofile\\result.json\" --orchestratorUrl \"https://orchestrator.example/\" --orchestratorTenant \"TenantName\"  -u \"orchestratorUsername\" -p \"********\" --orchestratorFolder \"FolderName\"")]
    [VerbUsageLocalExample("analyze \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information --resultPath \"C:\\userprofile\\result.json\" --orchestratorUrl \"https://orchestrator.example/\" --orchestratorTenant \"TenantName\"  -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000001\" -S \"********\" --orchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" --orchestratorFolder \"FolderName\" --identityUrl \"https://orchestrator.example/identity\"")]
    [VerbUsageLocalExample("analyze \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information --resultPath \"C:\\userprofile\\result.json\" --orchestratorUrl \"https://automation-suite.base.url.com/\" --orchestratorTenant \"TenantName\"  -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000002\" -S \"********\" --orchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" --orchestratorFolder \"FolderName\"")]
    [VerbUsageLocalExample("analyze \"C:\\userprofile\\AutomationProject\\project.json\" --traceLevel Information --resultPath \"C:\\userprofile\\result.json\" --orchestratorUrl \"https://cloud.uipath.com/\" --orchestratorTenant \"TenantName\"  -A \"organizationName\" -I \"00000000-0000-0000-0000-000000000003\" -S \"********\" --orchestratorApplicationScope \"OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring\" --orchestratorFolder \"FolderName\"")]
    [VerbUsagePattern(
        "analyze <project_path> " +
        "[--analyzerTraceLevel <analyzer_trace_level>] " +
        "[--stopOnRuleViolation] [--treatWarningsAsErrors] [--resultPath <result_path>] " +
        "[--governanceFilePath <governance_file_path>] [--ignoredRules <rule_id_1,rule_id_2>] " +
        "[--orchestratorUrl <orchestrator_url> --orchestratorTenant <orchestrator_tenant>] " +
        "[-u <orchestrator_user> -p <orchestrator_pass>] " +
        "[-t <auth_token> -a <account_name>] " +
        "[-A <organization_name> -I <application_id> -S <application_secret> --orchestratorApplicationScope <application_scope>] " +
        "[--orchestratorFolder <folder_name>] [-l <language>] " +
        "[--traceLevel <None|Critical|Error|Warning|Information|Verbose>] " +
        "[--identityUrl <identityUrl>] [--disableBuiltInNugetFeeds]"
        )]
    public class AnalyzeOptions : ProjectSpecificOptions
    {
        // A plain flag that is true when present and false when omitted.
        [Option("stopOnRuleViolation", Required = false, HelpText = "Fail when any rule is violated.")]
        public bool StopOnRuleViolation { get; set; }

        // Also a plain flag, false unless the switch is given.
        [Option("treatWarningsAsErrors", Required = false, HelpText = "Treat warnings as errors.")]
        public bool TreatWarningsAsErrors { get; set; }

        // Kept as a string rather than an enum, so the parser accepts any text. The help lists
        // Off, Error, Warning, Info and Verbose, a set separate from the TracingLevel values used
        // by traceLevel. The initializer provides the Error default stated in the help.
        [Option("analyzerTraceLevel", Required = false, HelpText = "Specifies what types of messages to output (Off|Error|Warning|Info|Verbose). (default Error)")]
        public string AnalyzerTraceLevel { get; set; } = "Error";

        // Default = null leaves the property null when the switch is missing; the help says the
        // result then goes to the standard console instead of a file.
        [Option("resultPath", Required = false, Default = null, HelpText = "The full path to a JSON file where the result json file will be created. Otherwise print it to the standard console.")]
        public string ResultFilePath { get; set; }

        // Null when omitted. When given, it is a path to a governance policy file holding the
        // analyzer rules.
        [Option("governanceFilePath", Required = false, Default = null, HelpText = "Pass governance policies containing the Workflow Analyzer rules. Policies can be downloaded from Automation Ops, or extracted from the exported compressed zip file from Studio. For details, please consult the documentation.")]
        public string GovernanceFilePath { get; set; }

        // Unlike the path options, this one defaults to an empty string rather than null when
        // absent. A value holds comma-separated rule ids, written as rule_id_1,rule_id_2 in the
        // usage pattern.
        [Option("ignoredRules", Default = "", Required = false, HelpText = "A comma-separated list of rules to be ignored by the analysis procedure.")]
        public string IgnoredRules { get; set; }

        // Username and password form the UserAuthentication set, so the parser rejects them
        // together with token or external-app switches. As overrides, they let this verb attach
        // its own switch names to the base members.
        [Option('u', "orchestratorUsername", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator username used for authentication. Must be used together with the password.", SetName = "UserAuthentication")]
        public override string Username { get; set; }

        [Option('p', "orchestratorPassword", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator password used for authentication. Must be used together with the username.", SetName = "UserAuthentication")]
        public override string Password { get; set; }

        // The refresh token and account name form the TokenAuthentication set and cannot be mixed
        // with the other two logins.
        [Option('t', "orchestratorAuthToken", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator refresh token used for authentication. Must be used together with the account name and client id.", SetName = "TokenAuthentication")]
        public override string RefreshToken { get; set; }

        [Option('a', "orchestratorAccountName", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator organization name. Must be used together with the refresh token and client id.", SetName = "TokenAuthentication")]
        public override string AccountName { get; set; }

        // The -A, -I, -S and --orchestratorApplicationScope switches form the
        // ExternalAppAuthentication set. The scope is a single space-separated string, as in the
        // examples, and not a parser-split list.
        [Option('A', "orchestratorAccountForApp", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator organization name. Must be used together with id, secret and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string AccountForApp { get; set; }

        [Option('I', "orchestratorApplicationId", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The external application id. Must be used together with organization name, secret and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationId { get; set; }

        [Option('S', "orchestratorApplicationSecret", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The external application secret. Must be used together with organization name, id and scope(s) for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationSecret { get; set; }

        [Option("orchestratorApplicationScope", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The space-separated list of application scopes. Must be used together with organization name, id and secret for external application.", SetName = "ExternalAppAuthentication")]
        public override string ApplicationScope { get; set; }

        // Folder, URL and tenant carry no SetName, so they combine with any authentication set.
        // The folder name is stored in the OrganizationUnit member.
        [Option("orchestratorFolder", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator folder name.")]
        public override string OrganizationUnit { get; set; }

        // Here the URL is a named switch, whereas deploy and the test run verb take it as a
        // positional value.
        [Option("orchestratorUrl", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator URL.")]
        public override string OrchestratorUrl { get; set; }

        [Option("orchestratorTenant", Required = false, HelpText = "(Optional, useful only when you have dependencies from a library in Orchestrator) The Orchestrator tenant.")]
        public override string OrchestratorTenant { get; set; }

        [Option('l', "language", Required = false, HelpText = "Language for the translated logs.")]
        public override string Language { get; set; }

        // The value is parsed by name into the TracingLevel enum, and the initializer supplies
        // Information when the switch is absent. It controls the tool's own log output, separate
        // from analyzerTraceLevel.
        [Option("traceLevel", HelpText = "Specifies what types of log messages to output  " +
                                         "One of the following values: None, Critical, Error, Warning, Information, Verbose." +
                                         " (default Information)")]
        public override TracingLevel TraceLevel { get; set; } = TracingLevel.Information;

        // Hidden = true keeps -y out of the generated help while the parser still accepts it.
        [Option('y', "disableTelemetry", Hidden = true, HelpText = "Disable telemetry data.")]
        public override bool DisableTelemetry { get; set; }

        // The identity server address is stored in AuthorizationUrl. The one example that uses it
        // pairs it with an external application login.
        [Option("identityUrl", Required = false, HelpText = "Url of your identity server. This is only required for PaaS deployments.")]
        public override string AuthorizationUrl { get; set; }
    }
}
