/*
 * Copies a robot credential onto a start-process command and rewrites a local-account user name so
 * that it carries the host machine name.
 */
using System;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Model.Robot;

namespace UiPath.Orchestrator.Core.Model.Commands
{
    public static class CommandsExtensions
    {
        public static void WithCredential(this StartProcessCommand startCommand, UiRobotCredential credentials, MachineContext machineContext)
        {
            if (credentials != null)
            {
                // The prefix check ignores case. For example, .\bot on host machine HOST becomes
                // HOST\bot. A null credential leaves the command unchanged.
                if (credentials.UserName.StartsWith(@".\", StringComparison.OrdinalIgnoreCase))
                {
                    startCommand.Username = machineContext.HostMachineName + @"\" + credentials.UserName.Substring(2);
                }
                else
                {
                    startCommand.Username = credentials.UserName;
                }
                startCommand.Password = credentials.Password;
                startCommand.CredentialType = credentials.Type;
            }
        }
    }
}
