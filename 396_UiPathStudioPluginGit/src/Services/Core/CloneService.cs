/*
 * Clones a remote repository into a local folder on a thread-pool thread, passing the
 * authentication session's credentials provider and certificate check into the fetch options. The
 * clone runs through the session's Execute so it is tagged as a clone operation. The session is
 * saved only after the clone returns without throwing.
 */
using System;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.LocalizationResources;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class CloneService : ICloneService
    {
        private readonly IRepositoryInit _repositoryInit;

        public CloneService(IRepositoryInit repositoryInit)
        {
            _repositoryInit = repositoryInit;
        }

        public async Task Checkout(string repository, string localFolder, IAuthenticationSession authenticationSession)
        {
            await Task.Run(() => CheckoutCore(repository, localFolder, authenticationSession));
        }

        private void CheckoutCore(string uri, string localFolder, IAuthenticationSession authenticationSession)
        {
            var options = new CloneOptions
            {
                Checkout = true,
            };
            options.FetchOptions.CredentialsProvider = authenticationSession?.CredentialsProvider;
            options.FetchOptions.CertificateCheck = authenticationSession?.CertificateCheck;

            try
            {
                authenticationSession.Execute(new IAuthenticationSession.ExecuteArgs<string>(
                    () => _repositoryInit.Clone(uri, localFolder, options), RemoteOperation.Clone));
                authenticationSession.Save();
            }
            catch (Exception x) when (authenticationSession.ShouldIgnoreException(x))
            {
            }
            catch (LibGit2SharpException x)
            {
                // Exceptions the session chooses to ignore never reach here. Other libgit2
                // failures become the session's recognized exception if it has one, otherwise a
                // recoverable clone failure that keeps the original as its inner exception. Any
                // other exception propagates unchanged.
                throw authenticationSession.WrapExceptionIfRecognized(x, RemoteOperation.Clone) ?? new RecoverableException(Resources.FailedToClone, Resources.GIT, x);
            }
        }
    }
}
