/*
 * Declares the command-line options shared by verbs that sign in to Orchestrator, putting
 * CommandLineParser attributes on the virtual properties of BaseAuthenticatedOptions. The
 * credential options fall into three sets that exclude each other. A command line may mix one
 * set's credentials with the options that have no set, such as folder, language and trace level,
 * but not with another set's credentials. Verb classes derive from this type and add their own
 * positional values and options.
 */
using CommandLine;
using UiPath.CommandLine.Core.Trace;

namespace UiPath.CommandLine.Core.Arguments
{
    /// <summary>
    /// Abstract, so the parser binds to derived verb classes such as ParallelTestsOptions, which
    /// inherit these overrides and their attributes.
    /// </summary>
    public abstract class AuthenticatedOptions : BaseAuthenticatedOptions
    {

        /// <summary>
        /// Required = true applies only when the UserAuthentication set is in use. Giving -u
        /// together with -t or -I is rejected by the parser because their set names differ.
        /// </summary>
        [Option('u', "username", Required = true, HelpText = "The Orchestrator username used for authentication. Must be used together with the password.",
            SetName = "UserAuthentication")]
        public override string Username { get; set; }

        [Option('p', "password", Required = true, HelpText = "The Orchestrator password used for authentication. Must be used together with the username.",
            SetName = "UserAuthentication")]
        public override string Password { get; set; }

        /// <summary>
        /// Within the TokenAuthentication set, -t and -a are both required as soon as either one is
        /// given.
        /// </summary>
        [Option('t', "token", Required = true, HelpText = "The Orchestrator refresh token used for authentication. Must be used together with the account name and client id.",
            SetName = "TokenAuthentication")]
        public override string RefreshToken { get; set; }

        [Option('a', "accountName", Required = true, HelpText = "The Orchestrator organization name. Must be used together with the refresh token and client id.",
            SetName = "TokenAuthentication")]
        public override string AccountName { get; set; }

        /// <summary>
        /// Unlike the other three ExternalAppAuthentication options, -A is optional. An
        /// external-app login can therefore be given with only -I, -S and --applicationScope.
        /// </summary>
        [Option('A', "accountForApp", Required = false, HelpText = "The Orchestrator organization name. " +
            "Must be used together with id, secret and scope(s) for external application.",
            SetName = "ExternalAppAuthentication")]
        public override string AccountForApp { get; set; }

        [Option('I', "applicationId", Required = true, HelpText = "The external application id. " +
            "Must be used together with organization name, secret and scope(s) for external application.",
            SetName = "ExternalAppAuthentication")]
        public override string ApplicationId { get; set; }

        [Option('S', "applicationSecret", Required = true, HelpText = "The external application secret. " +
            "Must be used together with organization name, id and scope(s) for external application.",
            SetName = "ExternalAppAuthentication")]
        public override string ApplicationSecret { get; set; }

        /// <summary>
        /// Has no short name. All scopes arrive as one space-separated string and are stored as
        /// that single string.
        /// </summary>
        [Option("applicationScope", Required = true, HelpText = "The space-separated list of application scopes. " +
            "Must be used together with organization name, id and secret for external application.",
            SetName = "ExternalAppAuthentication")]
        public override string ApplicationScope { get; set; }


        /// <summary>
        /// From here down the options carry no SetName, so each one can be combined with any
        /// credential set.
        /// </summary>
        [Option('o', "organizationUnit", Required = false, HelpText = "The Orchestrator folder name.")]
        public override string OrganizationUnit { get; set; }

        [Option('l', "language", Required = false, HelpText = "Language for the translated logs.")]
        public override string Language { get; set; }

        /// <summary>
        /// Hidden options are still accepted by the parser but are left out of the generated help
        /// text.
        /// </summary>
        [Option("origin", Required = false, Hidden = true)]
        public override Telemetry.Data.Enums.TelemetryOrigin TelemetryOrigin { get; set; }

        [Option('y', "disableTelemetry", Hidden = true, HelpText = "Disable telemetry data.")]
        public override bool DisableTelemetry { get; set; }

        [Option("identityUrl", Required = false, HelpText = "Url of your identity server. This is only required for PaaS deployments.")]
        public override string AuthorizationUrl { get; set; }

        [Option("captureCommandToJsonFile", Hidden = true, Required = false, HelpText = "(Do not use this option for production purposes) Absolute path to a JSON file where the command will be captured instead of being executed.\r\n" +
                                                     "The resulted JSON file can be used to execute the captured command with `uipcli run`.\r\n" +
                                                     "Useful to understand what the `arguments JSON file` should contain, when executing `uipcli run`.")]
        public override string CaptureCommandToJsonFile { get; set; }

        /// <summary>
        /// Overrides the base property with the same Information default, which is used when the
        /// option is absent. The parser maps the given text to a TracingLevel member.
        /// </summary>
        [Option("traceLevel", HelpText = "Specifies what types of log messages to output " +
        " One of the following values: None, Critical, Error, Warning, Information, Verbose." +
        " (default is Information)")]
        public override TracingLevel TraceLevel { get; set; } = TracingLevel.Information;
    }
}
