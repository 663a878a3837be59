/*
 * Host command-line options: the base options plus the database pipe name and expression language,
 * written by ProjectCleanupHostIpcFactory and parsed by Program.
 */
using UiPath.Studio.Ipc.Shared;
using CommandLine;
using UiPath.Project;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public sealed class ProjectCleanupCliOptions : BaseCliOptions
    {
        [Option('d', "db_endpoint", Required = false, HelpText = "The name of database server IPC pipe")]
        public string DatabaseEndpoint { get; set; }

        [Option('x', "expression_language", Required = false, HelpText = "The expression language of the project")]
        public ExpressionLanguage ExpressionLanguage { get; set; }
    }
}
