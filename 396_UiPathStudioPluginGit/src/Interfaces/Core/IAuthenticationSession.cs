/*
 * An authentication session for remote Git calls: it exposes LibGit2Sharp certificate and
 * credential handlers and a cancel flag, runs work through Execute, accepts logins and saves them,
 * and decides per remote operation whether to ignore or wrap LibGit2Sharp exceptions.
 */
using System;
using LibGit2Sharp;
using LibGit2Sharp.Handlers;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IAuthenticationSession
	{
		CertificateCheckHandler CertificateCheck { get; }

		CredentialsHandler CredentialsProvider { get; }

		bool IsCanceled { get; }

		T Execute<T>(ExecuteArgs<T> args);

		void PushLogin(ILogin login);

		void Save();

		bool ShouldIgnoreException(Exception ex);

		RecoverableException WrapExceptionIfRecognized(LibGit2SharpException ex, RemoteOperation operation);

		/// <summary>
		/// Pairs the delegate to run with the remote operation it belongs to; both are set once at
		/// construction.
		/// </summary>
		public class ExecuteArgs<T>
		{
			public ExecuteArgs(Func<T> action, RemoteOperation operation)
			{
				Action = action;
				RemoteOperation = operation;
			}

			public Func<T> Action { get; }

			public RemoteOperation RemoteOperation { get; }
		}
	}
}
