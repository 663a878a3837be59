/*
 * Chooses the working directory for command-line source control operations. It uses the argument's
 * directory, resolved through the case-sensitive path service, or the environment's current
 * directory when none is given.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Shared.CLI.Interfaces;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.CLI
{
    public class WorkingDirectoryArgumentUtilities : IWorkingDirectoryArgumentUtilities
    {
        private readonly ICaseSensitivePathService _caseSensitivePathService;
        private readonly IEnvironment _environment;
        
        public WorkingDirectoryArgumentUtilities(IEnvironment environment, ICaseSensitivePathService caseSensitivePathService)
        {
            _environment = environment;
            _caseSensitivePathService = caseSensitivePathService;
        }

        public string ResolveWorkingDirectory(IWorkingDirectoryArgument argument)
        {
            // A null argument, or a directory that is empty or only whitespace such as "  ", falls
            // back to the current directory without going through the path service.
            return string.IsNullOrWhiteSpace(argument?.WorkingDirectory)
                ? _environment.CurrentDirectory
                : _caseSensitivePathService.Resolve(argument.WorkingDirectory);
        }
    }
}
