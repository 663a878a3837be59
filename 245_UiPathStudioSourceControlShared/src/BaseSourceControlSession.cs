/*
 * Tracks whether a source control session is busy by combining an explicit flag with a stack of
 * named scopes that callers open and dispose, and checks whether a path belongs to the session's
 * repository. A producer-consumer pair is required, while the repository path is optional.
 */
using System;
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Shared.Interfaces;

namespace UiPath.Studio.SourceControl.Shared
{
    public class BaseSourceControlSession:ISourceControlSession
    {
        protected readonly ProducerConsumerPair _producerConsumer;
        protected readonly string _repositoryPath;

        public BaseSourceControlSession(ProducerConsumerPair producerConsumer, string repositoryPath = null)
        {
            _producerConsumer = producerConsumer ?? throw new ArgumentNullException(nameof(producerConsumer));
            _repositoryPath = repositoryPath;
        }
        
        private bool _isBusy;
        protected readonly object _sync = new object();
        private Stack<string> _busyScope = new Stack<string>();

        public bool IsBusy
        {
            // The session stays busy while the flag is set or any scope is open, so nested scopes
            // keep it busy until the last one is disposed.
            get => _isBusy || _busyScope.Count > 0;
            protected internal set => _isBusy = value;
        }

        public DisposableAction StartBusyScope(string scopeName)
        {
            _busyScope.Push(scopeName);
            // Disposing removes the most recent entry whatever its name; the popped name is
            // discarded.
            return new DisposableAction(() => _busyScope.Pop());
        }
        
        /// <summary>
        /// A null repository path puts every path in scope; otherwise the path must equal the
        /// repository path or lie beneath it.
        /// </summary>
        protected bool IsPathInScope(string path) =>
            _repositoryPath == null || _repositoryPath.IsPathBaseOf(path) || _repositoryPath.IsPathEqual(path);
    }
}
