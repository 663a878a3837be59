/*
 * Maps a job's current state to the command its robot should run next. Pending and running jobs
 * get a start command with package details and credentials. Stopping jobs get a soft stop and
 * terminating jobs get a kill. Finished jobs also get a kill, as a fallback. For start commands, a
 * credential stored in the provider overrides the robot's own username.
 */
using Abp.Organizations;
using System.Threading.Tasks;
using System;
using UiPath.Core.Extensions;
using UiPath.Core.Model;
using UiPath.Core.Model.Commands;
using UiPath.Core.Exceptions;
using UiPath.Core.Services.CredentialProviders;
using Abp.Runtime.Session;
using Abp.UI;
using JetBrains.Annotations;
using UiPath.Core.Enums;
using UiPath.Core.Resources;

namespace UiPath.Core.Services.Commands
{
    public class CommandsManager : DomainServiceBase
    {
        private readonly ICredentialsProvider _credentialsProvider;

        public CommandsManager(ICredentialsProvider credentialsProvider)
        {
            _credentialsProvider = credentialsProvider;
        }

        [UsedImplicitly]
        public async Task<ExecutionCommand> GetCommandAsync(UiJob job)
        {
            // Requires job.Release to be loaded, and for start commands also job.Robot and
            // Release.CurrentVersion; any state not listed falls through to return null.
            switch (job.State)
            {
                case JobState.Pending:
                    return await GetStartCommand(job);
                // A running job gets a start command, just as a pending one does.
                case JobState.Running:
                    return await GetStartCommand(job);
                case JobState.Stopping:
                    return new StopProcessCommand()
                    {
                        JobKey = job.Key,
                        ProcessKey = job.Release.Key,
                        StopStrategy = StopStrategy.SoftStop
                    };
                case JobState.Terminating:
                    return new StopProcessCommand()
                    {
                        JobKey = job.Key,
                        ProcessKey = job.Release.Key,
                        StopStrategy = StopStrategy.Kill
                    };
                case JobState.Faulted:
                case JobState.Successful:
                case JobState.Stopped:
                    // should never happen but safeguard anyway for case of
                    // inconsistent data due to to bug in orchestrator
                    Logger.Warn(ErrorMessages.InconsistentData);
                    return new StopProcessCommand()
                    {
                        JobKey = job.Key,
                        ProcessKey = job.Release.Key,
                        StopStrategy = StopStrategy.Kill
                    };
            }

            // Null means the state matched no case, so callers must handle a missing command.
            return null;
        }

        private async Task<StartProcessCommand> GetStartCommand(UiJob job)
        {

            var startCommand = new StartProcessCommand()
            {
                PackageId = job.Release.ProcessKey,
                PackageVersion = job.Release.CurrentVersion.VersionNumber,
                ProcessKey = job.Release.Key,
                JobKey = job.Key,
                ProcessName = job.Release.Name,
                Username = job.Robot.UserName
            };
            // The vault lookup is keyed by the robot's id, username and machine name.
            var credential = await _credentialsProvider.GetCredentialAsync(new VaultParameters()
            {
                Identifier = job.Robot.Id,
                UserName = job.Robot.UserName,
                MachineName = job.Robot.MachineName,
            });
            // Both parts must be present to override. For example, a credential with a user but a
            // null password keeps the robot's own Username and leaves Password unset.
            if (credential.Key != null && credential.Value != null)
            {
                startCommand.Username = credential.Key;
                startCommand.Password = credential.Value;
            }
            return startCommand;
        }
 
    }
}
