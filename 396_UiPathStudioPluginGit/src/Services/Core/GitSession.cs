/*
 * Runs work against a LibGit2Sharp repository one call at a time. Each call takes the base class
 * lock, opens a new repository through the factory, runs the action and then disposes the
 * repository. The factory is lazy, so the global config check runs only when the first repository
 * is opened. The working directory is read once and then cached. The async variants go through the
 * producer-consumer pair. After Cancel, every later call returns default without running its
 * action.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Shared;
using UiPath.Studio.Shared;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Shared;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public sealed class GitSession : BaseSourceControlSession, IGitSession
    {
        private readonly CancellationTokenSource _cancellationSource = new CancellationTokenSource();
        private readonly Lazy<Func<IRepository>> _repositoryFactory;
        private readonly Lazy<string> _workingDirectory;

        public GitSession(
            string repositoryPath,
            Func<string, RepositoryOptions, IRepository> repositoryFactory,
            ProducerConsumerPair producerConsumer,
            IItemStatusService itemStatusService,
            IRepositoryAttributesService repositoryAttributesService,
            IRepositoryConfig repositoryConfig) : base(producerConsumer, repositoryPath)
        {
            ItemStatusService = itemStatusService;
            // Binary diff attributes are set up eagerly, before any repository is opened.
            repositoryAttributesService.EnsureBinaryDiff(repositoryPath);
            // The Lazy runs EnsureGlobalConfig only once, on the first .Value access. Each call of
            // the returned delegate opens a new repository with default options.
            _repositoryFactory = new Lazy<Func<IRepository>>(
                () =>
                {
                    repositoryConfig.EnsureGlobalConfig();
                    return () => repositoryFactory(repositoryPath, new RepositoryOptions());
                });
            // Opens and disposes one repository to read the working directory. Later reads reuse
            // the cached string.
            _workingDirectory = new Lazy<string>(() =>
            {
                using (var repository = _repositoryFactory.Value())
                {
                    return repository.GetWorkingDirectory();
                }
            });
        }

        public CancellationToken CancellationToken => _cancellationSource.Token;
        public IItemStatusService ItemStatusService { get; }

        public string WorkingDirectory => _workingDirectory.Value;

        public void Cancel()
        {
            _cancellationSource.Cancel();
            // Because Execute takes the same lock, Cancel blocks until any running action
            // finishes. The call then returns at once, since the token is already cancelled and no
            // repository is opened.
            Execute(_ => true);
        }

        public TResult Execute<TResult>(Func<IRepository, TResult> action)
        {
            return ThreadSafeExecute(action, () => _repositoryFactory.Value());
        }

        public TResult Execute<TResult>(Func<TResult> action)
        {
            // A null factory means no repository is opened. The action still runs under the lock,
            // and the using block accepts the null.
            return ThreadSafeExecute(_ => action(), null);
        }

        public async Task<TResult> ExecuteAsync<TResult>(Func<IRepository, TResult> action)
        {
            return await _producerConsumer.Execute(_ => ThreadSafeExecute(action, () => _repositoryFactory.Value()));
        }

        public async Task<TResult> ExecuteAsync<TResult>(Func<TResult> action)
        {
            return await _producerConsumer.Execute(_ => ThreadSafeExecute(_ => action(), null));
        }

        private TResult ThreadSafeExecute<TResult>(Func<IRepository, TResult> action, Func<IRepository> repoFactory)
        {
            lock (_sync)
            {
                // The token is checked inside the lock, so calls waiting behind a running action
                // are dropped once Cancel has run. They return default(TResult), for example null
                // or false.
                var cancellationToken = _cancellationSource.Token;
                if (cancellationToken.IsCancellationRequested)
                {
                    return default(TResult);
                }

                // The finally block clears IsBusy even when the action throws. The repository is
                // disposed before that, when the using block ends.
                IsBusy = true;
                try
                {
                    using (var repository = repoFactory?.Invoke())
                    {
                        return action(repository);
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        bool IGitSession.IsBusy => IsBusy;
    }
}
