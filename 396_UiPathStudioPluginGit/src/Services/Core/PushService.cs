/*
 * Pushes the current branch to a named remote inside an authentication session. Push status errors
 * reported by the remote are captured through a callback while the push runs. Once the session is
 * saved, any captured error is raised as a recoverable error, with the protected-branch message
 * localised.
 */
using System;
using System.Diagnostics;
using System.Linq;
using LibGit2Sharp;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Branches.Models;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class PushService : IPushService
    {
        private readonly IAuthenticationService _authenticationService;
        
        public PushService(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
        }

        public void Push(IRepository repository, RemoteModel remote, bool forcePush)
        {
            var canonicalName = repository.Head.CanonicalName;
            var forceOption = forcePush ? "+" : "";
            // The source and destination are both the head's canonical name, so a branch
            // refs/heads/dev gives "refs/heads/dev:refs/heads/dev", or
            // "+refs/heads/dev:refs/heads/dev" when forced.
            var pushRefSpec = forceOption + canonicalName + ":" + canonicalName;

            var authenticationSession = _authenticationService.CreateSession();
            PushStatusError error = null;
            var pushOptions = new PushOptions
            {
                CertificateCheck = authenticationSession.CertificateCheck,
                CredentialsProvider = authenticationSession.CredentialsProvider,
                OnPushStatusError = pushStatusErrors => error = pushStatusErrors
            };
            try
            {
                authenticationSession.Execute(new IAuthenticationSession.ExecuteArgs<bool>(
                    () =>
                    {
                        var gitRemote = repository.Network.Remotes.FirstOrDefault(r => r.Name == remote.Name);
                        // An unknown remote name is only traced; no exception reaches the caller
                        // and nothing is pushed.
                        if (gitRemote == null)
                        {
                            Trace.TraceError("The remote '" + remote.Name + "' is not defined.");
                            return false;
                        }
                        repository.Network.Push(gitRemote, pushRefSpec, pushOptions);
                        return true;
                    },
                    RemoteOperation.Push));
            }
            catch (Exception e) when (authenticationSession.ShouldIgnoreException(e))
            {
                // do nothing. Swallow the exception, as the authentication implementation will handle it if it has registered to it
            }
            catch (LibGit2SharpException ex)
            {
                var exception = authenticationSession.WrapExceptionIfRecognized(ex, RemoteOperation.Push);
                if (exception != null) throw exception;
                throw;
            }
            finally
            {
                // Runs on success and on every exception path, so the session is saved even when
                // the exception propagates.
                pushOptions.OnPushStatusError = null;
                authenticationSession.Save();
            }

            if (!string.IsNullOrEmpty(error?.Message))
            {
                throw new RecoverableException(
                    LocalizeIfRecognized(error, repository.Head.FriendlyName),
                    Resources.Push);
            }
        }

        private static string LocalizeIfRecognized(PushStatusError error, string branchName)
        {
            // Only this exact message is translated to the protected-branch text with the branch
            // name; any other message is passed through unchanged.
            return error.Message == "protected branch hook declined"
                ? string.Format(Resources.PushErrorBranchProtected, branchName)
                : error.Message;
        }
    }
}
