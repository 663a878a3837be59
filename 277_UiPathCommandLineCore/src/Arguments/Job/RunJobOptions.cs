/*
 * Describes the job "run" verb for CommandLineParser. The process name, URL and tenant come
 * positionally. The remaining options set how many jobs start, on which robots, user or machine,
 * with what priority and job type, and whether the command waits for the jobs and fails with them.
 * Defaults live in property initializers and a shared constant, so an option that is not given
 * leaves that initial value in place. The authentication options come from AuthenticatedOptions.
 */
using CommandLine;
using System.Collections.Generic;
using UiPath.CommandLine.Core.Attributes;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Arguments.Job
{
    // The usage pattern and examples are plain text, so adding or renaming an option below does
    // not change them.
    [Verb("run", HelpText = "Trigger a job on Orchestrator")]
    [VerbUsagePattern("run <process_name> <orchestrator_url> <orchestrator_tenant> [-i <input_path>] [-j <jobscount>] [-R <result_path>] [-P <Low|Normal|High>] [-r <robots>] [-f <false|true>] [-W <timeout>] [-w <false|true>] [-u <orchestrator_user> -p <orchestrator_pass>] [-t <auth_token> -a <account_name>] [-A <organization_name> -I <application_id> -S <application_secret> --applicationScope <application_scope>] [-o <folder_name>] [-l <language>] [--user <machine_user> --machine <machine_host_name>] [--job_type <Unattended|NonProduction>] [--traceLevel <None|Critical|Error|Warning|Information|Verbose>] [--identityUrl <identityUrl>]")]
    [VerbUsageLocalExample(new[] {
        @"run ProcessName ""https://orchestrator.example/"" ""TenantName"" -u ""orchestratorUsername"" -p ""********"" -o ""FolderName"" --traceLevel ""Information""",
        @"run ProcessName ""https://orchestrator.example/"" ""TenantName"" -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" --identityUrl ""https://orchestrator.example/identity"" -o ""FolderName"" --traceLevel ""Information""",
        @"run ProcessName ""https://automation-suite.base.url.com/"" ""TenantName"" -A ""organizationName"" -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" -o ""FolderName"" --traceLevel ""Information""",
        @"run ProcessName ""https://cloud.uipath.com/"" ""TenantName"" -A ""organizationName"" -I ""00000000-0000-0000-0000-000000000000"" -S ""********"" --applicationScope ""OR.Folders OR.BackgroundTasks OR.TestSets OR.TestSetExecutions OR.TestSetSchedules OR.Settings.Read OR.Robots.Read OR.Machines.Read OR.Execution OR.Assets OR.Users.Read OR.Jobs OR.Monitoring"" -o ""FolderName"" --traceLevel ""Information""" })]
    public class RunJobOptions : AuthenticatedOptions
    {
        // 30 * 60 = 1800 seconds, the value quoted in the timeout help text. It is public, so it
        // can be read outside this class.
        public const int DefaultTimeoutInSeconds = 30 * 60;

        // First bare argument after the verb; because it is required, the parser rejects a run
        // command without it.
        [Value(0, MetaName = "Process Name", Required = true, HelpText = "Process name to run.")]
        public string ProcessName { get; set; }

        // Only the path is held here; the JSON content is not read or checked in this class.
        [Option('i', "input_path", HelpText = "The full path to a JSON input file. Only required if the entry-point workflow has input parameters.")]
        public string ParametersFilePath { get; set; }

        // Overridden to turn the inherited URL into required positional value 1.
        [Value(1, MetaName = "Orchestrator URL", Required = true, HelpText = "The URL of the Orchestrator instance.")]
        public override string OrchestratorUrl { get; set; }

        // Optional third positional value, left null when omitted.
        [Value(2, MetaName = "Orchestrator Tenant", Required = false, HelpText = "The tenant of the Orchestrator instance.")]
        public override string OrchestratorTenant { get; set; }

        // Separator = ',' splits one argument into items, so "-r RobotA,RobotB" yields two names.
        // With Default = null, the property stays null rather than empty when the option is
        // absent.
        [Option('r', "robots", HelpText = "The comma-separated list of specific robot names. Makes sense only for classic folders.", Separator = ',', Default = null)]
        public IEnumerable<string> Robots { get; set; }

        [Option('U', "user", HelpText = "The name of the user. This should be a machine user, not an orchestrator user. For local users, the format should be MachineName\\UserName")]
        public string User { get; set; }

        [Option('M', "machine", HelpText = "The machine hostname.")]
        public string Machine { get; set; }

        [Option('R', "result_path", HelpText = "The full path to a JSON file or a folder where the result json file will be created.")]
        public string ResultFilePath { get; set; }

        // Nullable, so an absent option leaves null. The Unattended default named in the help text
        // is not assigned in this class, so any reader of this property must handle null.
        [Option('b', "job_type", HelpText = "The type of the job that will run. Values supported for this command: Unattended, NonProduction. This option is only for modern folders. (default Unattended)")]
        public RobotType? JobType { get; set; }

        // Parsed by enum member name, for example "-P High". It stays Normal when the option is
        // omitted.
        [Option('P', "priority", HelpText = "The priority of job runs. One of the following values: Low, Normal, High. (default Normal)")]
        public JobPriority2 Priority { get; set; } = JobPriority2.Normal;

        // Kept exactly as parsed. This class places no bounds on the count, so 0 or a negative
        // value is passed on unchanged.
        [Option('j', "jobscount", HelpText = "The number of job runs. (default 1)")]
        public int JobsCount { get; set; } = 1;

        // Measured in seconds, defaulting to DefaultTimeoutInSeconds (1800).
        [Option('W', "timeout", HelpText = "The timeout for job executions in seconds. (default 1800)")]
        public int Timeout { get; set; } = DefaultTimeoutInSeconds;

        // Declared as bool?, so it takes an explicit value, as the usage pattern shows with "-f
        // <false|true>", instead of acting as a bare switch. "-f false" turns it off, and it stays
        // true when omitted.
        [Option('f', "fail_when_job_fails", HelpText = "The command fails when at least one job fails. (default true)")]
        public bool? FailWhenJobFails { get; set; } = true;

        // Same nullable-bool pattern as the option above: "-w false" stops the command from
        // waiting, and omitting the option keeps true.
        [Option('w', "wait", HelpText = "The command waits for job runs completion. (default true)")]
        public bool? WaitForJobCompletion { get; set; } = true;
    }
}
