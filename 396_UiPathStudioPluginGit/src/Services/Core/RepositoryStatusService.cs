/*
 * Opens a repository by path through the injected factory, computes its status with the given
 * options, and passes both to a callback before disposing of the repository.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using System;

    using Interfaces.Core;

    using LibGit2Sharp;

    public class RepositoryStatusService : IRepositoryStatusService
    {
        private readonly Func<string, IRepository> _repositoryFactory;

        public RepositoryStatusService(Func<string, IRepository> repositoryFactory)
        {
            _repositoryFactory = repositoryFactory;
        }

        public void RetrieveStatus(string repositoryPath, StatusOptions options, Action<IRepository, RepositoryStatus> sandboxedAction)
        {
            // The repository is disposed once the callback returns, so the callback must not keep
            // it for later use.
            using (var repository = _repositoryFactory(repositoryPath))
            {
                var status = repository.RetrieveStatus(options);
                sandboxedAction(repository, status);
            }
        }
    }
}
