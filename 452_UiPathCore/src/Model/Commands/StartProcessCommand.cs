/*
 * Start command carrying the package, version, process name and the login the robot runs under;
 * CommandsManager fills it from a job and may swap in a stored credential.
 */
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Commands
{
    using CommandType = UiPath.Core.Enums.CommandType;

    public class StartProcessCommand : ExecutionCommand
    {
        public string PackageId { get; set; }

        public string PackageVersion { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
        
        public string ProcessName { get; set; }

        public StartProcessCommand() : base(CommandType.StartProcess)
        {
        }

        public override string ToString()
        {
            return $"Start: {base.ToString()} Package:{PackageId}{PackageVersion}";
        }
    }
}
