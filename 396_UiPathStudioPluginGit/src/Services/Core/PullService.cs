/*
 * Pulls the current branch in two stages. Pull needs a signature, then tries a fast-forward-only
 * pull inside an authentication session. If that pull finds no remote branch, it returns at once.
 * If it cannot fast-forward, Pull falls back to a rebase through the rebase service.
 * Authentication exceptions the session recognises are either swallowed, leaving a null result, or
 * rethrown in wrapped form.
 */
using System;
using System.IO.Abstractions;
using LibGit2Sharp;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class PullService : IPullService
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ICommandsWrapper _commands;
        private readonly ICompareCommitsService _compareCommitsService;
        private readonly IFileSystem _fileSystem;
        private readonly IRebaseService _rebaseService;
        private readonly IRepositoryConfig _repositoryConfig;

        public PullService(IAuthenticationService authenticationService, IRepositoryConfig repositoryConfig,  
            IRebaseService rebaseService, ICompareCommitsService compareCommitsService, ICommandsWrapper commands, IFileSystem fileSystem)
        {
            _authenticationService = authenticationService;
            _repositoryConfig = repositoryConfig;
            _rebaseService = rebaseService;
            _compareCommitsService = compareCommitsService;
            _commands = commands;
            _fileSystem = fileSystem;
        }

        public IPullResult Pull(IRepository repository)
        {
            var signature = _repositoryConfig.BuildSignature(repository, DateTimeOffset.Now);
            if (signature == null)
                throw new RecoverableException(Resources.SignatureNotAvailable);

            var authenticationSession = _authenticationService.CreateSession();
            try
            {
                // The fast-forward attempt runs inside the session so that its credentials and
                // certificate checks apply to the fetch.
                var result = authenticationSession.Execute(new IAuthenticationSession.ExecuteArgs<IPullResult>(
                    () => TryFastForwardMerge(repository, signature, authenticationSession),
                    RemoteOperation.Pull));
                // The session is saved before the rebase step, once the remote part has finished
                // without throwing.
                authenticationSession.Save();
                if (result?.RemoteBranchNotFound == true) return result;
                // A null result means the fast-forward could not be done, so the rebase runs; it
                // stays inside the try, so its exceptions are handled the same way.
                return result ?? TryRebase(repository, signature);
            }
            catch (Exception e) when (authenticationSession.ShouldIgnoreException(e))
            {
                // do nothing. Swallow the exception, as the authentication implementation will handle it if it has registered to it
            }
            catch (LibGit2SharpException ex)
            {
                var exception = authenticationSession.WrapExceptionIfRecognized(ex, RemoteOperation.Pull);
                if (exception != null) throw exception;
                throw;
            }

            // Reached only when the session chose to swallow the exception, so callers must accept
            // a null result.
            return null;
        }

        private static PullOptions BuildPullRebaseOptions(IAuthenticationSession authenticationSession)
        {
            var fetchOptions = new FetchOptions
            {
                CertificateCheck = authenticationSession.CertificateCheck,
                CredentialsProvider = authenticationSession.CredentialsProvider
            };

            // Fast-forward only, so any pull that would need a merge commit throws
            // NonFastForwardException and is left to the rebase path.
            var mergeOptions = new MergeOptions
            {
                FastForwardStrategy = FastForwardStrategy.FastForwardOnly,
                MergeFileFavor = MergeFileFavor.Normal
            };

            return new PullOptions { FetchOptions = fetchOptions, MergeOptions = mergeOptions } ;
        }

        private IPullResult TryFastForwardMerge(IRepository repository, Signature signature, IAuthenticationSession authenticationSession)
        {
            try
            {
                var pullOptions = BuildPullRebaseOptions(authenticationSession);
                var pullResult = _commands.Pull(repository, signature,  pullOptions);
                // A null result or one without a commit also yields null below, sending the caller
                // to the rebase step.
                if (pullResult?.Commit != null) return new PullResult();
            }
            catch (MergeFetchHeadNotFoundException)
            {
                // A missing fetch head means the branch has no upstream counterpart; this is
                // reported without attempting a rebase.
                return new PullResult { RemoteBranchNotFound = true };
            }
            catch (NonFastForwardException)
            {
                // Can't fast forward merge, continue with a regular pull
            }
            catch (CheckoutConflictException)
            {
                // Can't fast forward merge, continue with a regular pull
            }

            return null;
        }

        private IPullResult TryRebase(IRepository repository, Signature signature)
        {
            // The rebase service takes an identity, so only the name and email of the signature
            // are passed on.
            var identity = new Identity(signature.Name, signature.Email);
            var rebaseResult = _rebaseService.Rebase(repository, identity);
            return new PullResult {RebaseResult = rebaseResult};
        }
    }
}
