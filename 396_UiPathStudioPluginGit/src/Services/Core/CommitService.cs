/*
 * Commits a set of changed items through a Git session. The async entry checks its inputs and
 * builds the signature inside the session using the current time. It then runs staging and the
 * commit inside the session again. Each item's current path is staged, plus its original path for
 * renames, before one commit is made with the signature as both author and committer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class CommitService : ICommitService
    {
        private readonly ICommandsWrapper _commands;
        private readonly IRepositoryConfig _repositoryConfig;

        public CommitService(ICommandsWrapper commands, IRepositoryConfig repositoryConfig)
        {
            _commands = commands;
            _repositoryConfig = repositoryConfig;
        }

        public async Task<ICommitResult> CommitAsync(IGitSession session, IReadOnlyCollection<IChange> changedItems, ICommitArgs args)
        {
            if (changedItems == null)
            {
                throw new ArgumentNullException(nameof(changedItems));
            }

            if (string.IsNullOrWhiteSpace(args?.CommitMessage))
            {
                throw new ArgumentNullException(nameof(args.CommitMessage));
            }

            // A null signature stops the commit with a recoverable error before anything is
            // staged.
            var signatureOrNull = await session.ExecuteAsync(repository => _repositoryConfig.BuildSignature(repository, DateTimeOffset.Now));
            Signature signature = signatureOrNull;
            if (signature == null)
            {
                throw new RecoverableException(LocalizationResources.Resources.SignatureNotAvailable);
            }

            return await session.ExecuteAsync(r => this.CommitInternal(r, changedItems, signature, args));
        }

        private ICommitResult CommitInternal(IRepository repository, IReadOnlyCollection<IChange> changedItems, Signature signature, ICommitArgs args)
        {
            // Staging the original path as well records the removal of a renamed file's old
            // location, and Union drops duplicates so a shared path is staged once. The sequence
            // is lazy and is enumerated again for the result, yielding the same paths.
            var filesToStage = changedItems.Select((IChange c) => c.LocalItemPath)
                .Union(changedItems.Where(c => !string.IsNullOrEmpty(c.OriginalItemPath)).Select(c => c.OriginalItemPath));
            foreach (var file in filesToStage)
            {
                this._commands.Stage(repository, file);
            }

            repository.Commit(args.CommitMessage, signature, signature, new CommitOptions() { AmendPreviousCommit = args.AmendPreviousCommit });

            var commitResult = new CommitResult();
            commitResult.AddAffectedItems(filesToStage);
            return commitResult;
        }
    }
}
