/*
 * A Git session bound to a working directory. It exposes a cancellation token, a busy flag and an
 * item status service. Execute and ExecuteAsync run delegates either with the repository passed in
 * or without it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IGitSession
	{
		CancellationToken CancellationToken { get; }
		bool IsBusy { get; }
		IItemStatusService ItemStatusService { get; }
		string WorkingDirectory { get; }

		void Cancel();
		TResult Execute<TResult>(Func<IRepository, TResult> action);
		TResult Execute<TResult>(Func<TResult> action);

		Task<TResult> ExecuteAsync<TResult>(Func<IRepository, TResult> action);
		Task<TResult> ExecuteAsync<TResult>(Func<TResult> action);
	}
}
